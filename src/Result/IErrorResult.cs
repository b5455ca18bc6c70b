/*
 * Declares an internal error result with a message and a read-only collection of Error values.
 */
using System.Collections.Generic;

namespace Architecture.Result
{
    internal interface IErrorResult
    {
        string Message { get; }
        IReadOnlyCollection<Error> Errors { get; }
    }
}
