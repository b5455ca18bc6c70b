/*
 * Defines a file-operation error built from a message only, and an error result that can group
 * such errors under a message and inner message.
 */
using System.Collections.Generic;

namespace Architecture
{
    public class FileOperationError : Result.Error
    {
        public FileOperationError(string message) : base(message)
        { }
    }
    
    public class FileOperationErrorResult : Result.ErrorResult
    {
        public FileOperationErrorResult(string message) : base(message)
        {
        }

        public FileOperationErrorResult(string message, string inner,
            IReadOnlyCollection<FileOperationError> errors) : base(message, inner, errors)
        {
        }
    }
}
