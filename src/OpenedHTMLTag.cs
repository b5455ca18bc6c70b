/*
 * Pairs a tag kind with the exact opening text found in the source, so markup is rebuilt with its
 * attributes.
 */
using System;

namespace Architecture
{
    [Serializable]
    public class OpenedHTMLTag
    {
        public HTMLTag Tag;
        public string openingTagFullString;

        public OpenedHTMLTag(HTMLTag tag, string openingTagFullString)
        {
            Tag = tag;
            this.openingTagFullString = openingTagFullString;
        }
    }
}
