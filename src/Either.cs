/*
 * A value holding one of two types: either type converts implicitly into it, and Match calls the
 * function for the side that was stored.
 */
using System;

namespace Architecture
{
    public struct Either<TLeft, TRight>
    {
        private readonly TLeft _left;
        private readonly TRight _right;
        private readonly bool _isLeft;

        private Either(TLeft left, TRight right, bool isLeft)
        {
            _left = left;
            _right = right;
            _isLeft = isLeft;
        }

        private Either(TLeft left) : this(left, default!, true)
        {
        }

        private Either(TRight right) : this(default!, right, false)
        {
        }

        public static implicit operator Either<TLeft, TRight>(TLeft left) => new(left);

        public static implicit operator Either<TLeft, TRight>(TRight right) => new(right);

        /// <summary>
        /// A default-constructed Either has _isLeft false, so Match calls the right function with
        /// default(TRight).
        /// </summary>
        public T Match<T>(Func<TLeft, T> left, Func<TRight, T> right) =>
            !_isLeft ? right(_right) : left(_left);
    }
}
