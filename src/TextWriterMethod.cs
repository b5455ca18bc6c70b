/*
 * Chooses how text is written: all at once or typewriter style.
 */
namespace Architecture
{
    public enum TextWriterMethod
    {
        INSTANT,
        TYPEWRITER
    }
}
