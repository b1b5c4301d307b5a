// Stand-in for the POS host ("Sarah"): hands out cancellation tokens for a driver's calls and
// cancels those still running when the driver is disposed.
namespace Sarah;

public sealed class CancellationTokenSourceManager : IDisposable
{
    private readonly List<CancellationTokenSource> sources = new();
    private bool disposed;

    public CancellationTokenSource GetNew()
    {
        var source = new CancellationTokenSource();
        lock (sources)
        {
            ObjectDisposedException.ThrowIf(disposed, this);
            sources.RemoveAll(s => s.IsCancellationRequested);
            sources.Add(source);
        }
        return source;
    }

    public CancellationToken GetNewToken() => GetNew().Token;

    public void Dispose()
    {
        lock (sources)
        {
            disposed = true;
            foreach (var source in sources)
            {
                try
                {
                    source.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            }
            sources.Clear();
        }
    }
}
