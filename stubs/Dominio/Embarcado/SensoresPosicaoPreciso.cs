// Stand-in for the embedded sensors' precise position sensor queries.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso;

public sealed record ObterSensorPosicaoPreciso(IdentidadeDispositivo Solicitante, IdentidadeComponente? IdentidadeSensorPosicaoPreciso, bool RetornarEstado, bool SendEvent)
    : IMessage<Result<SensorPosicaoPreciso, AvisosSensorPosicaoPreciso>>;

/// <summary>All precise sensors, or those of one microcontroller when it is given.</summary>
public sealed record ObterTodosSensoresPosicaoPreciso(IdentidadeDispositivo Solicitante, IdentidadeMicrocontrolador? IdentidadeMicrocontrolador = null)
    : IMessage<Result<SensorPosicaoPreciso[], AvisosSensorPosicaoPreciso>>;
