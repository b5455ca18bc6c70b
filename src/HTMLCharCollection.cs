/*
 * Keeps parsed characters in order and turns them back into text, either bare or with markup. Tags
 * wrap each character separately, so parsed "<b>ab</b>" comes back as "<b>a</b><b>b</b>", while
 * GetTextWithoutTags gives "ab".
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Cysharp.Text;

namespace Architecture
{
    [Serializable]
    public class HTMLCharCollection : Collection<HTMLChar>
    {
        public override string ToString()
        {
            return GetTextWithWrappedTags();
        }

        public string GetTextWithoutTags()
        {
            using (var sb = ZString.CreateStringBuilder())
            {
                foreach (var htmlChar in this)
                {
                    sb.Append(htmlChar.character);
                }

                return sb.ToString();
            }
        }

        [SuppressMessage("ReSharper", "NotResolvedInText")]
        public string GetTextWithWrappedTags()
        {
            using (var sb = ZString.CreateStringBuilder())
            {
                foreach (var htmlChar in this)
                {
                    sb.Append(htmlChar.GetCharacterWithWrappedTags());
                }

                return sb.ToString();
            }
        }
    }
}
