// Stand-in for the framework's argument and state checks.
using System.Diagnostics.CodeAnalysis;

namespace Solribex.Validation;

public static class Requires
{
    public static void NotNull<T>([NotNull] T? value, string parameterName)
    {
        if (value is null)
        {
            throw new ArgumentNullException(parameterName);
        }
    }
}

public static class Verify
{
    public static void Operation(bool condition, string message)
    {
        if (!condition)
        {
            throw new InvalidOperationException(message);
        }
    }
}
