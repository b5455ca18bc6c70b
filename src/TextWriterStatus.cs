/*
 * Three writer states: stopped, typing or paused.
 */
namespace Architecture
{
    public enum TextWriterStatus
    {
        STOP,
        TYPING,
        PAUSE
    }
}
