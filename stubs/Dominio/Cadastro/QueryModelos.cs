// Stand-in for the application layer's query of a precise sensor's current position.
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.QueryModelos.Modelos;

public sealed record SensorPosicaoPrecisoGet(IdentidadeComponenteTeorico IdentidadeComponente, OperationContext Contexto)
    : IMessage<OperationResult<SensorPosicaoPrecisoModelo>>;

public class SensorPosicaoPrecisoModelo(PositionUtm2D posicaoPrecisa)
{
    public PositionUtm2D PosicaoPrecisa { get; } = posicaoPrecisa;
}
