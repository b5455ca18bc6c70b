using System;
using System.Collections.Generic;
using System.Linq;

namespace Architecture
{
    public static class StringEx
    {
        /// <summary>
        /// Contains case insensitive.
        /// </summary>
        public static bool ContainsEx(this string text, string textToCheck)
        {
            // Null text throws. On .NET Standard 2.1 this overload is available directly on
            // string.
            return text.Contains(textToCheck, StringComparison.InvariantCultureIgnoreCase);
        }
        
        public static bool ContainsAnyEx(this string text, params string[] textToCheck)
        {
            // Case-insensitive. An empty array gives false.
            return textToCheck.Any(t => text.ContainsEx(t));
        }

        /// <summary>
        /// Equals case insensitive.
        /// </summary>
        /// <param name="text">Parent.</param>
        /// <param name="textToCheck">String to check.</param>
        public static bool EqualsEx(this string text, string textToCheck)
        {
            // Null text throws, while a null textToCheck returns false.
            return text.Equals(textToCheck, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Compare string to array. If array contains equal string, method return true.
        /// </summary>
        /// <param name="text">Text to compare.</param>
        /// <param name="textToCheck">Array of strings to check.</param>
        public static bool EqualsAnyEx(this string text, params string[] textToCheck)
        {
            // Unlike EqualsEx, this comparison is case-sensitive. A null element in the array
            // throws.
            return textToCheck.Any(e => e.Equals(text, StringComparison.InvariantCulture));
        }



        /// <summary>
        /// Check if string is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Checks if any string is empty.
        /// </summary>
        public static bool IsNullOrEmptyAny(params string[] texts)
        {
            // Calling it with no arguments returns false.
            return texts.Any(e =>e.IsNullOrEmpty());
        }

        /// <summary>
        /// Wrap text in color hex tag.
        /// </summary>
        /// <param name="rgba">"FFFFFFFF" - White, "000000FF" - Black.</param>
        public static string WrapInColorTag(this string text, string rgba = "000000FF")
        {
            // The rgba value is written without a '#', for example "FF0000FF" for red.
            return $"<color=#{rgba}>{text}</color>";
        }

        public static string WrapInAlphaTag(this string text, string alpha = "FF")
        {
            // The alpha is given as two hex digits without a '#'. For example, "80" is about half.
            return $"<alpha=#{alpha}>{text}</alpha>";
        }

        /// <summary>
        /// Replaces first occurence in string
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            // Uses a culture-sensitive search. If the matched text differs in length from search,
            // the cut position can be off.
            int pos = text.IndexOf(search, StringComparison.InvariantCulture);
            if (pos < 0)
            {
                return text;
            }

            // For example, "a-b-c" with "-" replaced by "+" gives "a+b-c".
            return text[..pos] + replace + text[(pos + search.Length)..];
        }

        public static string WrapInSizeTag(this string text, int size)
        {
            return $"<size={size}>{text}</size>";
        }

        public static string WrapInSimpleHtmlTag(this string text, string html)
        {
            // The html value is used for both tags, so it must be a bare tag name without
            // attributes.
            return $"<{html}>{text}</{html}>";
        }

        public static string WrapInSpriteNameTag(this string text)
        {
            // Produces a self-contained sprite tag that uses the text as the sprite name. Nothing
            // is wrapped.
            return $"<sprite name=\"{text}\">";
        }

        public static void TrimAll(this List<string> stringList)
        {
            for (int i = 0; i < stringList.Count; i++)
            {
                // A null entry throws NullReferenceException.
                stringList[i] = stringList[i].Trim();
            }
        }
    }
}
