/*
 * Defines the error for an action refused while a delay is running, built from a message and
 * optionally an inner message, and an error result grouping such errors.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class InDelayError : Result.Error
    {
        public InDelayError(string message) : base(message)
        {
        }

        public InDelayError(string message, string innerMessage) : base(message, innerMessage)
        {
        }
    }
    
    public class InDelayErrorResult : Result.ErrorResult
    {
        public InDelayErrorResult(string message) : base(message)
        {
        }

        public InDelayErrorResult(string message, string innerMessage, IReadOnlyCollection<InDelayError> errors) : base(message, innerMessage, errors)
        {
        }
    }
}
