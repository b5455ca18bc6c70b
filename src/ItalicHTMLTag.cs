/*
 * Italic tag kind named "i", keeping the base patterns that match any tag.
 */
namespace Architecture
{
    public class ItalicHTMLTag : HTMLTag
    {
        public override string GetOpeningContentTag()
        {
            return "i";
        }

        public override string GetClosingContentTag()
        {
            return "i";
        }
    }
}
