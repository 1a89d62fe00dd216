// Stand-in for the map renderer's immutable (continuous) layer identity.
namespace Solribex.Mapa.Mensagens.LayersImutaveis.Dados;

public sealed record IdentidadeMapaLayerImutavel(Guid Valor)
{
    public IdentidadeMapaLayerImutavel() : this(Guid.NewGuid()) { }
}
