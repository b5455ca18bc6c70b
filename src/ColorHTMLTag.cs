/*
 * Color tag kind named "color", whose patterns accept any attribute text before the bracket, such
 * as <color=#ff0000>, case-insensitively.
 */
using System;

namespace Architecture
{
    [Serializable]
    public class ColorHTMLTag : HTMLTag
    {
        public override string GetOpeningContentTag()
        {
            return "color";
        }

        public override string GetClosingContentTag()
        {
            return "color";
        }

        public override string GetOpeningTagRegex()
        {
            return @"(?i)<color[^>]*>";
        }

        public override string GetClosingTagRegex()
        {
            return @"(?i)<\/color[^>]*>";
        }
    }
}
