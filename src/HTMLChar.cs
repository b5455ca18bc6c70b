/*
 * Holds one visible character and the opened tags around it, and rebuilds its markup from them.
 * The output is each tag's stored opening text, then the character, then closing tags built from
 * the tag kinds. A character with no tags renders as itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Cysharp.Text;

namespace Architecture
{
    [Serializable]
    public class HTMLChar
    {
        public char character;
        /// <summary>
        /// Outermost first; the parser copies its active tags here in the order they were opened.
        /// </summary>
        public List<OpenedHTMLTag> tags = new List<OpenedHTMLTag>();

        public HTMLChar(char chara)
        {
            character = chara;
        }

        public void AddWrappingTag(OpenedHTMLTag tag)
        {
            tags.Add(tag);
        }

        [SuppressMessage("ReSharper", "NotResolvedInText")]
        public string GetCharacterWithWrappedTags()
        {
            return ToString();
        }

        public override string ToString()
        {
            using (var sb = ZString.CreateUtf8StringBuilder())
            {
                // Tags are opened in list order and closed in reverse order, so a char under
                // bold then color gives "<b><color=red>x</color></b>".
                tags.ForEach(e => sb.Append(e.openingTagFullString));
                sb.Append(character);
                for (var i = tags.Count - 1; i >= 0; i--) sb.Append($"</{tags[i].Tag.GetClosingContentTag()}>");
                return sb.ToString();
            }
        }
    }
}
