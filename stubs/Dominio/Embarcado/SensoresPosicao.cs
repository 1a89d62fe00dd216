// Stand-in for the embedded sensors' plain position sensor queries.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao;

public sealed record ObterSensorPosicao(IdentidadeDispositivo Solicitante, IdentidadeComponente? IdentidadeSensorPosicao, bool RetornarEstado, bool SendEvent)
    : IMessage<Result<SensorPosicao, AvisosSensorPosicao>>;

public sealed record ObterTodosSensoresPosicao(IdentidadeDispositivo Solicitante, IdentidadeMicrocontrolador? IdentidadeMicrocontrolador)
    : IMessage<Result<SensorPosicao[], AvisosSensorPosicao>>;
