using System.Linq;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles
{
    public partial class ControlRealinhar
    {
        /// <summary>
        /// Direção do último realinhamento pedido
        /// </summary>
        public DirecaoDeRealinhamento Direcao { get; private set; }

        /// <summary>
        /// Realinha ao centro: desloca para que a linha selecionada passe pelo veículo
        /// </summary>
        /// <param name="linhaSelecionada">Linha selecionada, em metros</param>
        /// <param name="posicao">Posição do veículo, em metros da mesma zona</param>
        /// <param name="heading">Rumo do veículo, que dá o lado</param>
        public async Task RealinharCentro(PolyLine2D linhaSelecionada, Point2D posicao, ArcDegree heading)
            {
                // The nearest edge of the line gives the signed side distance: negative when the
                // vehicle is left of the line, as seen along the heading.
                var aresta = linhaSelecionada.GetEdgesFromPolyline().MinBy(x => posicao.SquaredDistanceToSegment(x));
                var distancia = posicao.DistancePointSegment(aresta, heading.AbsAngle());

                await MudarCorrelacaoDeRealinhamento(new PositionUtm2D(new Metre(distancia), Metre.Zero), DirecaoDeRealinhamento.Centro).NoSync();
            }

        /// <summary>
        /// Guarda a nova correlação no sensor de posição preciso e o reinicia com ela, pela mesma
        /// sequência do realinhamento por checkpoint.
        /// </summary>
        private Task MudarCorrelacaoDeRealinhamento(PositionUtm2D realinhamento, DirecaoDeRealinhamento direcao)
            {
                Direcao = direcao;

                return ControlCheckpoint.MudarCorrelacaoDeRealinhamento(bus, componenteTeoricoSensorPosicao, identidadeDispositivo, realinhamento);
            }
    }
}
