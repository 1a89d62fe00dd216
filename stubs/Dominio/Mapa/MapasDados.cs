// Stand-in for the map renderer's map identity.
namespace Solribex.Mapa.Mensagens.Mapas.Dados;

public sealed record IdentidadeMapa(Guid Valor)
{
    public IdentidadeMapa() : this(Guid.NewGuid()) { }
}
