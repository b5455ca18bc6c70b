/*
 * A float with additive modifiers: the modified value is the base plus the modifiers' sum. For
 * example, 10 with modifiers 2 and -3 gives 9.
 */
using UnityEngine;

namespace Architecture
{
    [System.Serializable]
    public class FloatModVal : ModVal<float>
    {
        public override float GetAddedModifiersCombinedValue()
        {
            float combinedValue = 0f;
            foreach (float modifier in Modifiers)
            {
                combinedValue += modifier;
            }
            return combinedValue;
        }

        public override float GetModifiedValue()
        {
            return Value + GetAddedModifiersCombinedValue();
        }

        public override void ModifyValue(float amount)
        {
            Value += amount;
        }
    }
}
