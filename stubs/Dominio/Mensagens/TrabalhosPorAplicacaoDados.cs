// Stand-in for the record store's job-per-application data (the job as run by one application).
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

public sealed record IdentidadeTrabalhoPorAplicacao(Guid Valor)
{
    public IdentidadeTrabalhoPorAplicacao() : this(Guid.NewGuid()) { }
}

public class TrabalhoPorAplicacao(IdentidadeTrabalhoPorAplicacao identidade, IdentidadeTrabalho identidadeTrabalho)
{
    public IdentidadeTrabalhoPorAplicacao Identidade { get; } = identidade;

    public IdentidadeTrabalho IdentidadeTrabalho { get; } = identidadeTrabalho;

    /// <summary>Serialized planning (the stored AB curves).</summary>
    public InformacaoSerializada InformacaoPlanejamento { get; set; } = new();
}

public enum AvisosTrabalhoPorAplicacao { Sucesso, NaoEncontrado }
