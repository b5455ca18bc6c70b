using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Architecture
{
    /// <summary>
    /// Helpers that cancel and replace sources and link tokens.
    /// </summary>
    public static class TaskEx
    {
        /// <summary>
        /// Cancel and reinit
        /// </summary>
        public static CancellationTokenSource RefreshEx(this CancellationTokenSource tokenSource)
        {
            // The new source is only returned, so the caller must store it, because the variable
            // they passed in is not updated.
            return Refresh(ref tokenSource);
        }

        /// <summary>
        /// CancellationTokenSource.Cancel.
        /// </summary>
        /// <returns>New Token</returns>
        public static CancellationTokenSource RefreshAndLinkWithEx(this CancellationTokenSource tokenSource,
            params CancellationToken[] tokens)
        {
            return RefreshAndLinkWith(ref tokenSource, tokens);
        }

        /// <summary>
        /// CancellationTokenSource.Cancel.
        /// </summary>
        /// <returns>New Token</returns>
        public static CancellationTokenSource Refresh(ref CancellationTokenSource tokenSource)
        {
            // Cancels the old source without disposing it, then replaces it through the ref.
            tokenSource?.Cancel();
            tokenSource = new CancellationTokenSource();
            return tokenSource;
        }

        /// <summary>
        /// CancellationTokenSource.Cancel.
        /// </summary>
        /// <returns>New Token</returns>
        public static CancellationTokenSource RefreshAndLinkWith(ref CancellationTokenSource tokenSource,
            IEnumerable<CancellationToken> list)
        {
            tokenSource?.Cancel();
            tokenSource = new CancellationTokenSource();
            // The new source assigned through the ref is linked too, so cancelling it cancels the
            // returned source.
            return tokenSource.LinkWithEx(list);
        }


        /// <summary>
        /// If any tokens from list canceled, linked token will notify that he is canceled too.
        /// </summary>
        public static CancellationTokenSource LinkMonoTokenWithEx(this Component component,
            params CancellationToken[] tokens)
        {
            return LinkMonoTokenWith(component, tokens);
        }


        /// <summary>
        /// If any tokens from list cancelled, linked token will notify that he is cancelled too.
        /// </summary>
        public static CancellationTokenSource LinkMonoTokenWith(Component component,
            IEnumerable<CancellationToken> tokens)
        {
            // A null or destroyed component falls back to linking only the given tokens.
            if (component.IsNull()) return LinkWith(tokens);
            return component.GetCancellationTokenOnDestroy().LinkWithEx(tokens);
        }


        /// <summary>
        /// If any tokens from list cancelled, linked token will notify that he is cancelled too.
        /// </summary>
        public static CancellationTokenSource LinkWithEx(this CancellationTokenSource token,
            IEnumerable<CancellationToken> tokens)
        {
            // A null source, or a source whose token is None, is left out of the link.
            if (token.IsNull()) return LinkWith(tokens);

            var eTokens = tokens.ToList();
            eTokens.Add(token.Token);
            return LinkWith(eTokens);
        }

        /// <summary>
        /// If any tokens from list cancelled, linked token will notify that he is cancelled too.
        /// </summary>
        public static CancellationTokenSource LinkWithEx(this CancellationToken token, IEnumerable<CancellationToken> tokens)
        {
            var eTokens = tokens.ToList();
            eTokens.Add(token);
            return LinkWith(eTokens);
        }

        public static CancellationTokenSource LinkWith(IEnumerable<CancellationToken> tokens)
        {
            // Always makes a new linked source that the caller must dispose.
            return CancellationTokenSource.CreateLinkedTokenSource(tokens.ToArray());
        }


        public static bool IsNullOrCanceled(this CancellationTokenSource tokenSource)
        {
            // A null source or a cancelled source both count.
            return tokenSource == null || tokenSource.Token.IsNullOrCanceled();
        }

        public static bool IsNullOrCanceled(this CancellationToken token)
        {
            return token.IsNull() || token.IsCancellationRequested;
        }

        public static bool IsNull(this CancellationTokenSource token)
        {
            return token == null || token.Token.IsNull();
        }

        public static bool IsNull(this CancellationToken token)
        {
            // A default token compares equal to None.
            return token == CancellationToken.None;
        }


        /// <summary>
        /// Sends a cancellation request and also releases all resources owned by the current instance.
        /// </summary>
        public static void CancelDisposeEx(this CancellationTokenSource tokenSource)
        {
            // The source is cancelled first, so listeners are notified before it is disposed.
            tokenSource?.Cancel();
            tokenSource?.Dispose();
        }
    }
}
