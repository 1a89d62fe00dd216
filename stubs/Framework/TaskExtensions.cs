// Stand-in for the framework's task helpers (root namespace, so the name does not clash with
// System.Threading.Tasks.TaskExtensions).
namespace Solribex;

public static class TaskExtensions
{
    /// <summary>Runs the async function on the thread pool and blocks until its result.</summary>
    public static T RunSync<T>(Func<Task<T>> function) => Task.Run(function).GetAwaiter().GetResult();
}
