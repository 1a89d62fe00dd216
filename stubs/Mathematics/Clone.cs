// Stand-in for the mathematics library: awaitable copies of values.
namespace Solribex.Mathematics.Model;

public static class CloneExtensions
{
    // Value types are copied by the call itself; the library's reference types used here are immutable.
    public static ValueTask<T> Clone<T>(this T value) => ValueTask.FromResult(value);
}
