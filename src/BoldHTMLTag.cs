/*
 * Bold tag kind named "b" at both ends, whose case-insensitive patterns accept only bare <b> and
 * </b>.
 */
using System;

namespace Architecture
{
    [Serializable]
    public class BoldHTMLTag : HTMLTag
    {
        public override string GetOpeningContentTag()
        {
            return "b";
        }

        public override string GetClosingContentTag()
        {
            return "b";
        }

        public override string GetOpeningTagRegex()
        {
            return @"(?i)<b>";
        }

        public override string GetClosingTagRegex()
        {
            return @"(?i)<\/b>";
        }
    }
}
