using System;

namespace Architecture.Exceptions
{
    /// <summary>
    /// A distinct exception type that needs a message at construction and adds no members.
    /// </summary>
    public class CooldownException : Exception
    {
        public CooldownException(string message) : base(message)
        {
        }
    }
}
