// Stand-in for the application layer's position-sensor commands (realignment, switching off/on).
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao.VersaoNotificacaoConsultaAos;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.Cmds;

/// <summary>Prepares a new realignment offset; it takes effect through the answer's UpgradeNotificationAsync.</summary>
public sealed record AlterarComponenteSensorPosicaoPreciso(OperationContext Contexto, IdentidadeComponenteTeorico IdentidadeComponente,
    IdentidadeDispositivo IdentidadeDispositivo, PositionUtm2D Realinhamento) : IMessage<OperationResult<VersaoNotificacao>>;

public sealed record SensorPosicaoDesligar(OperationContext Contexto, IdentidadeComponenteTeorico IdentidadeComponente) : IMessage<OperationResult<bool>>;

public sealed record SensorPosicaoLigar(OperationContext Contexto, IdentidadeComponenteTeorico IdentidadeComponente, IdentidadeDispositivo IdentidadeDispositivo,
    PositionUtm2D Realinhamento, ArcDegree Angulo, bool Simulado) : IMessage<OperationResult<bool>>;
