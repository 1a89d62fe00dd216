// Stand-in for the embedded sensors' precise (corrected) position sensor.
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;

public class SensorPosicaoPreciso(IdentidadeComponente identidade, ConfiguracaoSensorPosicao configuracao)
{
    public IdentidadeComponente Identidade { get; } = identidade;

    public ConfiguracaoSensorPosicao Configuracao { get; } = configuracao;
}

public enum AvisosSensorPosicaoPreciso { Sucesso, NaoEncontrado }
