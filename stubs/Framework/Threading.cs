// Stand-in for the framework's threading helper: `await context.SwitchTo()` continues on a context.
using System.Runtime.CompilerServices;

namespace Solribex.Threading;

public static class ContextSwitcher
{
    public static SynchronizationContextAwaitable SwitchTo(this SynchronizationContext context) => new(context);
}

public readonly struct SynchronizationContextAwaitable(SynchronizationContext? context) : INotifyCompletion
{
    public SynchronizationContextAwaitable GetAwaiter() => this;

    public bool IsCompleted => SynchronizationContext.Current == context;

    /// <summary>Posts the continuation to the context, or to the thread pool when there is none.</summary>
    public void OnCompleted(Action continuation)
    {
        if (context == null)
        {
            ThreadPool.QueueUserWorkItem(_ => continuation());
        }
        else
        {
            context.Post(_ => continuation(), null);
        }
    }

    public void GetResult() { }
}
