// Stand-in for the embedded electronics' microcontroller identity.
namespace Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;

public sealed record IdentidadeMicrocontrolador(Guid Valor)
{
    public IdentidadeMicrocontrolador() : this(Guid.NewGuid()) { }
}
