/*
 * Error type built from a message, optionally with an inner message.
 */
namespace Architecture
{
    public class NullBaseError : Result.Error
    {
        public NullBaseError(string message) : base(message)
        {
        }

        public NullBaseError(string message, string innerMessage) : base(message, innerMessage)
        {
        }
    }
}
