// Stand-in for the controller framework: the data the generic controller base keeps per fix.
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Mathematics.Model.Dimensions;
using Solribex.Mathematics.Model.Dimensions.Area;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.TimeDate;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;

/// <summary>Where the GPS antenna sits on the vehicle.</summary>
public enum PosicaoSensorGps { CentroProjecao, Engate }

/// <summary>The controller's state at one fix.</summary>
public class StatusControlador(CoarseSolribexEpochDateTime dataHora, StatusSensorPosicao sensorPosicao, bool status,
    SquareMetre area, double? velocidadeAngular, IReadOnlyList<StatusSecao> secoes)
{
    public CoarseSolribexEpochDateTime DataHora { get; } = dataHora;
    public StatusSensorPosicao SensorPosicao { get; } = sensorPosicao;
    public bool Status { get; } = status;

    /// <summary>Area worked since the previous fix.</summary>
    public SquareMetre Area { get; } = area;

    /// <summary>Heading change per second since the previous fix (degrees/s).</summary>
    public double? VelocidadeAngular { get; } = velocidadeAngular;
    public IReadOnlyList<StatusSecao> Secoes { get; } = secoes;
}

public class StatusSecao(bool status)
{
    public bool Status { get; } = status;
}

/// <summary>The last travelled edge, from the previous fix to the current one.</summary>
public class GeoEdge2D(Position2D startPoint, Position2D endPoint)
{
    public Position2D StartPoint { get; } = startPoint;
    public Position2D EndPoint { get; } = endPoint;
}

/// <summary>Samples of the sensors kept while the controller is on.</summary>
public class HistoricoSensores<TSensores>
{
    private readonly List<TSensores> valores = [];

    public IReadOnlyList<TSensores> Valores => valores;

    public void AdicionarValor(TSensores sensores) => valores.Add(sensores);
}

/// <summary>Work-start settings of a controller.</summary>
public class ConfiguracaoControlador(Minute intervaloMinimoHorimetroParaIniciarLancamento, Second tempoMinimoMobilidadeParaParadaTrabalhando,
    bool iniciaINdependenteHorimetro, Percent percentualPatinamentoLimite, Metre distanciaMinimaParaIniciarLancamento,
    Millisecond tempoEsperaParaIniciarLancamento, KilometrePerHour velocidadeMinimaParaIniciarLancamento, bool corteAutomatico,
    bool aceitaCorteAutomaticoCasoParado, bool desaceleracaoAntecipada, bool setarAlturaMaximaEngataAoTrabalho,
    bool iniciaNegativoLadoOpostoTabela, float percentualLimiteParaTabela);
