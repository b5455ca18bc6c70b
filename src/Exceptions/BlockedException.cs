using System;

namespace Architecture.Exceptions
{
    /// <summary>
    /// A distinct exception type, built with or without a message, that adds no members.
    /// </summary>
    public class BlockedException : Exception
    {
        public BlockedException() { }

        public BlockedException(string message) : base(message) {}
    }
}
