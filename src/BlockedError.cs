/*
 * Defines the error kind for a blocked operation, plus an error result that carries a message, an
 * optional inner message and a read-only collection of such errors.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class BlockedError : Result.Error
    {
        public BlockedError(string message) : base(message)
        {
        }
    }
    
    public class BlockedErrorResult : Result.ErrorResult
    {
        public BlockedErrorResult(string message) : base(message)
        {
        }

        public BlockedErrorResult(string message, string innerMessage, IReadOnlyCollection<BlockedError> errors) : base(message, innerMessage, errors)
        {
        }
    }
}
