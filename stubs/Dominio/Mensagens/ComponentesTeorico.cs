// Stand-in for the record store's theoretical components: a vehicle slot and the component assigned to it.
namespace Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;

public sealed record IdentidadeComponenteTeorico(Guid Valor)
{
    public IdentidadeComponenteTeorico() : this(Guid.NewGuid()) { }
}

public sealed record IdentidadeComponente(Guid Valor)
{
    public IdentidadeComponente() : this(Guid.NewGuid()) { }
}

public class ComponenteTeorico(IdentidadeComponenteTeorico identidade, IdentidadeComponente? identidadeComponente = null)
{
    public IdentidadeComponenteTeorico Identidade { get; } = identidade;

    /// <summary>The component (e.g. a position sensor) assigned to this slot; null = none.</summary>
    public IdentidadeComponente? IdentidadeComponente { get; set; } = identidadeComponente;
}
