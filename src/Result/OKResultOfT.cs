/*
 * A successful result carrying the given data, which Data then returns.
 */
namespace Architecture.Result
{
    public class OKResult<T> : Result<T>
    {
        public OKResult(T data) : base(data)
        {
            Success = true;
        }
    }
}
