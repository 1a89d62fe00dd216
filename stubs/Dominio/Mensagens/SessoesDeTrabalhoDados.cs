// Stand-in for the record store's work session data: times, sections and indicators of one session.
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Time;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

public sealed record IdentidadeSessaoDeTrabalho(Guid Valor)
{
    public IdentidadeSessaoDeTrabalho() : this(Guid.NewGuid()) { }
}

public class SessaoDeTrabalho(IdentidadeSessaoDeTrabalho identidade, IdentidadeSessaoDoDispositivo identidadeSessaoDoDispositivo,
    IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao, IReadOnlyList<Secao>? secoes = null)
{
    public IdentidadeSessaoDeTrabalho Identidade { get; } = identidade;

    /// <summary>The device session the work session was opened in.</summary>
    public IdentidadeSessaoDoDispositivo IdentidadeSessaoDoDispositivo { get; } = identidadeSessaoDoDispositivo;

    public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;

    public IReadOnlyList<Secao>? Secoes { get; } = secoes;

    public bool Finalizada { get; set; }

    public ColecaoValorIndicador ColecaoValorIndicador { get; set; } = new([]);

    public Second TempoTrabalhado { get; set; }

    public Second TempoTransladoDuranteTrabalho { get; set; }

    public Second TempoParadoDuranteTrabalho { get; set; }

    public Second TempoParadoAntesTrabalho { get; set; }

    public Second TempoParadoDepoisTrabalho { get; set; }

    public Second TempoTransladoAntesTrabalho { get; set; }

    public Second TempoTransladoDepoisTrabalho { get; set; }
}

public enum AvisosSessaoDeTrabalho { Sucesso, NaoEncontrado }
