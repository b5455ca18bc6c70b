/*
 * Defines the error for a failed operation, built from a message and optionally an inner message,
 * and an error result that groups such errors under a message and an inner message.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class OperationFailedError : Result.Error
    {
        public OperationFailedError(string message) : base(message)
        {
        }

        public OperationFailedError(string message, string innerMessage) : base(message, innerMessage)
        {
        }
    }
    
    public class OperationFailedErrorResult : Result.ErrorResult
    {
        public OperationFailedErrorResult(string message) : base(message)
        {
        }

        public OperationFailedErrorResult(string message, string inner,
            IReadOnlyCollection<OperationFailedError> errors) : base(message, inner, errors)
        { }
    }
}
