// Stand-in for the application layer's navigation indicators (areas, distance, times, yields)
// and their conversion to and from stored indicator values.
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using F = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores.FabricaIdentidadeIndicadorNavegacao;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores;

public class MetasIndicadorNavegacao;

public class MediaIndicadorNavegacao;

/// <summary>Each indicator is kept under its identity; null = no value.</summary>
public class IndicadoresNavegacao
{
    private readonly Dictionary<IdentidadeIndicador, float?> valores = new();

    private float? this[IdentidadeIndicador identidade]
    {
        get => valores.GetValueOrDefault(identidade);
        set => valores[identidade] = value;
    }

    public float? AreaContorno { get => this[F.AreaContorno]; set => this[F.AreaContorno] = value; }
    public float? PerimetroContorno { get => this[F.PerimetroContorno]; set => this[F.PerimetroContorno] = value; }
    public float? AreaSemAplicar { get => this[F.AreaSemAplicar]; set => this[F.AreaSemAplicar] = value; }
    public float? DistanciaPercorrida { get => this[F.DistanciaPercorrida]; set => this[F.DistanciaPercorrida] = value; }
    public float? TempoTrabalhado { get => this[F.TempoTrabalhado]; set => this[F.TempoTrabalhado] = value; }
    public float? TempoProdutivo { get => this[F.TempoProdutivo]; set => this[F.TempoProdutivo] = value; }
    public float? TempoTranslado { get => this[F.TempoTranslado]; set => this[F.TempoTranslado] = value; }
    public float? TempoImprodutivo { get => this[F.TempoImprodutivo]; set => this[F.TempoImprodutivo] = value; }
    public float? AreaTrabalhada { get => this[F.AreaTrabalhada]; set => this[F.AreaTrabalhada] = value; }
    public float? AreaEfetiva { get => this[F.AreaEfetiva]; set => this[F.AreaEfetiva] = value; }
    public float? RendimentoTrabalhado { get => this[F.RendimentoTrabalhado]; set => this[F.RendimentoTrabalhado] = value; }
    public float? RendimentoOperacional { get => this[F.RendimentoOperacional]; set => this[F.RendimentoOperacional] = value; }
    public float? RendimentoGerencial { get => this[F.RendimentoGerencial]; set => this[F.RendimentoGerencial] = value; }
    public float? RendimentoGlobal { get => this[F.RendimentoGlobal]; set => this[F.RendimentoGlobal] = value; }
    public float? RendimentoEfetivo { get => this[F.RendimentoEfetivo]; set => this[F.RendimentoEfetivo] = value; }

    /// <summary>Each value replaces the indicator of its identity; with substituirNulos the indicators
    /// missing from the list become null.</summary>
    public void SubstituirValores(IEnumerable<ValorIndicador> valores, bool substituirNulos)
    {
        var novos = valores.ToDictionary(v => v.Identidade, v => v.Valor);
        foreach (var identidade in F.Todas)
        {
            if (novos.TryGetValue(identidade, out var valor))
                this[identidade] = valor;
            else if (substituirNulos)
                this[identidade] = null;
        }
    }

    internal IEnumerable<ValorIndicador> Valores()
        => F.Todas.Where(i => this[i].HasValue).Select(i => new ValorIndicador(i, this[i]!.Value));
}

public static class FabricaIdentidadeIndicadorNavegacao
{
    public static IdentidadeIndicador AreaContorno { get; } = new(1);
    public static IdentidadeIndicador PerimetroContorno { get; } = new(2);
    public static IdentidadeIndicador AreaSemAplicar { get; } = new(3);
    public static IdentidadeIndicador DistanciaPercorrida { get; } = new(4);
    public static IdentidadeIndicador TempoTrabalhado { get; } = new(5);
    public static IdentidadeIndicador TempoProdutivo { get; } = new(6);
    public static IdentidadeIndicador TempoTranslado { get; } = new(7);
    public static IdentidadeIndicador TempoImprodutivo { get; } = new(8);
    public static IdentidadeIndicador AreaTrabalhada { get; } = new(9);
    public static IdentidadeIndicador AreaEfetiva { get; } = new(10);
    public static IdentidadeIndicador RendimentoTrabalhado { get; } = new(11);
    public static IdentidadeIndicador RendimentoOperacional { get; } = new(12);
    public static IdentidadeIndicador RendimentoGerencial { get; } = new(13);
    public static IdentidadeIndicador RendimentoGlobal { get; } = new(14);
    public static IdentidadeIndicador RendimentoEfetivo { get; } = new(15);

    internal static IdentidadeIndicador[] Todas { get; } = Enumerable.Range(1, 15).Select(i => new IdentidadeIndicador(i)).ToArray();
}

public static class ServicoIndicadorNavegacao
{
    /// <summary>One value per indicator that has one.</summary>
    public static ColecaoValorIndicador ObterColecao(IndicadoresNavegacao indicadores) => new(indicadores.Valores());
}
