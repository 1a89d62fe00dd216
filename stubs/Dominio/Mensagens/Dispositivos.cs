// Stand-in for the domain's device identity (the requester of every back-end message).
namespace Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

public sealed record IdentidadeDispositivo(Guid Valor)
{
    public IdentidadeDispositivo() : this(Guid.NewGuid()) { }
}
