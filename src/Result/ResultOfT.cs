/*
 * A result that also carries data of type T and guards reads on failure.
 */
using System;

namespace Architecture.Result
{
    public abstract class Result<T> : Result
    {
        private T _data;
        public T Data
        {
            get
            {
                // Reads throw unless Success is true, but writes are unchecked, so the base
                // constructor can store data before the subclass sets Success.
                if (!Success)
                {
                    throw new Exception("You can't access .Data when .Success is false");
                }

                return _data;
            }
            set { _data = value; }
        }

        protected Result(T data)
        {
            Data = data;
        }
    }
}
