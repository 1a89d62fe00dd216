// Stand-in for the framework's newer command API: operation context and result.
namespace Solribex.Framework.Aplicacao;

public sealed class OperationContext
{
    private OperationContext() { }

    public static OperationContext Empty { get; } = new();
}

public class OperationResult<T>
{
    private readonly T value;

    private OperationResult(T value, string? erro) => (this.value, Erro) = (value, erro);

    public static OperationResult<T> Success(T value) => new(value, null);

    public static OperationResult<T> Failure(string erro) => new(default!, erro);

    public bool HasFailure => Erro != null;

    public string? Erro { get; }

    public T Value => HasFailure ? throw new InvalidOperationException(Erro) : value;
}
