/*
 * Base for one kind of rich-text tag. Subclasses give the tag name and may narrow the regex
 * patterns. The prefix checks decide whether text starts with this kind, and the regex methods
 * return the full tag text so the parser knows how many characters to consume.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UnityEngine.Assertions;

namespace Architecture
{
    [Serializable]
    public abstract class HTMLTag
    {
        public          abstract string GetOpeningContentTag();
        public          abstract string GetClosingContentTag();

        /// <summary>
        /// This is a case-insensitive check for "&lt;" plus the name, with no "&gt;", so tags with
        /// attributes such as "&lt;color=red&gt;" also match. The length guard keeps Substring from
        /// throwing on short text.
        /// </summary>
        public bool IsTextStartsOpeningTag(string text)
        {
            var tag = $"<{GetOpeningContentTag()}";

            if (tag.Length > text.Length)
            {
                return false;
            }

            return text.Substring(0, tag.Length)
                       .StartsWith(tag, true, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unlike the opening check, this needs the exact "&lt;/name&gt;" with nothing between the
        /// name and the bracket.
        /// </summary>
        public bool IsTextStartsClosingTag(string text)
        {
            var tag = $"</{GetClosingContentTag()}>";

            if (tag.Length > text.Length)
            {
                return false;
            }

            return text.Substring(0, tag.Length)
                       .StartsWith(tag, true, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The default patterns match any tag, so a subclass that keeps them depends on the prefix
        /// checks to pick out its own kind.
        /// </summary>
        public virtual string GetOpeningTagRegex()
        {
            return @"<[^>]*>";
        }

        public virtual string GetClosingTagRegex()
        {
            return @"</[^>]*>";
        }

        public string GetFullOpeningTagFromText(string text)
        {
            IsOpeningTagInText(text, out var fullTag);
            return fullTag;
        }

        public bool IsOpeningTagInText(string text)
        {
            return IsOpeningTagInText(text, out _);
        }

        public bool IsOpeningTagInText(string text, [CanBeNull] out string fullOpeningTag)
        {
            // Regex.Match is not anchored; it returns the first match anywhere in the text.
            var openingTag = Regex.Match(text, GetOpeningTagRegex());

            Assert.IsTrue(openingTag.Length == 0 || openingTag.Length >= 2,
                          $"Bad Thing Happened, {text} {openingTag}");
            // A failed match has an empty Value, so callers get "" rather than null when nothing
            // is found.
            fullOpeningTag = openingTag.Value;
            return openingTag.Success;
        }

        public string GetFullClosingTagFromText(string text)
        {
            IsClosingTagInText(text, out var fullTag);
            return fullTag;
        }

        public bool IsClosingTagInText(string text)
        {
            return IsClosingTagInText(text, out _);
        }

        public bool IsClosingTagInText(string text, [CanBeNull] out string fullClosingTag)
        {
            var closingTag = Regex.Match(text, GetClosingTagRegex());
            Assert.IsTrue(closingTag.Length == 0 || closingTag.Length >= 3,
                          $"Bad Thing Happened, {text} {closingTag}");
            fullClosingTag = closingTag.Value;
            return closingTag.Success;
        }
    }
}
