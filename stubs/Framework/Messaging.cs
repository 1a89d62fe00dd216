// Stand-in for the framework's messaging: the bus, its query result and await helpers.
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Solribex.Framework.Aplicacao.Messaging;

/// <summary>A message sent through <see cref="Bus"/> whose reply is TResult.</summary>
public interface IMessage<TResult>;

public class Bus
{
    private readonly ConcurrentDictionary<Type, Delegate> handlers = new();

    /// <summary>Sets the handler for messages of type TMessage (replaces a previous one).</summary>
    public void Registrar<TMessage, TResult>(Func<TMessage, CancellationToken, Task<TResult>> handler)
        where TMessage : IMessage<TResult>
        => handlers[typeof(TMessage)] = new Func<IMessage<TResult>, CancellationToken, Task<TResult>>((m, ct) => handler((TMessage)m, ct));

    /// <summary>Delivers the message to the handler of its exact runtime type and returns its reply.</summary>
    public Task<TResult> Send<TResult>(IMessage<TResult> message, CancellationToken cancellationToken = default)
        => handlers.TryGetValue(message.GetType(), out var handler)
            ? ((Func<IMessage<TResult>, CancellationToken, Task<TResult>>)handler)(message, cancellationToken)
            : throw new InvalidOperationException($"No handler registered for message {message.GetType().FullName}.");
}

public readonly struct Result<TValue, TError>
{
    private readonly TValue? value;
    private readonly TError? error;
    private readonly bool success;

    private Result(TValue? value, TError? error, bool success) => (this.value, this.error, this.success) = (value, error, success);

    public static Result<TValue, TError> Success(TValue value) => new(value, default, true);

    public static Result<TValue, TError> Failure(TError error) => new(default, error, false);

    public bool TryGetValue([NotNullWhen(true)] out TValue? value, out TError? error)
    {
        (value, error) = (this.value, this.error);
        return success;
    }
}

public static class SyncExtensions
{
    public static ConfiguredTaskAwaitable WithSync(this Task task, bool continueOnCapturedContext = true)
        => task.ConfigureAwait(continueOnCapturedContext);

    public static ConfiguredTaskAwaitable<T> WithSync<T>(this Task<T> task, bool continueOnCapturedContext = true)
        => task.ConfigureAwait(continueOnCapturedContext);

    public static ConfiguredValueTaskAwaitable WithSync(this ValueTask task, bool continueOnCapturedContext = true)
        => task.ConfigureAwait(continueOnCapturedContext);

    public static ConfiguredTaskAwaitable NoSync(this Task task) => task.ConfigureAwait(false);

    public static ConfiguredTaskAwaitable<T> NoSync<T>(this Task<T> task) => task.ConfigureAwait(false);
}
