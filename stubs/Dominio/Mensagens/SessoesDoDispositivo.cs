// Stand-in for the record store's device session data.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

public sealed record IdentidadeSessaoDoDispositivo(IdentidadeDispositivo IdentidadeDispositivo);

public class SessaoDoDispositivo(IdentidadeSessaoDoDispositivo identidade)
{
    /// <summary>A session of a fresh device.</summary>
    public SessaoDoDispositivo() : this(new IdentidadeSessaoDoDispositivo(new IdentidadeDispositivo())) { }

    public IdentidadeSessaoDoDispositivo Identidade { get; } = identidade;
}

public enum AvisosSessaoDoDispositivo { Sucesso, NaoEncontrado }
