/*
 * A failed typed result that stores default(T) as data, which Data then refuses to return. It
 * carries a message, an inner message and child errors like ErrorResult, and its Message can be
 * reassigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Architecture.Result
{
    public class ErrorResult<T> : Result<T>, IErrorResult
    {
        public string Message { get; set; }
        public string InnerMessage { get; }
        public IReadOnlyCollection<Error> Errors { get; }

        public ErrorResult(string message, string innerMessage = "")
            : this(message, innerMessage, new List<Error>())
        {
        }

        public ErrorResult(string message, string innerMessage, IReadOnlyCollection<Error> errors)
            : base(default(T))
        {
            Message = message;
            InnerMessage = innerMessage;
            Success = false;
            Errors = errors ?? new List<Error>();
        }

        /// <summary>
        /// Joins child messages onto InnerMessage with no separator, as in ErrorResult.
        /// </summary>
        public Error ToError() => new Error(Message, InnerMessage + string.Concat(Errors.SelectMany(e => e.Message)));
    }
}
