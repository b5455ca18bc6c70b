/*
 * Defines the error for an action still on cooldown, built from a message and optionally an inner
 * message, and an error result that groups such errors under a message and inner message.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class CooldownError : Result.Error
    {
        public CooldownError(string message) : base(message)
        {
        }

        public CooldownError(string message, string innerMessage) : base(message, innerMessage)
        {
        }
    }
    
    public class CooldownErrorResult : Result.ErrorResult
    {
        public CooldownErrorResult(string message) : base(message)
        { }

        public CooldownErrorResult(string message, string innerMessage, IReadOnlyCollection<CooldownError> errors) : base(message, innerMessage, errors)
        {
        }
    }
}
