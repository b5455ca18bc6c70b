/*
 * Defines the error for an action refused because another is still in progress, built from a
 * message and optionally an inner message, and an error result grouping such errors.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class InProgressError : Result.Error
    {
        public InProgressError(string message) : base(message)
        {
        }

        public InProgressError(string message, string innerMessage) : base(message, innerMessage)
        {
        }
    }
    
    public class InProgressErrorResult : Result.ErrorResult
    {
        public InProgressErrorResult(string message) : base(message)
        {
        }

        public InProgressErrorResult(string message, string innerMessage, IReadOnlyCollection<InProgressError> errors) : base(message, innerMessage, errors)
        {
        }
    }
}
