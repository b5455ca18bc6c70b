/*
 * A result whose constructor marks it successful; it carries no data.
 */
namespace Architecture.Result
{
    public class OKResult : Result
    {
        public OKResult()
        {
            Success = true;
        }
    }
}
