// Stand-in for a MAUI platform head's dispatcher: no platform head runs on this machine, so the
// app's pages run headless and this dispatcher runs their main-thread work on the calling thread.
using Microsoft.Maui.Dispatching;

namespace Stubs.Devices.Maui;

public sealed class HeadlessDispatcher : IDispatcher, IDispatcherProvider
{
    /// <summary>Makes this dispatcher the one that MAUI asks for.</summary>
    public static void Install() => DispatcherProvider.SetCurrent(new HeadlessDispatcher());

    public bool IsDispatchRequired => false;

    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => action(), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The headless dispatcher has no timers.");
}
