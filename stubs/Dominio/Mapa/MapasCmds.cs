// Stand-in for the map renderer's vehicle-origin command (checkpoint realignment).
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mapa.Mensagens.Mapas.Cmds;

public sealed record AlterarPosicaoOrigemCarroComSensorPosicao(Point2D Posicao, ArcDegree Angulo, bool ComSensorPosicao) : IMessage<AvisosMapa>;
