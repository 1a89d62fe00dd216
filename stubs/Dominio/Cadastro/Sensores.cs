// Stand-in for the application layer's navigation sensors: live readings, per-section readings,
// RTK deviations, sensor identities and the limits (metas) of speed and distance to line.
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresRtk.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;

public sealed record IdentidadeSensor(int Valor);

public enum SensaoHardware { DesvioPointA, DesvioPointB }

/// <summary>Speed and distance-to-line limits; null = no limit.</summary>
public class MetasSensorNavegacao
{
    public MetaSensor? Velocidade { get; set; }

    public MetaSensor? DistanciaLinha { get; set; }
}

public class MediaSensorNavegacao;

public class ValorSensorNavegacao
{
    public float Value { get; private set; }

    /// <summary>The controller status at the last update (true = working).</summary>
    public bool Status { get; private set; }

    public void Atualizar(float valor, bool status) => (Value, Status) = (valor, status);
}

public class SensoresNavegacao
{
    public ValorSensorNavegacao DistanciaLinha { get; } = new();

    public ValorSensorNavegacao Velocidade { get; } = new();

    public ValorSensorNavegacao VelocidadeAngular { get; } = new();

    /// <summary>RTK deviations by reading; empty while no RTK sensor reports.</summary>
    public IReadOnlyDictionary<SensaoHardware, DesvioPerpendicularReferencia> Hardware { get; } = new Dictionary<SensaoHardware, DesvioPerpendicularReferencia>();
}

public class SensoresSecaoNavegacao
{
    public float? Velocidade { get; set; } = 0;

    public float? VelocidadeAngular { get; set; } = 0;

    public float? DistanciaLinha { get; set; } = 0;
}

public static class FabricaIdentidadeSensorNavegacao
{
    public static IdentidadeSensor Velocidade { get; } = new(1);

    public static IdentidadeSensor DistanciaLinha { get; } = new(2);
}

public static class ServicoSensorNavegacao
{
    public static MetasSensorNavegacao ObterNavegacao(ColecaoMetaSensor colecao) => new()
    {
        Velocidade = Copia(colecao.Metas.GetValueOrDefault(FabricaIdentidadeSensorNavegacao.Velocidade)),
        DistanciaLinha = Copia(colecao.Metas.GetValueOrDefault(FabricaIdentidadeSensorNavegacao.DistanciaLinha)),
    };

    public static ColecaoMetaSensor ObterColecao(MetasSensorNavegacao metas)
    {
        var colecao = new ColecaoMetaSensor();
        if (Copia(metas.Velocidade) is { } velocidade)
            colecao.Metas[FabricaIdentidadeSensorNavegacao.Velocidade] = velocidade;
        if (Copia(metas.DistanciaLinha) is { } distancia)
            colecao.Metas[FabricaIdentidadeSensorNavegacao.DistanciaLinha] = distancia;
        return colecao;
    }

    // Copies, so that editing one side never changes the other.
    private static MetaSensor? Copia(MetaSensor? meta) => meta is null ? null : new() { Maximo = meta.Maximo, Minimo = meta.Minimo };
}
