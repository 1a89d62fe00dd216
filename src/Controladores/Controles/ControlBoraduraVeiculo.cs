/*
 * Records a boundary by sampling the tool effector position while CriandoBordadura is set, then
 * turns the sampled track into a closed polygon. InicializarControlBordaduraVeiculo must run
 * first, because it registers the map layer and the drawing line. TrocouPosicaoControlador,
 * FinalizarBordadura and CancelarBordadura all send their updates to that line. Each accepted
 * position is appended to linhaCriacaoBordadura, and on every seventh accepted point the whole
 * line is pushed to the map. FinalizarBordadura simplifies the track and keeps it only if it is
 * large enough, while ImportarBordadura sets the contour from an existing geographic polygon
 * instead.
 */
using System;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using PropertyChanged;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Maquina.Mensagens;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Threading;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles
{
    public partial class ControlBoraduraVeiculo : INotifyPropertyChanged
	{
        private readonly Bus bus;
        /// <summary>
        /// Context that FinalizarMapa switches to before it unregisters the layer and resets the
        /// contour properties.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;
        public ControlBoraduraVeiculo(Bus bus, SynchronizationContext synchronizationContext)
        {
            this.bus = bus;
            this.synchronizationContext = synchronizationContext;
        }


        /////////////////////////// FICAM REALMENTE AQUI PROPRIEDADES DE NEGOCIO /////////////////////////
        private readonly ArcDegree deltaAngulo = new ArcDegree(2);
        /// <summary>
        /// Distance tolerance for SimplifyPolyLine2D in FinalizarBordadura, used together with the
        /// 2 degree deltaAngulo.
        /// </summary>
        private readonly double distanciaSimplifyMeter = 0.1;
        /// <summary>
        /// Distance each new point is pushed forward along the direction of travel; a value of zero
        /// or NaN disables the shift.
        /// </summary>
        private Metre deslocamentoBordadura = Metre.Zero;
        /// <summary>
        /// Counts accepted points since the last map update and runs from 0 to 6, so the line is
        /// sent on the seventh accepted point and every seventh after that.
        /// </summary>
        private int contPontosGravacao;
        /// <summary>
        /// Captured points in metres, in the frame that ConvertUtmForGeo reads as UTM easting and
        /// northing.
        /// </summary>
        private PolyLine2D linhaCriacaoBordadura = PolyLine2D.Zero;
        /// <summary>
        /// Registered once and then reused; null means the next initialization must register it
        /// again.
        /// </summary>
        private IdentidadeMapaLayerMutavel layerMutavelLinhaBordadura;
        /// <summary>
        /// Map line that shows the track during capture; each initialization sets it, and the sends
        /// in TrocouPosicaoControlador, FinalizarBordadura and CancelarBordadura need it.
        /// </summary>
        private IdentidadeMapaLayerMutavelGeometria identidadeLinhaBordadura;
        private PositionUtm2D deslocamentoDispositivoControlando = PositionUtm2D.Zero;
        private bool checkAutoCloseBordadura;
        private ICommand finalizarBordaduraCommand;
        private StatusSensorPosicao statusSensorPosicao = new();
       
        public bool BordaduraCriada { get; private set; }
        public KilometrePerHour VelocidadeMinima { get; set; } = new KilometrePerHour(1);
        public bool IsBordaduraVisible { get; set; }
        /// <summary>
        /// Used both to project imported polygons into UTM and to convert captured points back to
        /// geographic coordinates, so it must be set before either happens.
        /// </summary>
        public UtmZone ZonaUtm { get; set; }

        public Polygon2D Contorno { get; private set; } = Polygon2D.Zero;
        public GeoPolygon2D ContornoGeo { get; private set; } = GeoPolygon2D.Zero;
        public bool CriandoBordadura { get; private set; }
        public bool BordaduraPausada { get; set; }
        public bool ControlBordaduraInicializado { get; private set; }
        /////////////////////////// FICAM REALMENTE AQUI PROPRIEDADES DE NEGOCIO /////////////////////////


        public async Task TrocouPosicaoControlador(StatusSensorPosicao statusPosicao)
        {
            // Positions that arrive outside a capture are ignored, so statusSensorPosicao keeps
            // the last position seen during capture.
            if (CriandoBordadura == false)
                return;

            statusSensorPosicao = statusPosicao;

           
            var pontoNovo = statusSensorPosicao.PontoEfetorFerramenta2D;

            // Null when no point has been captured yet, which marks the first point.
            Point2D? ultimoPontoInserido = linhaCriacaoBordadura.Length > 0 ? linhaCriacaoBordadura.Points[linhaCriacaoBordadura.Length - 1] : null;
            bool isPrimeiroPonto = ultimoPontoInserido == null;

            // Shifts the point along the heading from the last stored point to the new one.
            // Example: last (0,0), new (3,4) and offset 1 m give cos 0.6 and sin 0.8, so the
            // stored point is (3.6, 4.8). The heading starts from the last stored point, which was
            // itself already shifted.
            if (deslocamentoBordadura.IsNaN == false && deslocamentoBordadura > Metre.Zero && isPrimeiroPonto == false)
            {
                // deslocamento do ponto de controle
                // P1
                // x1 = x0 + cos(theta) * deltaDist;
                // y1 = y0 + sin(theta) * deltaDist;
                var theta = Math.Atan2(pontoNovo.Y - ultimoPontoInserido!.Y, pontoNovo.X - ultimoPontoInserido.X);

                // deslocamento do ponto de controle
                var delta = deslocamentoBordadura.AbsoluteMetres;
                var x1 = pontoNovo.X + Math.Cos(theta) * delta;
                var y1 = pontoNovo.Y + Math.Sin(theta) * delta;
                pontoNovo = new Point2D(x1, y1);
            }

            var atualTrajetoValido = false;

            // The first point is always taken. Later points are taken only when they are more than
            // 0.5 m from the last stored point, measured after the shift, so points that barely
            // move are dropped.
            if (isPrimeiroPonto)
            {
                atualTrajetoValido = true;
            }
            else
            {
                // trajeto válido se estiver numa proximidade maior que 50 cm do último ponto 
                double? absoluteDistance = pontoNovo.AbsoluteDistance(ultimoPontoInserido!);
                atualTrajetoValido = absoluteDistance > 0.5;
            }

            if (atualTrajetoValido)
            {

                linhaCriacaoBordadura = linhaCriacaoBordadura.Length == 0
                    ? new PolyLine2D(pontoNovo)
                    : linhaCriacaoBordadura.AddPoint(pontoNovo);

                // Sends the full line, not just the new points; ThrowIfNull fails here if no
                // drawing line was registered by initialization.
                if (contPontosGravacao >= 6)
                {
                    contPontosGravacao = 0;
                    ArgumentNullException.ThrowIfNull(identidadeLinhaBordadura);
                    await bus.Send(new AlterarLinhaMutavel(identidadeLinhaBordadura, linhaCriacaoBordadura, 0.2f, 0.2f)).WithSync();
                }
                else
                {
                    contPontosGravacao += 1;
                }
            }
        }

        public async Task InicializarControlBordaduraVeiculo(
            IdentidadeMapa mapaIdentidade, PositionUtm2D deslocamentoDispControlando,
            ICommand commandFinalizar, CancellationToken cancellationToken)
        {
            // The layer is registered once and reused on later calls until FinalizarMapa removes
            // it; a new drawing line is still registered on every call.
            if (layerMutavelLinhaBordadura == null)
            {
                layerMutavelLinhaBordadura = await bus.Send(new CadastrarLayerMutavel(mapaIdentidade, LayerType.Mutable), cancellationToken).WithSync();
                // If the bus returns no layer, the field stays null and the next call tries to
                // register it again.
                Verify.Operation(layerMutavelLinhaBordadura != null, "Erro ao cadastrar layer linha bordadura");

                
                // The legend is set only when the layer is new, and it draws the track in purple.
                await bus.Send(new AlterarLegendaMutavel(
                    layerMutavelLinhaBordadura, new LegendaFixa(Colors.Purple, new Paint(1, Colors.Purple))), cancellationToken).WithSync();
            }
                
            // criação de linha para desenho dos pontos
            identidadeLinhaBordadura = await bus.Send(new CadastrarLinhaMutavel(layerMutavelLinhaBordadura, new PolyLine2D(), 0.0f, 0.0f), cancellationToken).WithSync();

            finalizarBordaduraCommand = commandFinalizar;
            deslocamentoDispositivoControlando = deslocamentoDispControlando;
         
            ControlBordaduraInicializado = true;
        }

        public async Task FinalizarMapa()
        {
            // Continues on the stored context, so the unregister call and the property resets run
            // there.
            await ContextSwitcher.SwitchTo(synchronizationContext);
            if (layerMutavelLinhaBordadura != null)
            {
                var aviso = await bus.Send(new DescadastrarLayerMutavel(layerMutavelLinhaBordadura)).WithSync();
                Verify.Operation(aviso == AvisosMapa.OperationOK, "Erro ao descadastrar layer linha bordadura");
                // Cleared so that the next InicializarControlBordaduraVeiculo registers a fresh
                // layer.
                layerMutavelLinhaBordadura = null;
            }
            
            Contorno = Polygon2D.Zero;
            ContornoGeo = GeoPolygon2D.Zero;
            BordaduraCriada = false;
            ControlBordaduraInicializado = false;
        }

        public void ImportarBordadura(GeoPolygon2D bordadura)
        {
            // Projects the geographic vertices into ZonaUtm and keeps them in metres, matching the
            // captured points; any track in progress is discarded.
            Contorno = bordadura.ToUtm(ZonaUtm).ToMetrePolygon();
            ContornoGeo = bordadura;
            linhaCriacaoBordadura = PolyLine2D.Zero;
            BordaduraCriada = true;
            IsBordaduraVisible = true;
            CriandoBordadura = false;
            BordaduraPausada = false;
        }

        public async Task<Polygon2D> FinalizarBordadura()
        {
            // Fewer than three points cannot enclose an area, so nothing changes and Zero is
            // returned.
            if (linhaCriacaoBordadura.Length < 3)
            {
                return Polygon2D.Zero;
            }

            // Simplifies the track with the 0.1 m and 2 degree tolerances before the polygon is
            // built.
            PolyLine2D pontosBordaduraSimplify = linhaCriacaoBordadura.SimplifyPolyLine2D(distanciaSimplifyMeter, deltaAngulo);

            // Contorno and ContornoGeo are set before the size check, so they hold the simplified
            // shape even when Zero is returned below.
            Contorno = new Polygon2D(ref pontosBordaduraSimplify);
            ContornoGeo = new GeoPolygon2D(pontosBordaduraSimplify.Points.Select(ConvertUtmForGeo).ToArray());
            
            // Only contours larger than 5000 square metres end the capture. Smaller ones leave the
            // points, the drawn line and the capture flags as they are, so recording can continue.
            if (Contorno.Area() > 5000)
            {
                //remove a última linha se for válido
                await bus.Send(new AlterarLinhaMutavel(identidadeLinhaBordadura!, PolyLine2D.Zero, 0, 0)).WithSync();
                linhaCriacaoBordadura = PolyLine2D.Zero;
                BordaduraCriada = true;
                IsBordaduraVisible = true;
                CriandoBordadura = false;
                BordaduraPausada = false;
                return Contorno;
            }

            return Polygon2D.Zero;
        }
	   
        public async Task CancelarBordadura()
        {
            // Clears the drawn line and the captured points but leaves Contorno and
            // BordaduraCriada unchanged, so a contour finished earlier survives a cancelled
            // capture.
            await bus.Send(new AlterarLinhaMutavel(identidadeLinhaBordadura!, PolyLine2D.Zero, 0, 0)).WithSync();
            linhaCriacaoBordadura = PolyLine2D.Zero;
            IsBordaduraVisible = true;
            CriandoBordadura = false;
            BordaduraPausada = false;
        }

        /// <summary>
        /// Reads X as easting and Y as northing in ZonaUtm.
        /// </summary>
        private Position2D ConvertUtmForGeo(Point2D ponto) {
            var position = new PositionUtm2D(new Metre(ponto.X), new Metre(ponto.Y));
            return position.ToGcs(ZonaUtm);
        }
    }
}
