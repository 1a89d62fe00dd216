// Stand-in for the map renderer's mutable layer and geometry identities.
namespace Solribex.Mapa.Mensagens.LayersMutaveis.Dados;

public sealed record IdentidadeMapaLayerMutavel(Guid Valor)
{
    public IdentidadeMapaLayerMutavel() : this(Guid.NewGuid()) { }
}

public sealed record IdentidadeMapaLayerMutavelGeometria(Guid Valor)
{
    public IdentidadeMapaLayerMutavelGeometria() : this(Guid.NewGuid()) { }
}
