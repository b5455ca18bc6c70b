/*
 * Builds an opening alpha rich-text tag, so FF gives <alpha=#FF>.
 */
namespace Architecture
{
    public class TMPEx
    {
        public static string GetAlphaTag(string alpha = "FF")
        {
            return $"<alpha=#{alpha}>";
        }
    }
}
