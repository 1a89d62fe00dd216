/*
 * Keeps a set of checkpoints that the user marks on a map and uses them to realign the vehicle's
 * origin as it moves. InicializarControlCheckpoint registers a point layer with its legend and
 * sets the ready flag, and MarcarCheckpoint converts each marked geographic position to UTM
 * metres. Each mark is stored as a layer point, in a list and in a 2D k-d tree. On each position
 * update, TrocouPosicaoControlador reads the precise sensor position and pushes a new realignment
 * to the position sensor. It then picks a nearby checkpoint and sends a new origin through the
 * bus. FinalizarControlCheckpoint removes the layer, clears the stored state and turns the ready
 * flag off.
 */
#region Usings

using PropertyChanged;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Solribex.Framework;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Threading;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Legendas;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Cmds;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Maquina.Cadastro.ModeloAplicacao.Cmds;
using Solribex.Maquina.Cadastro.ModeloAplicacao.QueryModelos.Modelos;
using Solribex.Maquina.Cadastro.ModeloAplicacao.VersaoNotificacaoConsultaAos;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision;
using Solribex.Mathematics.Model;
using Solribex.Mathematics.Model.Algebra.DoublePrecision;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

#endregion

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles
{
    public partial class ControlCheckpoint : IDisposable, INotifyPropertyChanged
    {
        #region Atributos privados não serializáveis

        /// <summary>
        /// Every map, legend, sensor and origin command from this class is sent through this bus.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Bus bus;

        /// <summary>
        /// FinalizarControlCheckpoint switches onto this context before it removes the layer.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// Zones built from the origin and from (1°, 1°); MarcarCheckpoint ignores marks while
        /// ZonaUtm equals either of them.
        /// </summary>
        private readonly UtmZoneRelative zonaUtm0;
        private readonly UtmZoneRelative zonaUtm1;

        #endregion

        #region Atributos privados

        /// <summary>
        /// Null means no layer is registered; Inicializar creates it only when null, and Finalizar
        /// unregisters it only when it is not null.
        /// </summary>
        private IdentidadeMapaLayerMutavel layerMutavelCheckpoints;
        /// <summary>
        /// Kept in step with checkPoints and the tree: entry i of each list and the tree element
        /// with id i describe the same checkpoint.
        /// </summary>
        private List<IdentidadeMapaLayerMutavelGeometria> identidadesCheckpoints;
        private List<Point2D> checkPoints;
        private TreeNode2D<KdTreePonitElement> nodes;
        /// <summary>
        /// Index of the checkpoint last used for realignment, or -1 when none has been used since
        /// start or the last finalize.
        /// </summary>
        private int lastClosestPointIndex = -1;
        private ComponenteTeorico componenteTeoricoSensorPosicao;
        private IdentidadeDispositivo identidadeDispositivo;

        #endregion

        #region Construtores

        /// <summary>
        /// The tree made here is replaced by InicializarControlCheckpoint and disposed by
        /// FinalizarControlCheckpoint.
        /// </summary>
        public ControlCheckpoint(Bus bus, SynchronizationContext synchronizationContext)
        {
            this.bus = bus;
            this.synchronizationContext = synchronizationContext;
            
            zonaUtm0 = new UtmZoneRelative(ref Position2D.Zero);
            var original = new Position2D(new ArcDegree(1), new ArcDegree(1));
            zonaUtm1 = new UtmZoneRelative(ref original);

            identidadesCheckpoints = new List<IdentidadeMapaLayerMutavelGeometria>();
            checkPoints = new List<Point2D>();
            nodes = new TreeNode2D<KdTreePonitElement>(24);
        }

        #endregion

        #region Propriedades

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UtmZone zonaUtm;

        /// <summary>
        /// Raises PropertyChanged only when the new zone differs from the stored one, so assigning
        /// the same zone again is silent.
        /// </summary>
        public UtmZone ZonaUtm
        {
            get { return zonaUtm; }
            set
            {
                if (zonaUtm == value)
                {
                    return;
                }

                zonaUtm = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ZonaUtm)));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool controlCheckpointInicializado;

        /// <summary>
        /// Set by InicializarControlCheckpoint and cleared by FinalizarControlCheckpoint; position
        /// updates and realignment do nothing while it is false.
        /// </summary>
        public bool ControlCheckpointInicializado
        {
            get { return controlCheckpointInicializado; }
            private set
            {
                if (controlCheckpointInicializado == value)
                {
                    return;
                }

                controlCheckpointInicializado = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ControlCheckpointInicializado)));
            }
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Releases only the k-d tree; the lists and the map layer are left as they are.
        /// </summary>
        public void Dispose()
        {
            nodes.Dispose();
        }
        
        /// <summary>
        /// Does nothing until initialized, and stops quietly if the precise sensor position cannot
        /// be read.
        /// </summary>
        public async Task TrocouPosicaoControlador(StatusSensorPosicao statusPosicao)
        {
            if (!ControlCheckpointInicializado)
            {
                return;
            }

            var result = await bus.Send(new SensorPosicaoPrecisoGet(componenteTeoricoSensorPosicao.Identidade, OperationContext.Empty)).WithSync();
            if (result.HasFailure)
            {
                return;
            }
            
            // The reported geographic position is projected into the current ZonaUtm and expressed
            // in metres, the same units as the stored checkpoints.
            var posicaoAtual = statusPosicao.Posicao.ToUtm(ZonaUtm).ToMetrePoint();
            var posicaoPrecisa = TaskExtensions.RunSync(async () => await result.Value.PosicaoPrecisa.Clone());
            // The sensor realignment is sent before the checkpoint search, and both use the same
            // metre position.
            await MudarCorrelacaoDeRealinhamento(bus, componenteTeoricoSensorPosicao, identidadeDispositivo, new PositionUtm2D(posicaoAtual, posicaoPrecisa));
            await RealinharPorCheckpoint(posicaoAtual, statusPosicao.Yaw);
        }
        
        #endregion

        #region Métodos privados
        
        /// <summary>
        /// Stores the device and sensor component that TrocouPosicaoControlador later needs for its
        /// sensor commands.
        /// </summary>
        public async Task InicializarControlCheckpoint(IdentidadeMapa identidadeMapa, IdentidadeDispositivo idDispositivo, ComponenteTeorico componenteTeoricoSensorPos)
        {
            identidadeDispositivo = idDispositivo;
            componenteTeoricoSensorPosicao = componenteTeoricoSensorPos;

            // The map layer and its legend are created only once until FinalizarControlCheckpoint
            // removes them. Later calls reuse them and only rebuild the search tree.
            if (layerMutavelCheckpoints == null)
            {
                layerMutavelCheckpoints =  await bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.Pontos)).WithSync();
                await bus.Send(new AlterarLegendaMutavel(layerMutavelCheckpoints,
                        new LegendaCustomColorCustomValuesStrategy(Colors.Yellow, (0, Colors.Orange), (1, Colors.Purple))))
                    .WithSync();
            }

            nodes?.Dispose();
            // The new tree has the same size argument as the one the constructor builds.
            nodes = new TreeNode2D<KdTreePonitElement>(24);
            ControlCheckpointInicializado = true;
        }

        public async Task FinalizarControlCheckpoint()
        {
            // The remaining steps run on the captured synchronization context.
            await synchronizationContext.SwitchTo();
            if(layerMutavelCheckpoints != null)
            {
                await bus.Send(new DescadastrarLayerMutavel(layerMutavelCheckpoints)).WithSync();
                layerMutavelCheckpoints = null;
                identidadesCheckpoints.Clear();
                checkPoints.Clear();
                lastClosestPointIndex = -1;
            }

            // The tree is disposed even when no layer was registered, and the ready flag is
            // cleared afterwards.
            Dispose();
            ControlCheckpointInicializado = false;
        }
        
        public async Task MarcarCheckpoint(Position2D position)
        {
            // The mark is skipped when no zone is set or when ZonaUtm equals either zone built in
            // the constructor.
            if (ZonaUtm != null && ZonaUtm != zonaUtm1 && ZonaUtm != zonaUtm0)
            {
                var mtrPoint = ZonaUtm.ConvertGeoToUtm(ref position).ToMetrePoint();
                // If the bus returns null, nothing is recorded, so the layer ids, the point list
                // and the tree stay aligned.
                var result = await bus.Send(new CadastrarPontoMutavel(layerMutavelCheckpoints, mtrPoint, 2, 1)).WithSync();
                if (result != null)
                {
                    identidadesCheckpoints.Add(result);
                    checkPoints.Add(mtrPoint);
                    // After Add, Count is at least 1, so the id is the point's list index: the
                    // third checkpoint gets Count 3 and id 2, which later indexes checkPoints.
                    nodes.AddPoint(new KdTreePonitElement(mtrPoint, (uint)Math.Max(checkPoints.Count - 1, 0)));
                }
            }
        }
    
        
        /// <summary>
        /// Picks among the three nearest checkpoints and, when one is accepted and it differs from
        /// the last one used, sends a new vehicle origin.
        /// </summary>
        public async Task RealinharPorCheckpoint(Point2D posicaoAtual, ArcDegree heading)
        {
            if (!ControlCheckpointInicializado)
            {
                return;
            }

            // Heading is converted to radians so it can be compared with the direction to each
            // checkpoint.
            var estimatedHeading = heading.ToRadian().Value;
            NearestNeighbour2D<KdTreePonitElement>.Enumerator enumerator = new NearestNeighbour2D<KdTreePonitElement>.Enumerator();
            NeighbourResult<KdTreePonitElement> nRes = new NeighbourResult<KdTreePonitElement>();

            // Asks the tree for at most three neighbours of the current metre position.
            nodes.GetKNearestNeighbours(ref enumerator, ref posicaoAtual, 3);

            enumerator.Reset();
            var lowestHeadingDiff = double.MaxValue;
            var lowestPointDist = double.MaxValue;
            // -2 means no neighbour has been seen yet; -1 means a later neighbour was rejected,
            // and that blocks realignment for this call.
            var lowestIdx = -2;

            while (enumerator.MoveNext(ref nRes))
            {
                // The first neighbour returned becomes the baseline on distance alone. Its heading
                // difference is not measured, so lowestHeadingDiff stays at MaxValue.
                if (lowestIdx == -2)
                {
                    lowestPointDist = Distance2D.Calculate(ref posicaoAtual, nRes.Point.Position).Value;
                    lowestIdx = (int)nRes.Point.Id;
                }
                else if(lowestIdx != -1)
                {
                    // Once lowestIdx is -1, the remaining neighbours are ignored and the result
                    // stays -1.
                    var newDist = Distance2D.Calculate(ref posicaoAtual, nRes.Point.Position).Value;
                    var vecPontos = new Vector2D(posicaoAtual, nRes.Point.Position);
                    var angleToNewChckPnt = new ArcDegree(VectorMath.GetAngle(vecPontos)).ToRadian().Value;
                    // Wrapped into [-π, π], so a heading of 350° and a direction of -5° differ by 5°.
                    var headingDiff = Math.IEEERemainder(estimatedHeading - angleToNewChckPnt, 2 * Math.PI);
                    
                    // A later neighbour replaces the current choice only if it is both closer and
                    // better aligned. For example, with the first neighbour at 10 m, a second at 6
                    // m is accepted, but one at 12 m sets the result to -1.
                    if (Math.Abs(headingDiff) < lowestHeadingDiff && newDist < lowestPointDist)
                    {
                        lowestIdx = (int)nRes.Point.Id;
                        lowestHeadingDiff = Math.Abs(headingDiff);
                        lowestPointDist = newDist;
                    }
                    else
                    {
                        // Any neighbour that fails either test rejects the whole search, even when
                        // the current choice was valid.
                        lowestIdx = -1;
                    }
                } 
            } 
            
            // Only a valid index that differs from the previous one triggers a new origin, so
            // staying near the same checkpoint sends it once.
            if(lowestIdx >= 0 && lastClosestPointIndex != lowestIdx)
            {
                var vecPontos = new Vector2D(posicaoAtual, checkPoints[lowestIdx]);
                var angleToNewChckPnt = new ArcDegree(VectorMath.GetAngle(vecPontos)).ToRadian().Value;
                // The angle is negated and turned back into degrees before it is sent as the origin
                // angle.
                var anguloOrigem = new Radian(-angleToNewChckPnt).ToArcDegree();
                var clone = await posicaoAtual.Clone();
                await bus.Send(new AlterarPosicaoOrigemCarroComSensorPosicao(clone, anguloOrigem, true));
                // The index is recorded only after the origin command has been sent.
                lastClosestPointIndex = lowestIdx;
            }
        }

        /// <summary>
        /// Sends the new realignment to the precise sensor component and then restarts the position
        /// sensor with it; any failure before the restart ends the method without sending further
        /// commands.
        /// </summary>
        internal static async Task MudarCorrelacaoDeRealinhamento(Bus bus, ComponenteTeorico componenteTeoricoSensorPosicao, IdentidadeDispositivo identidadeDispositivo,
            PositionUtm2D realinhamento)
        {
            var result = 
                await bus.Send(new AlterarComponenteSensorPosicaoPreciso(OperationContext.Empty, componenteTeoricoSensorPosicao.Identidade,
                    identidadeDispositivo, realinhamento)).WithSync();

            if (result.HasFailure)
            {
                return;
            }

            // The updated component's notification upgrade must also succeed before the sensor is
            // restarted.
            var resultadoUpgrade = await result.Value.UpgradeNotificationAsync(OperationContext.Empty).WithSync(true);
            if (resultadoUpgrade.HasFailure)
            {
                return;
            }

            var arcDegreeClone = await realinhamento.Position3.ToArcDegree().Clone();
            // The sensor is switched off before it is switched back on with the realignment and
            // the cloned arc-degree position.
            await bus.Send(new SensorPosicaoDesligar(OperationContext.Empty, componenteTeoricoSensorPosicao.Identidade)).WithSync();
        
            await bus.Send(new SensorPosicaoLigar(OperationContext.Empty, componenteTeoricoSensorPosicao.Identidade, identidadeDispositivo,  realinhamento, arcDegreeClone, 
                false)).WithSync();
        }

        #endregion
    }
}
