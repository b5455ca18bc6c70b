/*
 * A string whose modifiers are appended in list order: base "ab" with modifiers "c" and "d" yields
 * "abcd". ModifyValue appends to the base itself.
 */
using System.Linq;
using System.Text;

namespace Architecture
{
    [System.Serializable]
    public class StringModVal : ModVal<string>
    {
        public override string GetAddedModifiersCombinedValue()
        {
            var sb = new StringBuilder();
            foreach (var modifier in Modifiers)
            {
                sb.Append(modifier);
            }
            return sb.ToString();
        }

        public override string GetModifiedValue()
        {
            return Value + GetAddedModifiersCombinedValue();
        }

        public override void ModifyValue(string amount)
        {
            Value += amount;
        }
    }
}
