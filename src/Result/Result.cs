/*
 * Base result whose Success flag is set by subclasses, with Failure as its negation.
 */
namespace Architecture.Result
{
    public abstract class Result
    {
        public bool Success { get; protected set; }
        public bool Failure => !Success;
    }
}
