/*
 * Parses rich text with color, bold and italic tags into per-character entries.
 * ProcessHTMLCharCollection walks the string from the front. Whitespace is stored bare. Runs of
 * opening and closing tags are consumed and update a list of active tags. Every other character is
 * stored with the tags active at that point. The result is written to charCollection and also
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Text;
using UnityEngine;

namespace Architecture
{
    public class RichTagTextParser : MonoBehaviour
    {
        private string                _initialText;
        private List<HTMLChar>        _textCharacters;
        public  HTMLCharCollection    charCollection;
        /// <summary>
        /// Tag kinds are tried in this order, and the scan restarts from the first kind after each
        /// consumed tag.
        /// </summary>
        private readonly List<HTMLTag> _allPossibleHtmlTags = new List<HTMLTag>
                                                              {
                                                                  new ColorHTMLTag(),
                                                                  new BoldHTMLTag(),
                                                                  new ItalicHTMLTag()
                                                              };

        public HTMLCharCollection ProcessHTMLCharCollection(string text)
        {
            _initialText     = text;
            _textCharacters  = new List<HTMLChar>();
            var activeTags = new List<OpenedHTMLTag>();

            var remainingString = text;

            // Null or empty input skips the loop and yields an empty collection.
            while (!string.IsNullOrEmpty(remainingString))
            {
                var currentChar   = remainingString.FirstOrDefault();
                var isFoundInTags = false;

                // Whitespace gets no wrapping tags even inside a tag span, so it never carries
                // markup in the output.
                if (char.IsWhiteSpace(currentChar))
                {
                    var newHtmlChar = new HTMLChar(currentChar);
                    _textCharacters.Add(newHtmlChar);
                    remainingString = remainingString.Substring(1, remainingString.Length - 1);
                    continue;
                }

                // Consumes every tag sitting at the front; for "<b><i>x" both tags are taken in
                // two passes before x is read.
                do
                {
                    bool isFound = false;

                    foreach (var htmlTag in _allPossibleHtmlTags)
                    {
                        if (htmlTag.IsTextStartsOpeningTag(remainingString))
                        {
                            var openingTag = htmlTag.GetFullOpeningTagFromText(remainingString);

                            // A prefix match with no regex match moves on to the next kind and
                            // skips this kind's closing check.
                            if (string.IsNullOrEmpty(openingTag))
                            {
                                continue;
                            }

                            remainingString = remainingString.Substring(openingTag.Length,
                                                                        remainingString.Length - openingTag.Length);
                            // Spaces are stripped from the stored tag, so "<color = red>" is kept
                            // as "<color=red>".
                            var trimmedTagText = openingTag.Trim()
                                                           .Replace(" ", "");
                            activeTags.Add(new OpenedHTMLTag(htmlTag, trimmedTagText));
                            isFoundInTags = true;
                            isFound       = true;
                            break;
                        }

                        if (!htmlTag.IsTextStartsClosingTag(remainingString))
                        {
                            continue;
                        }

                        var closingTag = htmlTag.GetFullClosingTagFromText(remainingString);

                        if (string.IsNullOrEmpty(closingTag))
                        {
                            continue;
                        }

                        // Closes the latest opened tag of the same kind; a closing tag with
                        // nothing open is dropped silently.
                        var openedTag = activeTags.LastOrDefault(e => e.Tag.GetType() == htmlTag.GetType());

                        if (openedTag != null)
                        {
                            activeTags.Remove(openedTag);
                        }

                        remainingString = remainingString.Substring(closingTag.Length,
                                                                    remainingString.Length - closingTag.Length);
                        isFoundInTags = true;
                        isFound       = true;
                        break;
                    }

                    if (!isFound)
                    {
                        break;
                    }
                }
                while (true);

                // When tags were consumed the front character has changed, so the outer loop reads
                // it again instead of storing the old one.
                if (!isFoundInTags)
                {
                    var htmlChar = new HTMLChar(currentChar);
                    // Trace of "<b>hi</b>": bold opens, h and i are each stored with [bold], then
                    // "</b>" removes it, leaving two characters.
                    activeTags.ForEach(h => htmlChar.AddWrappingTag(h));
                    _textCharacters.Add(htmlChar);
                    remainingString = remainingString.Substring(1, remainingString.Length - 1);
                }
            }

            // A new collection is built on each call, so a result held from an earlier call is
            // left unchanged.
            charCollection   = new HTMLCharCollection();
            _textCharacters.ForEach(tc => charCollection.Add(tc));
            return charCollection;
        }

        string ReplaceTextHtmlTag(string text, HTMLTag htmlTag, string replacementText)
        {
            using (var sb = ZString.CreateStringBuilder())
            {
                sb.Append(text.Replace(htmlTag.GetFullOpeningTagFromText(text), replacementText));

                if (htmlTag.IsClosingTagInText(text, out var closingTag))
                {
                    sb.Replace(closingTag, replacementText);
                }

                return sb.ToString();
            }
        }
    }
}
