/*
 * A failed result with a message, an inner message and child errors; a null error collection
 * becomes an empty one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Architecture.Result
{
    public class ErrorResult : Result, IErrorResult
    {
        public string Message { get; }
        public string InnerMessage { get; }
        public IReadOnlyCollection<Error> Errors { get; }

        public ErrorResult(string message, string innerMessage = "")
            : this(message, innerMessage, errors: new List<Error>())
        {
        }

        public ErrorResult(string message, string innerMessage, IReadOnlyCollection<Error> errors)
        {
            Message = message;
            InnerMessage = innerMessage;
            Success = false;
            Errors = errors ?? new List<Error>();
        }

        /// <summary>
        /// Appends all child messages to InnerMessage with no separator: inner "x" with children
        /// "a" and "b" gives "xab".
        /// </summary>
        public Error ToError() => new Error(Message, InnerMessage + string.Concat(Errors.SelectMany(e => e.Message)));
    }
}
