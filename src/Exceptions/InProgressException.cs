using System;

namespace Architecture.Exceptions
{
    /// <summary>
    /// A distinct exception type, built with or without a message, that adds no members.
    /// </summary>
    public class InProgressException : Exception
    {
        public InProgressException() { }

        public InProgressException(string message) : base(message) {}
    }
}
