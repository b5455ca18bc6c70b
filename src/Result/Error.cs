/*
 * Holds an error's outer message and inner message, both fixed at construction.
 */
namespace Architecture.Result
{
    public class Error
    {
        public string Message { get; }
        public string InnerMessage { get; }

        public Error(string message) : this(message, null)
        {
        }

        public Error(string message, string innerMessage)
        {
            Message = message;
            InnerMessage = innerMessage;
        }
    }
}
