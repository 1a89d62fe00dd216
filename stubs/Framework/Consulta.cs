// Stand-in for the framework's query model: one page of results.
namespace Solribex.Framework.Modelo.Consulta;

public class PaginaResultado<T>(IEnumerable<T> itens)
{
    public IReadOnlyList<T> Itens { get; } = itens.ToArray();
}
