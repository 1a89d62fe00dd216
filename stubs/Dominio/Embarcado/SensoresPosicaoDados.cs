// Stand-in for the embedded sensors' position data: a plain position sensor, its configuration and a fix.
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.TimeDate;

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;

/// <summary>Configuration and switchable state of a position sensor (plain or precise).</summary>
public class ConfiguracaoSensorPosicao(KilometrePerHour velocidadeMinima)
{
    public KilometrePerHour VelocidadeMinima { get; set; } = velocidadeMinima;

    /// <summary>The sensor's current precise position (metres).</summary>
    public PositionUtm2D PosicaoPrecisa { get; set; }

    /// <summary>The realignment offset in use.</summary>
    public PositionUtm2D Realinhamento { get; set; }

    public bool Ligado { get; set; } = true;
}

public class SensorPosicao(IdentidadeComponente identidade, ConfiguracaoSensorPosicao configuracao)
{
    public IdentidadeComponente Identidade { get; } = identidade;

    public ConfiguracaoSensorPosicao Configuracao { get; } = configuracao;
}

public enum AvisosSensorPosicao { Sucesso, NaoEncontrado }

/// <summary>One GNSS fix as the controller sees it.</summary>
public class StatusSensorPosicao
{
    public Position2D Posicao { get; set; } = Position2D.Zero;

    /// <summary>The implement's effector point in metres of the controller's zone; the controller fills it when the sensor leaves it unset.</summary>
    public Point2D PontoEfetorFerramenta2D { get; set; } = null!;

    public ArcDegree Heading { get; set; }

    public ArcDegree Yaw { get; set; }

    public KilometrePerHour? Velocidade { get; set; } = new(0);

    public SolribexEpochDateTime DataHora { get; set; }
}
