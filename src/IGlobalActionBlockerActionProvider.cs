/*
 * Declares a provider that exposes whether it is running, with Started and Finished callbacks that
 * take a provider of this same interface as their argument.
 */
namespace Architecture
{
    public interface IGlobalActionBlockerActionProvider
    {
        bool IsRunning { get; }
        System.Action<IGlobalActionBlockerActionProvider> Started { get; set; }
        System.Action<IGlobalActionBlockerActionProvider> Finished { get; set; }
    }
}
