/*
 * Defines the error for a canceled operation, built from a message and optionally an inner
 * message, and an error result that groups such errors under its own message and inner message.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class CanceledError : Result.Error
    {
        public CanceledError(string message) : base(message)
        {
        }

        public CanceledError(string message, string innerMessage) : base(message, innerMessage)
        {
        }
    }
    
    public class CanceledErrorResult : Result.ErrorResult
    {
        public CanceledErrorResult(string message) : base(message)
        {
        }

        public CanceledErrorResult(string message, string innerMessage, IReadOnlyCollection<CanceledError> errors) : base(message, innerMessage, errors)
        {
        }
    }
}
