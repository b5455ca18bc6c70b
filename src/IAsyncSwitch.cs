using System.Threading;
using Cysharp.Threading.Tasks;

namespace Architecture
{
    /// <summary>
    /// Extends ISwitch with asynchronous on, off and switch operations, each taking a cancellation
    /// token.
    /// </summary>
    public interface IAsyncSwitch : ISwitch
    {
        UniTask SetOnAsync(CancellationToken token);
        UniTask SetOffAsync(CancellationToken token);
        UniTask SwitchAsync(CancellationToken token);
    }
}
