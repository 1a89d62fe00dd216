/*
 * Navigation view model for a vehicle or implement machine that combines line, border, realign,
 * flag and checkpoint controls with a map and a message bus. ControladorInicializado runs first:
 * it loads indicator totals from the other work sessions, derives line spacing and sensor goals,
 * and reads the GPS minimum speed. After that, each position change that yields a heading runs
 * ChecandoAlarmes, which registers and removes summary alarm records held in the apontamento
 * fields. AB lines and borders are edited through the controls and persisted by serializing them
 * into the TrabalhoPorAplicacao planning data and sending update messages. SetAerialView and
 * SetPerspectiveView depend on InicializarMapaEspecifico having stored the map identity.
 */
namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework;
    using Solribex.Framework.Aplicacao;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Framework.Modelo.Consulta;
    using Solribex.Mapa.Mensagens.Mapas;
    using Solribex.Mapa.Mensagens.Mapas.Dados;
    using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
    using Solribex.Maquina.Cadastro.ServicoAplicacao;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.TrabalhosPorAplicacao;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioOperacao.ApontamentosAlarmeResumido;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Alarmes;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
    using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;
    using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao;
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso;
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
    using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dominio;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
    using Solribex.Mathematics.Model.Dimensions.Length;
    using Solribex.Mathematics.Model.Dimensions.Speed;
    using Solribex.Mathematics.Model.Dimensions.Time;
    using Solribex.Mathematics.Model.Geographic;
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;
    using Solribex.Mathematics.Model.TimeDate;
    using Solribex.Presentation.ReactiveProperty;
    using Solribex.Threading.CompilerServices;

    /// <summary>
    /// Veículo e Máquina Tomadora
    /// </summary>
    public abstract class ModeloControladorVeiculoGenerico : ModeloControladorNavegacao
    {
        /// <summary>
        /// Raised with a title and text when a query fails. ControlLinhas receives a copy of this
        /// delegate during initialization, and delegates are immutable, so handlers added here
        /// afterwards are not seen by ControlLinhas.
        /// </summary>
        public EventHandler<(string titlePopupErro, string textPopupErro)>? ShowPopupErro;

        /// <summary>
        /// Objecto para Indicadores de outras seções diferentes da atual
        /// </summary>
        private IndicadoresNavegacao indicadoresOutrasSessoesDeTrabalho = new ();

        /// <summary>
        /// Three-second threshold used twice in ChecandoAlarmes: a flag record is removed once it
        /// is older than this, and a speed reading must stay out of range longer than this before
        /// its alarm is registered.
        /// </summary>
        private readonly static Second AlarmTimer = new Second(3);

        /// <summary>
        /// Um metro em graus de arco.
        /// </summary>
        private const double MeterInArcDegrees = 8.98e-06;

        /// <summary>
        /// Última posição na malha.
        /// </summary>
        private Position2D posicaoAnterior = Position2D.Zero;
        /// <summary>
        /// Set at most once while it still equals SolribexExtensions.DefaultPosition. TrocouPosicao
        /// copies the previous position into it the first time the status is on, the work has no AB
        /// line and the position has moved.
        /// </summary>
        private Position2D posicaoAnteriorStatusOn = Position2D.Zero;

        #region AlarmesTemporarios

        /// <summary>
        /// Backing value for Atualizando: 1 while an alarm pass runs, 0 otherwise. It is read and
        /// written only through Interlocked.
        /// </summary>
        private long atualizando;
        /// <summary>
        /// Alarm records currently registered on the bus, or null when none is active. Each
        /// ChecandoAlarmes pass refreshes the Duracao of every non-null record from the controller
        /// time before it makes any decision.
        /// </summary>
        private ApontamentoAlarmeResumido? apontamentoAlarmePerdaSinal;
        private ApontamentoAlarmeResumido? apontamentoMudaSolucaoGps;
        private ApontamentoAlarmeResumido? apontamentoVelocidadeMaxima;
        private ApontamentoAlarmeResumido? apontamentoVelocidadeMinima;
        private ApontamentoAlarmeResumido? apontamentoBandeira;
        /// <summary>
        /// The Temp records are built locally and are not registered. They time how long speed
        /// stays out of range, and their content is registered as apontamentoVelocidadeMaxima or
        /// apontamentoVelocidadeMinima once their duration passes AlarmTimer.
        /// </summary>
        private ApontamentoAlarmeResumido? apontamentoVelocidadeMaximaTemp;
        private ApontamentoAlarmeResumido? apontamentoVelocidadeMinimaTemp;
        #endregion

        /// <summary>
        /// Identidade do mapa interna do controlador
        /// </summary>
        private IdentidadeMapa? mapaIdentidade;

        /// <summary>
        /// Para controle se a visualização do mapa está em modo perspectiva ou modo 2D.
        /// O modo perspectiva é o modo 2D rotacionado.
        /// </summary>
        private bool perspectiveView;

        /// <summary>
        /// Stores the four controls given by the caller and passes the bus and synchronization
        /// context to the base class.
        /// </summary>
        protected ModeloControladorVeiculoGenerico(
            Bus bus,
            SynchronizationContext synchronizationContext,
            ControlLinhasVeiculo controlLinhas,
            ControlBoraduraVeiculo controlBordadura,
            ControlRealinhar controlRealinhar,
            ControlBandeira controlBandeira)
            : base(bus, synchronizationContext)
        {
            this.ControlLinhas = controlLinhas;
            this.ControlBordadura = controlBordadura;
            this.ControlRealinhar = controlRealinhar;
            this.ControlBandeira = controlBandeira;
        }

        public ControlLinhasVeiculo ControlLinhas { get; }

        public ControlBoraduraVeiculo? ControlBordadura { get; }

        public ControlRealinhar ControlRealinhar { get; }

        public ControlBandeira ControlBandeira { get; }

        /// <summary>
        /// Never assigned in this class; every use is guarded by a null check.
        /// </summary>
        public ControlCheckpoint? ControlCheckpoint { get; }

        /// <summary>
        /// Gets or sets the indicadores.
        /// </summary>
        public new IndicadoresNavegacao IndicadoresParaTela
        {
            // Hides the base member. CriarIndicadoresOutrasSessoesDeTrabalho replaces it with a
            // new object, and CalcularIndicadoresTela fills that object with the current session's
            // values added to the other sessions' values.
            get => field;
            private set => this.SetObservableProperty(ref field, value);
        } = new ();

        /// <summary>
        /// Gets whether the controller has been initialised.
        /// </summary>
        public bool ControladorInitialized
        {
            get => field;
            // Set to true at the end of ControladorInicializado's indicator loading and to false
            // in ControladorFinalizado. The notification fires only when the value actually
            // changes.
            private set
            {
                if (field == value)
                    return;

                field = value;
                this.OnPropertyChanged(nameof(this.ControladorInitialized));
            }
        } = false;

        /// <summary>
        /// Gets Curvas AB guardadas do trabalho atual.
        /// </summary>
        public InformacaoCurvaAB? LinhasAb
        {
            // GuardarNovaLinhaNoPlanejamento replaces it with the whole curve set, newest curve
            // first. The load and show/hide methods change IsVisible on its curves in place and
            // persist the set again.
            get => field;
            private set => this.SetObservableProperty(ref field, value);
        }

        /// <summary>
        /// Gets or sets Linha AB Selecionada no menu armazenar.
        /// </summary>
        public ShapeCurva? LinhaAbGuardadaSelecionada
        {
            // Load and show methods can re-select this by Nome from LinhasAb, so it becomes null
            // when no curve with that name exists.
            get => field;
            set => this.SetObservableProperty(ref field, value);
        }

        public ICommand? VoltarMenuPrincipalCommand
        {
            get => field;
            set => this.SetObservableProperty(ref field, value);
        }

        /// <summary>
        /// Gets or sets the comandoAlterarContorno.
        /// </summary>
        public ICommand? ComandoAlterarContorno
        {
            // Executed with a GeoPolygon2D to show a border and with GeoPolygon2D.Zero to hide it.
            // CarregarBordadura calls it with a null-forgiving operator, so it must be set before
            // a stored border is loaded.
            get => field;

            set => this.SetObservableProperty(ref field, value);
        }

        /// <summary>
        /// Gets or sets the comandoAlterarStatusControlador.
        /// </summary>
        public ICommand? ComandoAlterarStatusControlador
        {
            get => field;

            set => this.SetObservableProperty(ref field, value);
        }

        /// <summary>
        /// Gets the Velocidade mínima do receptor GPS.
        /// </summary>
        public KilometrePerHour VelocidadeMinimaVeiculoGps
        {
            // Starts at 1 km/h and is overwritten by ObterVelocidadeMinimaGps from the sensor
            // configuration. That method copies the value into ControlLinhas and ControlBordadura,
            // so setting it later from outside does not update those controls.
            get => field;
            set
            {
                if (field == value)
                    return;

                field = value;
                this.OnPropertyChanged(nameof(this.VelocidadeMinimaVeiculoGps));
            }
        } = new KilometrePerHour(1);

        /// <summary>
        /// Gets or sets a value indicating whether the map is aerial viewing.
        /// </summary>
        public bool AerialViewMode
        {
            // Toggled by SetAerialView. While it is true, SetPerspectiveView returns without doing
            // anything.
            get => field;
            set
            {
                if (field == value)
                    return;

                field = value;
                this.OnPropertyChanged(nameof(this.AerialViewMode));
            }
        } = false;

        /// <summary>
        /// Keeps the flag as 0 or 1 in a long, so each read and write is a single atomic
        /// Interlocked operation. The setter skips both the write and the notification when the
        /// value is unchanged.
        /// </summary>
        private bool Atualizando
        {
            get => Interlocked.Read(ref atualizando) == 1;
            set
            {
                if (this.Atualizando == value)
                    return;

                Interlocked.Exchange(ref atualizando, Convert.ToInt64(value));
                this.OnPropertyChanged(nameof(this.Atualizando));
            }
        }

        #region Lines I/O

        /// <summary>
        /// Marca um ponto A, e guarda a informação dependendo das configurações
        /// da aplicação.
        /// </summary>
        public async Task MarcarPontoA()
        {
            // Without a UTM zone or a line control the mark is skipped silently. Otherwise point A
            // is the current sensor position.
            if (this.ZonaUtm == null || this.ControlLinhas == null)
            {
                return;
            }

            await this.ControlLinhas.MarcarPontoA(this.StatusControlador.SensorPosicao.Posicao)
                .WithSync();
        }

        /// <summary>
        /// Marca o ponto B, e guarda a informação dependendo das configurações
        /// da aplicação.
        /// </summary>
        public async Task MarcarPontoB()
        {
            if (this.ZonaUtm == null || this.ControlLinhas == null)
            {
                return;
            }

            // Point A must already be marked through MarcarPontoA, because PontoA!.Value is read
            // without a check. Point B is the current sensor position.
            var novaLinha = new GeoPolyLine2D(
                    this.ControlLinhas.PontoA!.Value,
                    this.StatusControlador.SensorPosicao.Posicao);

            // The name counts only visible curves. For example, with two visible curves the new
            // line is named "AB 3"; with no LinhasAb it is "AB 1".
            string nomeCurva = "AB " + (this.LinhasAb is not null ? this.LinhasAb.Curvas.Where(x => x.IsVisible).Count() + 1 : 1);
            await this.GuardarNovaLinhaNoPlanejamento(novaLinha, nomeCurva);
        }

        /// <summary>
        /// Faz a marcação e aplicação do centro da barra de luz no mapa.
        /// </summary>
        public async Task RealinharCentro()
        {
            // Realigns only after a line has been created. The position is converted to a UTM
            // metre point in the line control's zone and passed along with the sensor heading.
            if (this.ControlLinhas != null && this.ControlLinhas.LinhaAbCriada && this.ControlRealinhar != null)
            {
                await this.ControlRealinhar.RealinharCentro(
                    this.ControlLinhas.SelectedLine,
                    this.StatusControlador.SensorPosicao.Posicao.ToUtm(this.ControlLinhas.ZonaUtm).ToMetrePoint(),
                    this.StatusControlador.SensorPosicao.Heading).WithSync();
            }
        }

        /// <summary>
        /// Realinha a partir do checkpoint.
        /// </summary>
        public async Task RealinharPorCheckpoint()
        {
            // Uses the same conversion as RealinharCentro, but in the checkpoint control's UTM
            // zone. Nothing happens while ControlCheckpoint is null.
            if (this.ControlCheckpoint != null)
            {
                await this.ControlCheckpoint.RealinharPorCheckpoint(
                this.StatusControlador.SensorPosicao.Posicao.ToUtm(this.ControlCheckpoint.ZonaUtm).ToMetrePoint(),
                this.StatusControlador.SensorPosicao.Heading).WithSync();
            }
        }

        /// <summary>
        /// The registered flag record is kept in apontamentoBandeira, and ChecandoAlarmes removes
        /// it after AlarmTimer. Marking again before then overwrites the field with the new record.
        /// </summary>
        public async Task MarcarBandeira()
        {
            if (this.ControlBandeira != null)
            {
                await ControlBandeira.MarcarBandeira(this.StatusControlador.SensorPosicao.Posicao).WithSync();
                this.apontamentoBandeira = await this.CadastarAlarmeResumido(FabricaIdentidadeAlarmeNavegacao.Bandeira).WithSync();
            }
        }

        public async Task MarcarCheckpoint()
        {
            if (this.ControlCheckpoint != null)
            {
                await this.ControlCheckpoint.MarcarCheckpoint(this.StatusControlador.SensorPosicao.Posicao).WithSync();
                // A checkpoint reuses the Bandeira alarm identity, with zero duration and Valor
                // 1f. MostrarCheckpoints uses that Valor to pick checkpoints out of the flag
                // records. The record is not kept in a field, so ChecandoAlarmes never removes it.
                ApontamentoAlarmeResumido checkPointAlarme = new ApontamentoAlarmeResumido(
                    new IdentidadeApontamentoAlarmeResumido(
                        this.DispositivoAplicando.Identidade,
                        FabricaIdentidadeAlarmeNavegacao.Bandeira,
                        CoarseSolribexEpochDateTime.FromDateTime(this.StatusControlador.SensorPosicao.DataHora.ToLocalDateTime())),
                        this.SessaoDeTrabalho.Identidade,
                        this.StatusControlador.SensorPosicao.Posicao,
                        new Second(0),
                        1f);
                await ServicoApontamentoAlarmeResumido.Cadastrar(this.Bus, this.Solicitante, checkPointAlarme).NoSync();
            }
        }

        public async Task ShowHideBandeira()
        {
            if (this.ControlBandeira != null)
            {
                // Toggles visibility by passing the negation of the current ExibirImagemBandeira.
                await ControlBandeira.ShowHideBandeira(!ControlBandeira.ExibirImagemBandeira).WithSync();
            }
        }
        #endregion

        public async Task SetAerialView()
        {
            // Flips the mode before sending. mapaIdentidade must already have been set by
            // InicializarMapaEspecifico.
            this.AerialViewMode = !this.AerialViewMode;
            await this.Bus
                .Send(new LigarVistaAerea(this.mapaIdentidade!, this.AerialViewMode))
                .WithSync();
        }

        public async Task SetPerspectiveView()
        {
            // Ignored in aerial mode, and perspectiveView keeps its value until aerial mode is
            // switched off.
            if (this.AerialViewMode)
            {
                return;
            }

            this.perspectiveView = !this.perspectiveView;
            await this.Bus
                .Send(new LigarPerspectiva(this.mapaIdentidade!, this.perspectiveView))
                .WithSync();
        }

        #region Eventos Controlador
        protected override async Task ControladorInicializado(CancellationToken cancellationToken)
        {
            // Base initialization runs first. The other sessions' indicators are loaded before
            // ControladorInitialized becomes true, so listeners see combined screen values as soon
            // as the flag changes.
            await base.ControladorInicializado(cancellationToken).WithSync();
            await this.CriarIndicadoresOutrasSessoesDeTrabalho().WithSync();
            this.ControladorInitialized = true;

            if (this.ControlLinhas != null)
            {
                float larguraTotal = (float)this.DispositivoControlando.Secoes.Sum(x => x.Largura.Value);
                // Division binds before subtraction. For example, sections totalling 12 with a
                // buffer of 40 give 12 − 0.2 = 11.8, which is within 12 and above the floor of
                // 1.2, so the spacing is 11.8. A missing buffer counts as 0, giving 12.
                this.ControlLinhas.DistanciaEntreLinhas = Math.Max(Math.Min(larguraTotal - this.Parametros.BufferDeSobreAplicacao.GetValueOrDefault() / 200f, larguraTotal), larguraTotal / 10);
                // Gives ControlLinhas the route for persisting lines it creates itself, which runs
                // the same code as MarcarPontoB.
                this.ControlLinhas.GuardarNovaLinhaNoPlanejamentoAction = this.GuardarNovaLinhaNoPlanejamento;
                this.ControlLinhas.ShowPopupErro = this.ShowPopupErro;
            }

            await this.ObterVelocidadeMinimaGps(cancellationToken).WithSync();

            // The perspective flag is set to true on every initialization, regardless of the value
            // it had before.
            this.perspectiveView = true;

            // Caso houver algum metasensor anterior que não possa ser nulo, é substituido pelo Default.
            if (this.MetasSensor.Velocidade.Maximo < 1)
                this.MetasSensor.Velocidade.Maximo = 10;

            // Runs after the Maximo fix above, so it compares against the corrected value. For
            // example, Maximo 0.5 and Minimo 5 become Maximo 10 and Minimo 5, while Minimo 12 with
            // Maximo 10 becomes 0.
            if (this.MetasSensor.Velocidade.Minimo >= this.MetasSensor.Velocidade.Maximo)
                this.MetasSensor.Velocidade.Minimo = 0;

            // Caso houver algum metasensor anterior que não possa ser nulo, é substituido pelo Default.
            if (this.MetasSensor.DistanciaLinha != null)
            {
                // The limits are ±DistanciaEntrePontosBarraDeLuz × 2 / 100; a distance of 25 gives
                // ±0.5. When Parametros or the distance is null, the lifted comparison with null
                // counts as unequal, so the fallback ±0.5 is written.
                if (this.MetasSensor.DistanciaLinha.Maximo != (float?)this.Parametros?.DistanciaEntrePontosBarraDeLuz * 2f / 100)
                {
                    if (this.Parametros?.DistanciaEntrePontosBarraDeLuz != null)
                    {
                        this.MetasSensor.DistanciaLinha.Maximo =
                            (float)(this.Parametros!.DistanciaEntrePontosBarraDeLuz * 2f / 100);
                    }
                    else
                    {
                        this.MetasSensor.DistanciaLinha.Maximo = 0.5f;
                    }
                }

                if (this.MetasSensor.DistanciaLinha.Minimo != (float?)-this.Parametros?.DistanciaEntrePontosBarraDeLuz * 2f / 100)
                {
                    if (this.Parametros?.DistanciaEntrePontosBarraDeLuz != null)
                    {
                        this.MetasSensor.DistanciaLinha.Minimo =
                            (float)(-this.Parametros!.DistanciaEntrePontosBarraDeLuz * 2f / 100);
                    }
                    else
                    {
                        this.MetasSensor.DistanciaLinha.Minimo = -0.5f;
                    }
                }
            }
            else
            {
                if (this.Parametros?.DistanciaEntrePontosBarraDeLuz != null)
                {
                    // A new goal uses the same half-width as Desvio and centres Media at zero.
                    this.MetasSensor.DistanciaLinha = new MetaSensor
                        {
                            Maximo = (float)(this.Parametros!.DistanciaEntrePontosBarraDeLuz * 2f / 100),
                            Minimo = (float)(-this.Parametros!.DistanciaEntrePontosBarraDeLuz * 2f / 100),
                            Media = 0f,
                            Desvio = (float)(this.Parametros!.DistanciaEntrePontosBarraDeLuz * 2f / 100),
                        };
                }
                else
                {
                    this.MetasSensor.DistanciaLinha = new MetaSensor
                    {
                        Maximo = 0.5f,
                        Minimo = -0.5f,
                        Media = 0f,
                        Desvio = 0.5f,
                    };
                }
            }
        }

        protected override async Task ControladorFinalizado(CancellationToken cancellationToken)
        {
            // Base finalization runs first. The current indicators are then saved into the work
            // session's collection, but only when a session exists.
            await base.ControladorFinalizado(cancellationToken).NoSync();

            if (this.SessaoDeTrabalho != null)
                this.SessaoDeTrabalho.ColecaoValorIndicador = ServicoIndicadorNavegacao.ObterColecao(this.Indicadores);

            this.ControladorInitialized = false;
        }

        /// <summary>
        /// Evento de troca de posição, executado no Cliente.
        /// Os eventos de troca de posição
        /// acontecem de acordo com o Intervalo de Precisão GNSS.
        /// </summary>
        /// <param name="cancellationToken">
        /// O token de cancelamento para notificar ao receptor que ele deve parar.
        /// </param>
        /// <returns>
        /// Uma tarefa que representa a operação assíncrona.
        /// </returns>
        protected override async Task TrocouPosicao(CancellationToken cancellationToken)
        {
            // Base handling runs first. The checks below stop processing on infinite coordinates;
            // those early returns also skip the posicaoAnterior update, so the next call still
            // compares against the last finite position.
            await base.TrocouPosicao(cancellationToken);

            var posicaoAtual = this.StatusControlador.SensorPosicao.Posicao;
            if (float.IsInfinity(posicaoAtual.Latitude) || float.IsInfinity(posicaoAtual.Longitude))
                return;

            if (posicaoAtual == null)
            {
                return;
            }

            // Remembers the position just before the first move made with the status on and no AB
            // line, while the field is still at its default.
            if (
                this.StatusControlador.Status &&
                this.Trabalho.LinhaAB == null &&
                this.posicaoAnteriorStatusOn == SolribexExtensions.DefaultPosition &&
                this.posicaoAnterior != posicaoAtual)
            {
                this.posicaoAnteriorStatusOn = this.posicaoAnterior;
            }

            // Alarms run only when the sensor yields a heading. Otherwise a warning naming the
            // sensor component and UTM zone is logged and the alarm state is left as it was.
            EnderecoResposta? rumo = this.StatusControlador.SensorPosicao.ObterRumo();
            if (rumo != null)
            {
                // Atualizar os alarmes e indicadores da tela.
                await this.ChecandoAlarmes()
                    .ConfigureAwait(false);
            }
            else
            {
                this.Logger.LogWarning($"ControladorFinalizado - Parametro {this.StatusControlador.SensorPosicao.Identidade.IdentidadeComponente.ValorIdentidadeComponente} ZonaUTM: {this.StatusControlador.SensorPosicao.Posicao.ZonaUtm!.ParametroZonaUtm}");
            }

            // Determinando a última posição onde o controlador esteve.
            this.posicaoAnterior = posicaoAtual;
        }

        protected override async Task InicializarMapaEspecifico(IdentidadeMapa mapaIdentidade, CancellationToken cancellationToken)
        {
            // Stored before any message is sent, because SetAerialView and SetPerspectiveView read
            // it with a null-forgiving operator.
            this.mapaIdentidade = mapaIdentidade;
            // The second screen receives this map with a north-up orientation, then the hitch
            // markers are placed, and base initialization runs last.
            await this.Bus.Send(
                new EnviarMapaParaSegundaTela(mapaIdentidade, global::Solribex.Mapa.Mensagens.Mapas.Dados.TipoDirecaoMapa.NorteParaCima),
                cancellationToken).WithSync();

            await this.Bus.Send(
                new ColocarMarcadoresEmEngate(mapaIdentidade),
                cancellationToken).WithSync();

            await base.InicializarMapaEspecifico(mapaIdentidade, cancellationToken);
        }

        protected override async Task FinalizarMapaEspecifico(CancellationToken cancellationToken)
        {
            // Finalizes each control that is present, in this order: lines, border, checkpoint,
            // flag. Base finalization runs last.
            if (this.ControlLinhas != null)
            {
                await this.ControlLinhas.FinalizarControlLinhas().WithSync();
            }

            if (this.ControlBordadura != null)
            {
                await this.ControlBordadura.FinalizarMapa().WithSync();
            }

            if (this.ControlCheckpoint != null)
            {
                await this.ControlCheckpoint.FinalizarControlCheckpoint().WithSync();
            }

            if (this.ControlBandeira != null)
            {
                await this.ControlBandeira.FinalizarControlBandeira().WithSync();
            }

            await base.FinalizarMapaEspecifico(cancellationToken).WithSync();
        }
        #endregion

        /// <summary>
        /// With salvarNoTrabalho false, CarregarBordadura returns at once, so the polygon only goes
        /// into the control.
        /// </summary>
        protected async Task ImportarBordadura(GeoPolygon2D bordadura, bool salvarNoTrabalho)
        {
            if (this.ControlBordadura == null)
                return;

            this.ControlBordadura.ImportarBordadura(bordadura);
            await this.CarregarBordadura(salvarNoTrabalho).WithSync();
        }

        /// <inheritdoc/>
        protected override async Task ChecandoAlarmes()
        {
            // This is a reentry guard. When a check is still running, the new position change
            // skips the alarm pass instead of interleaving with it. Atualizando is reset when the
            // pass ends, even when a bus call throws.
            if (this.Atualizando)
                return;

            this.Atualizando = true;

            try
            {
                // Durations are refreshed first, so every threshold check below compares against
                // the current controller time. For example, a record stamped 10:00:00 reads 4 s at
                // 10:00:04.
                if (this.apontamentoAlarmePerdaSinal != null) this.apontamentoAlarmePerdaSinal.Duracao = this.StatusControlador.DataHora - this.apontamentoAlarmePerdaSinal.Identidade.DataHora;
                if (this.apontamentoMudaSolucaoGps != null) this.apontamentoMudaSolucaoGps.Duracao = this.StatusControlador.DataHora - this.apontamentoMudaSolucaoGps.Identidade.DataHora;
                if (this.apontamentoVelocidadeMaxima != null) this.apontamentoVelocidadeMaxima.Duracao = this.StatusControlador.DataHora - this.apontamentoVelocidadeMaxima.Identidade.DataHora;
                if (this.apontamentoVelocidadeMinima != null) this.apontamentoVelocidadeMinima.Duracao = this.StatusControlador.DataHora - this.apontamentoVelocidadeMinima.Identidade.DataHora;
                if (this.apontamentoVelocidadeMaximaTemp != null) this.apontamentoVelocidadeMaximaTemp.Duracao = this.StatusControlador.DataHora - this.apontamentoVelocidadeMaximaTemp.Identidade.DataHora;
                if (this.apontamentoVelocidadeMinimaTemp != null) this.apontamentoVelocidadeMinimaTemp.Duracao = this.StatusControlador.DataHora - this.apontamentoVelocidadeMinimaTemp.Identidade.DataHora;
                if (this.apontamentoBandeira != null)
                {
                    this.apontamentoBandeira.Duracao = this.StatusControlador.DataHora - this.apontamentoBandeira.Identidade.DataHora;
                    // A flag record expires once it is older than three seconds.
                    if (this.apontamentoBandeira.Duracao > ModeloControladorVeiculoGenerico.AlarmTimer)
                    {
                        // The field is cleared before the awaited removal, taking the record out
                        // of the shared state before control leaves the method. The other removals
                        // follow the same pattern.
                        ApontamentoAlarmeResumido alarme = this.apontamentoBandeira;
                        this.apontamentoBandeira = null;
                        await this.DescadastarAlarmeResumido(alarme).NoSync();
                    }
                }

                // Controlador sem sinal.
                if (this.StatusControladorEditavel.SensorPosicao.Qualidade == SolucoesGps.Invalida)
                {
                    // Criar Duração ou atualiza se existir a duração.
                    if (this.apontamentoAlarmePerdaSinal == null)
                    {
                        this.apontamentoAlarmePerdaSinal = await this.CadastarAlarmeResumido(FabricaIdentidadeAlarmeNavegacao.PerdaSinalGps)
                            .NoSync();
                    }
                }

                // Quando existir um apontamento deste tipo e o sinal for válido, descadastrar
                else if (this.apontamentoAlarmePerdaSinal != null)
                {
                    ApontamentoAlarmeResumido alarme = this.apontamentoAlarmePerdaSinal;
                    this.apontamentoAlarmePerdaSinal = null;
                    await this.DescadastarAlarmeResumido(alarme).NoSync();
                }

                // Troca de solução do GPS.
                if (this.StatusControladorEditavel.SensorPosicao.Qualidade !=
                        this.StatusControlador.SensorPosicao.Qualidade)
                {
                    // Criar Duração ou atualiza se existir a duração.
                    if (this.apontamentoMudaSolucaoGps == null)
                    {
                        this.apontamentoMudaSolucaoGps = await this
                            .CadastarAlarmeResumido(FabricaIdentidadeAlarmeNavegacao.MudaSolucaoGps)
                            .NoSync();
                    }
                }

                // Quando existir um apontamento deste tipo e o sinal for válido, descadastrar
                else if (this.apontamentoMudaSolucaoGps != null)
                {
                    ApontamentoAlarmeResumido alarme = this.apontamentoMudaSolucaoGps;
                    this.apontamentoMudaSolucaoGps = null;
                    await this.DescadastarAlarmeResumido(alarme).NoSync();
                }

                // Controlador acima da velocidade maxima.
                if (this.StatusControlador.SensorPosicao.Velocidade!.Value >
                    this.MetasSensor.Velocidade.Maximo)
                {
                    // Criar Duração ou atualiza se existir a duração.
                    if (this.apontamentoVelocidadeMaximaTemp != null)
                    {
                        if (this.apontamentoVelocidadeMaxima == null && this.apontamentoVelocidadeMaximaTemp.Duracao > ModeloControladorVeiculoGenerico.AlarmTimer)
                            this.apontamentoVelocidadeMaxima = await this.CadastarAlarmeResumido(this.apontamentoVelocidadeMaximaTemp).NoSync();
                    }
                    else
                    {
                        // Valor holds the speed at the moment of the first crossing and is not
                        // updated on later passes.
                        this.apontamentoVelocidadeMaximaTemp = this.CriarAlarmeResumido(FabricaIdentidadeAlarmeNavegacao.VelocidadeMaxima);
                        this.apontamentoVelocidadeMaximaTemp.Valor = this.StatusControlador.SensorPosicao.Velocidade!.Value;
                    }
                }
                else
                {
                    this.apontamentoVelocidadeMaximaTemp = null;
                    if (this.apontamentoVelocidadeMaxima != null)
                    {
                        ApontamentoAlarmeResumido alarme = this.apontamentoVelocidadeMaxima;
                        this.apontamentoVelocidadeMaxima = null;
                        await this.DescadastarAlarmeResumido(alarme).NoSync();
                    }
                }

                // Controlador abaixo da velocidade minima.
                if (!this.StatusControlador.Parado &&
                    this.StatusControlador.SensorPosicao.Velocidade!.Value <
                    this.MetasSensor.Velocidade.Minimo &&
                    this.StatusControlador.Status)
                {
                    // Criar Duração ou atualiza se existir a duração.
                    if (this.apontamentoVelocidadeMinimaTemp != null)
                    {
                        if (this.apontamentoVelocidadeMinima == null && this.apontamentoVelocidadeMinimaTemp.Duracao > ModeloControladorVeiculoGenerico.AlarmTimer)
                            this.apontamentoVelocidadeMinima = await this.CadastarAlarmeResumido(this.apontamentoVelocidadeMinimaTemp).NoSync();
                    }
                    else
                    {
                        // The same delayed registration as the maximum-speed branch, with the
                        // first low reading stored as Valor.
                        this.apontamentoVelocidadeMinimaTemp = this.CriarAlarmeResumido(FabricaIdentidadeAlarmeNavegacao.VelocidadeMinima);
                        this.apontamentoVelocidadeMinimaTemp.Valor = this.StatusControlador.SensorPosicao.Velocidade!.Value;
                    }
                }
                else
                {
                    this.apontamentoVelocidadeMinimaTemp = null;
                    if (this.apontamentoVelocidadeMinima != null)
                    {
                        ApontamentoAlarmeResumido alarme = this.apontamentoVelocidadeMinima;
                        this.apontamentoVelocidadeMinima = null;
                        await this.DescadastarAlarmeResumido(alarme).NoSync();
                    }
                }
            }
            finally
            {
                this.Atualizando = false;
            }
        }

        private async Task<bool> CarregarBordadura(bool salvarNoTrabalho)
        {
            // Returns true only when a stored border was loaded into the control and shown. It
            // returns false when there is no control, when saving was not requested, or when there
            // is no TrabalhoPorAplicacao.
            if (this.ControlBordadura == null || salvarNoTrabalho == false)
                return false;

            // Caso seja a primeira bordadura do trabalho, salva.
            if (this.TrabalhoPorAplicacao is null)
                return false;

            // Loads only when the control has no border yet and the planning data has at least one
            // item; Any(omip => true) is the same as Any().
            if (!this.ControlBordadura.HaBordadura &&
                this.TrabalhoPorAplicacao.InformacaoPlanejamento?.Data.Any(omip => true) == true)
            {
                var consultaTrabalho = new ObterInformacaoTrabalho<GeoPolygon2D>(this.DispositivoControlando.Identidade.IdentidadeDispositivo, this.TrabalhoPorAplicacao.InformacaoPlanejamento);

                // Deserializes the planning data as a polygon. A failed result leaves the control
                // unchanged and returns false.
                var resultadoTrabalho = await this.Bus.Send(consultaTrabalho).NoSync();
                if (resultadoTrabalho.TryGetValue(out GeoPolygon2D? informacaoTrabalhoObtida, out _))
                {
                    // Empty or invalid polygons are not imported.
                    if (!informacaoTrabalhoObtida!.IsEmpty)
                    {
                        if (informacaoTrabalhoObtida!.IsValid)
                        {
                            this.ControlBordadura.ImportarBordadura(informacaoTrabalhoObtida);
                            if (this.ControlBordadura.HaBordadura)
                            {
                                // Mostrar Bordadura
                                this.ComandoAlterarContorno!.Execute(this.ControlBordadura.ContornoGeo);

                                // Shown only after the import confirms a border exists, with the
                                // contour sent to the map command first.
                                this.ControlBordadura.IsBordaduraVisible = true;

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        private async Task MostrarUltimaBandeira()
        {
            // Reads every summary alarm of this TrabalhoPorAplicacao. DispositivoControlando and
            // TrabalhoPorAplicacao must be set.
            var resultadoAlarmes = await ServicoApontamentoAlarmeResumido.ObterTodosPorTrabalhoPorAplicacao(
                this.Bus,
                this.DispositivoControlando!.Identidade.IdentidadeDispositivo,
                this.TrabalhoPorAplicacao!.Identidade,
                false).NoSync();

            if (resultadoAlarmes.TryGetValue(out PaginaResultado<ApontamentoAlarmeResumido>? alarmes, out _))
            {
                // Checkpoint records share the Bandeira identity, so they are also candidates in
                // this search.
                ApontamentoAlarmeResumido[] alarmesBandeira = alarmes.Itens
                    .Where(x => x.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeNavegacao.Bandeira)
                    .ToArray();

                if (alarmesBandeira.Length != 0)
                {
                    // The newest record by DataHora wins. For example, flags at 09:00 and 09:30
                    // place the flag at the 09:30 position.
                    ApontamentoAlarmeResumido ultimaBandeira = alarmesBandeira.OrderBy(x => x.Identidade.DataHora).Last();
                    if (this.ControlBandeira != null)
                    {
                        await this.ControlBandeira.MarcarBandeira(ultimaBandeira.Geometria).WithSync();
                        // The flag is restored on the map with its image hidden.
                        await this.ControlBandeira.ShowHideBandeira(false).WithSync();
                    }
                }
            }
        }

        private async Task MostrarCheckpoints()
        {
            var resultadoAlarmes = await ServicoApontamentoAlarmeResumido.ObterTodosPorTrabalhoPorAplicacao(
                this.Bus,
                this.DispositivoControlando!.Identidade.IdentidadeDispositivo,
                this.TrabalhoPorAplicacao!.Identidade,
                false).NoSync();

            if (resultadoAlarmes.TryGetValue(out PaginaResultado<ApontamentoAlarmeResumido>? alarmes, out _))
            {
                // object.Equals compares boxed values, so only records whose Valor is a float
                // equal to 1 match, which are the records written by MarcarCheckpoint.
                ApontamentoAlarmeResumido[] alarmesCheckpoint = alarmes.Itens
                    .Where(x => x.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeNavegacao.Bandeira && object.Equals(x.Valor, 1f))
                    .ToArray();

                if (alarmesCheckpoint.Length != 0 && this.ControlCheckpoint != null)
                {
                    foreach (var apontamentoAlarmeResumido in alarmesCheckpoint)
                    {
                        // Each checkpoint is re-marked in the order the query returned it.
                        await this.ControlCheckpoint.MarcarCheckpoint(apontamentoAlarmeResumido.Geometria).WithSync();
                    }
                }
            }
        }

        private Task PintandoTranjetoria()
        {
            // The segment runs from the end of Aresta to the current position and is converted to
            // UTM metres in the current zone.
            var trechoGeo = new GeoPolyLine2D(this.Aresta.EndPoint, this.StatusControlador.SensorPosicao.Posicao);
            PolyLine2D trecho = trechoGeo.ToUtm(this.ZonaUtm()).ToMetrePolyLine();
            Point2D inicio = trecho[0];
            Point2D fim = trecho[trecho.Length - 1];
            double comprimentoMaximo = 0.8;
            double deltaX = fim.X - inicio.X;
            double deltaY = fim.Y - inicio.Y;
            double comprimento = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
            // Shortens the segment by 0.8 m. For example, a length of 2 gives a factor of 0.6, so
            // the new end lies 1.2 m from the start; segments of 0.8 m or less are kept unchanged.
            if (comprimento > comprimentoMaximo)
            {
                double fator = (comprimento - comprimentoMaximo) / comprimento;
                Point2D novoFim = new Point2D(inicio.X + deltaX * fator, inicio.Y + deltaY * fator);
                trecho = new PolyLine2D(new[] { inicio, novoFim });
            }

            Polygon2D trajetoria = Polygon2D.Zero;
            // A footprint is computed only while the status is on; otherwise it stays
            // Polygon2D.Zero.
            if (this.StatusControlador.Status)
            {
                if (this.StatusControlador.Secoes.All(x => x.Status))
                {
                    trajetoria = trecho.Buffer(this.Largura!.Value, true);
                }
                else
                {
                    // Only the first run of contiguous active sections is used. For example,
                    // widths 3, 3, 3 (Largura 9) with statuses off, on, on give an offset of −4.5
                    // + 3 = −1.5 and an active width of 6.
                    double deslocamento = -this.Largura!.Value / 2d;
                    double larguraAtiva = 0d;
                    for (int indice = 0; indice < this.StatusControlador.Secoes.Count; indice++)
                    {
                        if (this.StatusControlador.Secoes[indice].Status)
                        {
                            for (int indiceAtivo = indice; indiceAtivo < this.StatusControlador.Secoes.Count; indiceAtivo++)
                            {
                                if (!this.StatusControlador.Secoes[indiceAtivo].Status)
                                {
                                    break;
                                }

                                // Width comes from the session's sections, matched by index to the
                                // status sections, so both lists must line up.
                                larguraAtiva += this.SessaoDeTrabalho!.Secoes![indiceAtivo].Largura.Value;
                            }

                            break;
                        }

                        deslocamento += this.SessaoDeTrabalho!.Secoes![indice].Largura.Value;
                    }

                    trajetoria = trecho.TranslateX(deslocamento).Buffer(0d, larguraAtiva, true);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Inicia uma bordadura a partir do ponto com base no buffer.
        /// </summary>
        /// <param name="bufferSelecionado">Tamanho em metros do buffer de entrada e saída.</param>
        public void IniciarBordadura(int bufferSelecionado)
        {
            if (this.ZonaUtm == null || this.ControlBordadura == null)
                return;

            // The buffer is bufferSelecionado × Largura / 2. For example, 2 with a width of 9
            // gives 9 m. Largura must be set.
            this.ControlBordadura.IniciarBordadura(this.StatusControlador.SensorPosicao.Posicao, new Metre(bufferSelecionado * this.Largura!.Value / 2));
        }

        /// <summary>
        /// Finaliza uma bordadura, com verificação de pontos coincidentes com a origem e aplicando o fechamento da bordadura.
        /// </summary>
        /// <returns>Booleano com status da finalização bordadura.</returns>
        public async Task<bool> FinalizarBordadura()
        {
            // Tornando a bordadura com entrada e Saída fixa em 0.
            if (this.ControlBordadura == null || this.ControlBordadura.ContornoGeo == null || this.ZonaUtm == null)
                return false;

            // The geographic contour is captured before the metre contour is computed from the
            // current position and zone.
            GeoPolygon2D contornoGeo = this.ControlBordadura.ContornoGeo;
            Polygon2D contorno = await this.ControlBordadura.CalcularContornoMetros(this.StatusControlador.SensorPosicao.Posicao, this.ZonaUtm()).NoSync();
            // An empty contour ends the method with false, before anything is imported or saved.
            if (contornoGeo == null || !contornoGeo.Any())
                return false;

            // Imported with salvarNoTrabalho false, so nothing is reloaded. SalvarBordadura then
            // persists the metre contour and its result is returned.
            await this.ImportarBordadura(contornoGeo, false).NoSync();

            return await this.SalvarBordadura(contorno);
        }

        /// <summary>
        /// Mostra a bordadura e ativa a aplicação.
        /// </summary>
        public Task MostrarBordadura()
        {
            if (this.ControlBordadura != null)
            {
                // A null command is skipped, but the control is still marked visible.
                this.ComandoAlterarContorno?.Execute(this.ControlBordadura.ContornoGeo);
                this.ControlBordadura.IsBordaduraVisible = true;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Oclulta a bordadura e desativa a aplicação.
        /// </summary>
        public Task OcultarBordadura()
        {
            if (this.ControlBordadura != null)
            {
                // Clears the map contour with GeoPolygon2D.Zero and marks the border hidden; the
                // control keeps its contour.
                this.ComandoAlterarContorno?.Execute(global::Solribex.Mathematics.Model.Geographic.GeoPolygon2D.Zero);
                this.ControlBordadura.IsBordaduraVisible = false;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Carrega a Linha Ab selecionada na tela de Opções de Planejamento no controlador e no geometriaLineAb.
        /// </summary>
        public async Task CarregarLinhaAbGuardadaSelecionada(bool mostrarSemCarregarLinha)
        {
            // Without stored lines or a selection, the menu is reloaded instead.
            if (this.LinhasAb == null
                || this.LinhaAbGuardadaSelecionada == null)
            {
                await this.CarregarMenu().SyncRenderer();
                return;
            }

            var novaLinha = this.LinhaAbGuardadaSelecionada.Geometria!;
            // With mostrarSemCarregarLinha true, the method only re-selects the curve by Nome from
            // LinhasAb, which refreshes the reference or clears it when the name is gone.
            if (!mostrarSemCarregarLinha)
            {
                this.ControlLinhas!.SelectedLineType = GeoMetricShape.OpenPolyline;
                // The stored curve is loaded as an open polyline, and the same geometry is passed
                // for both arguments.
                await this.ControlLinhas!.CriarLinhasAB(novaLinha, novaLinha).NoSync();

                var linha = novaLinha.ToMetre();

                if (this.ControlLinhas != null && this.ControlRealinhar != null && this.ControlLinhas.LinhaAbCriada)
                {
                    // Marks A at the start of the curve, then realigns using the current position
                    // and heading.
                    await this.ControlLinhas.MarcarPontoA(linha.Start).WithSync();
                    await this.ControlRealinhar.RealinharAb(
                        this.ControlLinhas.SelectedLine,
                        this.StatusControlador.SensorPosicao.Posicao,
                        this.StatusControlador.SensorPosicao.Heading).WithSync();

                    var linhaAb = this.ControlLinhas.SelectedLine;
                    // Copies the realigned line into the border control, with PolyLine2D.Zero
                    // stored as null. Then the control's lines and points are cleared.
                    this.ControlBordadura!.LinhaAb = ((linhaAb == PolyLine2D.Zero) ? null : linhaAb);
                    await this.ControlLinhas.ClearLinesAndPoints(false).WithSync();
                }

                // A hidden curve is made visible, and the whole set is serialized and saved back
                // into the planning data.
                if (this.LinhaAbGuardadaSelecionada.IsVisible == false)
                {
                    this.LinhaAbGuardadaSelecionada.IsVisible = true;

                    var consulta = new ObterInformacaoSerializada<InformacaoCurvaAB>(this.DispositivoControlando!.Identidade.IdentidadeDispositivo, this.LinhasAb!);

                    var resultado = await this.Bus.Send(consulta).NoSync();
                    if (resultado.TryGetValue(out InformacaoSerializada? informacaoSerializada, out _))
                    {
                        this.TrabalhoPorAplicacao.InformacaoPlanejamento = informacaoSerializada;
                        await ServicoTrabalhoPorAplicacao.Alterar(this.Bus, this.DispositivoControlando.Identidade.IdentidadeDispositivo, this.TrabalhoPorAplicacao).WithSync();
                    }
                }
            }
            else
            {
                this.LinhaAbGuardadaSelecionada = this.LinhasAb!.Curvas.FirstOrDefault(x => x.Nome == this.LinhaAbGuardadaSelecionada.Nome);
            }
        }

        /// <summary>
        /// <para>Mostrar ou Remover a Linha Ab selecionada na tela de Opções de Planejamento no mapa e na LineAb.</para>
        /// <para>Se Opções de Planejamento remover a Linha do mapa, anula a LinhaAbGuardadaSelecionada, fazendo isto de "Removida para
        /// Selecionada" ou novamente para Remover de Selecionada, desvincula a LINHA_AB do Trabalho, que permite carregar uma nova linha depois salva um novo trabalho sem a Curva anterior.</para>
        /// </summary>
        public async Task RemoverMostrarLinhaGuardadaSelecionada(bool mostrar)
        {
            // Nothing happens without a line control, a selection or stored lines.
            if (this.ControlLinhas == null || this.LinhaAbGuardadaSelecionada == null || this.LinhasAb == null)
            {
                return;
            }

            // The name is captured now, because the hide path below sets the selection to null.
            var nomeDaLinhaSelecionada = this.LinhaAbGuardadaSelecionada.Nome;

            // Mostrando e ocultando a Linha Ab selecionada no Mapa.
            foreach (var linhasAbCurva in this.LinhasAb.Curvas)
            {
                // Only the first curve with a matching name changes visibility.
                if (linhasAbCurva.Nome == this.LinhaAbGuardadaSelecionada.Nome)
                {
                    linhasAbCurva.IsVisible = mostrar;
                    break;
                }
            }

            // The whole curve set is re-serialized and saved, whether the curve was shown or
            // hidden.
            var consulta = new ObterInformacaoSerializada<InformacaoCurvaAB>(this.DispositivoControlando!.Identidade.IdentidadeDispositivo, this.LinhasAb);

            var resultado = await this.Bus.Send(consulta).WithSync();
            if (resultado.TryGetValue(out InformacaoSerializada? informacaoSerializada, out _))
            {
                this.TrabalhoPorAplicacao.InformacaoPlanejamento = informacaoSerializada;
                await ServicoTrabalhoPorAplicacao.Alterar(this.Bus, this.DispositivoControlando.Identidade.IdentidadeDispositivo, this.TrabalhoPorAplicacao).WithSync();
            }

            if (!mostrar)
            {
                // Removendo linha Selecionada.
                // Extremamente importante que remova por cima da visualização porque
                // ao remover a última curva e salvar o trabalho novamente, fica sem
                // linha AB e assim pode usar outra.
                // Caso seja a LINHA AB SELECIONADA que está em uso
                if (this.LinhaAbGuardadaSelecionada.Nome == this.ControlLinhas.NomeDaLinha)
                {
                    // é preciso limpar o opção de linha do menu de opções e apagar a linha ab selecinada.
                    this.ControlLinhas.MenuTipoLinhaSelecionado = TipoLinha.Nenhum;
                    await this.ControlLinhas.ClearLinesAndPoints(false).WithSync();
                }

                // Apaga a Linha Curva que foi selecionada, para carregar uma nova linha.
                this.LinhaAbGuardadaSelecionada = null;
            }
            else
            {
                // Showing re-selects the curve by the captured name.
                this.LinhaAbGuardadaSelecionada = this.LinhasAb.Curvas.FirstOrDefault(x => x.Nome == nomeDaLinhaSelecionada);
            }
        }

        /// <summary>
        /// Guarda uma nova linha AB no trabalho a partir do controle.
        /// </summary>
        /// <param name="novaLinha">Linha AB nova.</param>
        private async Task GuardarNovaLinhaNoPlanejamento(GeoPolyLine2D novaLinha, string nomeCurva)
        {
            // Trabalho novo quando não tiver nenhuma linha AB por aplicação
            // vulgo nenhum planejamento de linhas.
            var curvasSalvas = new InformacaoCurvaAB(new[] { new ShapeCurva(novaLinha, nomeCurva, true) }, "Linhas", false);

            // Caso tenha alguma linha, adiciona.

            if (this.TrabalhoPorAplicacao!.InformacaoPlanejamento!.Data.Any())
            {
                // Desserializar podendo ser: uma curva ou várias.
                var consultaTrabalho = new ObterInformacaoTrabalho<InformacaoCurvaAB>(this.DispositivoControlando!.Identidade.IdentidadeDispositivo, this.TrabalhoPorAplicacao.InformacaoPlanejamento);

                // Reads the curves already stored in the planning data. TrabalhoPorAplicacao and
                // InformacaoPlanejamento must be non-null.
                var resultadoTrabalho = await this.Bus.Send(consultaTrabalho).NoSync();
                if (resultadoTrabalho.TryGetValue(out InformacaoCurvaAB? informacaoTrabalhoObtida, out _))
                {
                    // Stored curves are appended after the new one, so the newest curve comes
                    // first. If the read fails, only the new curve is kept, and saving it replaces
                    // the stored set.
                    foreach (var curva in informacaoTrabalhoObtida!.Curvas)
                        curvasSalvas.Curvas.Add(curva);
                }
            }

            // Nas informações do trabalho salva as informações retornadas.
            this.LinhasAb = curvasSalvas;

            // Agora, quando guarda a linha, não recarrega mais na serialização pela posição e Heading do controlador, guarda ela na íntegra.
            // Serializa e Guarda a linha
            var consulta = new ObterInformacaoSerializada<InformacaoCurvaAB>(this.DispositivoControlando!.Identidade.IdentidadeDispositivo, curvasSalvas);

            // If serialization fails, the planning data is left as it was, but LinhasAb already
            // holds the new set.
            var resultado = await this.Bus.Send(consulta).NoSync();
            if (resultado.TryGetValue(out InformacaoSerializada? informacaoSerializada, out _))
            {
                this.TrabalhoPorAplicacao.InformacaoPlanejamento = informacaoSerializada;
                // The updated TrabalhoPorAplicacao is saved before the Trabalho itself is updated
                // below.
                await ServicoTrabalhoPorAplicacao.Alterar(this.Bus, this.DispositivoControlando.Identidade.IdentidadeDispositivo, this.TrabalhoPorAplicacao).NoSync();
            }

            // Apenas para ter a linha no ControlLinhas.SelectedLine, apenas única vez quando apertar a linha, no próximo
            // carregamento, vai carregar da Var acima 'this.LinhasAb'.
            this.Trabalho.LinhaAB = novaLinha;

            // Atualiza o trabalho on-line para nao reescrever sem as linhas AB
            await this.Bus.Send(new AlterarTrabalho(this.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, this.Trabalho)).NoSync();
        }

        /// <summary>
        /// Procura os indicadores de outros veículos juntos da mesma TrabalhoPorAplicacao, indo em todas as sessões.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task CriarIndicadoresOutrasSessoesDeTrabalho()
        {
            // Queries the sessions of this TrabalhoPorAplicacao with the arguments 0 and 100.
            // DispositivoControlando and TrabalhoPorAplicacao must be set.
            var obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao = new ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(
        this.DispositivoControlando!.Identidade.IdentidadeDispositivo, this.TrabalhoPorAplicacao!.Identidade, 0, 100);

            var resultadoSessoes = await this.Bus
                .Send(obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao)
                .WithSync();

            // On failure, a popup titled "Erro" is raised and the method returns, leaving the
            // previous totals and IndicadoresParaTela untouched.
            if (!resultadoSessoes.TryGetValue(out PaginaResultado<SessaoDeTrabalho>? paginaSessoes, out AvisosSessaoDeTrabalho? aviso))
            {
                this.ShowPopupErro?.Invoke(this, ("Erro", "Sessões de trabalho não encontradas " + aviso));

                return;
            }

            // Para cada vez que é aberto é preciso zerar, para não somar em cima
            // com exatidão do último fechamento.
            this.indicadoresOutrasSessoesDeTrabalho = new IndicadoresNavegacao()
            {
                PorcentagemQualidade = 0f,
                TempoTrabalhado = 0f,
                TempoTranslado = 0f,
                TempoParado = 0f,
                RendimentoQualidade = 0f,
                RendimentoTrabalhado = 0f,
                RendimentoTotal = 0f,
                AreaTrabalhada = 0f,
                AreaEstimada = 0f,
                PerimetroContorno = 0f,
                AreaSemAplicar = 0f,
                DistanciaPercorrida = 0f,
                TempoPertoDaLinha = 0f,
                AreaEfetiva = 0f,
                RendimentoEfetivo = 0f,
            };
            // SessaoDeTrabalho must be set, since each session's identity is compared with the
            // current one.
            SessaoDeTrabalho[] sessoesDeTrabalho = paginaSessoes.Itens.ToArray();
            foreach (var sessaoDeTrabalho in sessoesDeTrabalho)
            {
                // Somente as Sessões que não são o foco ou da esteira atual.
                if (sessaoDeTrabalho.Identidade == this.SessaoDeTrabalho!.Identidade)
                {
                    // The current session is skipped, so its values are not counted twice.
                    continue;
                }

                // variável auxiliar por causa de tempo e rendimento
                IndicadoresNavegacao indicadores = new IndicadoresNavegacao();

                // Session values are loaded into a fresh object so that absent indicators read as
                // null rather than carrying over from the previous session.
                indicadores.SubstituirValores(
                    sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores,
                    false);

                // Estimated area, perimeter and unapplied area are overwritten, so the last
                // session with a value wins. Distance, times and areas below are summed; for
                // example, distances of 2 and 3 give 5.
                if (indicadores.AreaEstimada is not null)
                {
                    this.indicadoresOutrasSessoesDeTrabalho.AreaEstimada = indicadores.AreaEstimada.Value;
                }

                if (indicadores.PerimetroContorno is not null)
                {
                    this.indicadoresOutrasSessoesDeTrabalho.PerimetroContorno = indicadores.PerimetroContorno.Value;
                }

                if (indicadores.AreaSemAplicar is not null)
                {
                    this.indicadoresOutrasSessoesDeTrabalho.AreaSemAplicar = indicadores.AreaSemAplicar.Value;
                }

                this.indicadoresOutrasSessoesDeTrabalho.DistanciaPercorrida += indicadores.DistanciaPercorrida ?? 0f;
                this.indicadoresOutrasSessoesDeTrabalho.TempoTrabalhado += indicadores.TempoTrabalhado ?? 0f;
                this.indicadoresOutrasSessoesDeTrabalho.TempoParado += indicadores.TempoParado ?? 0f;
                this.indicadoresOutrasSessoesDeTrabalho.TempoTranslado += indicadores.TempoTranslado ?? 0f;
                this.indicadoresOutrasSessoesDeTrabalho.TempoPertoDaLinha += indicadores.TempoPertoDaLinha ?? 0f;

                this.indicadoresOutrasSessoesDeTrabalho.AreaTrabalhada += indicadores.AreaTrabalhada ?? 0f;
                this.indicadoresOutrasSessoesDeTrabalho.AreaEfetiva += indicadores.AreaEfetiva ?? 0f;
            }

            // Por causa de restaurar o trabalho, ao iniciar um novo é preciso ler as informações
            // que estão no trabalho antes de apagar, depois que não sobescrever com fim do trabalho
            // anterior com primeiro do atual principalmente na Area Estimada.
            if (this.Indicadores.AreaEstimada is null or 0f)
                this.Indicadores.AreaEstimada = this.indicadoresOutrasSessoesDeTrabalho.AreaEstimada;
            // The current session's perimeter and unapplied area are filled from the other
            // sessions only when they are null or zero.
            if (this.Indicadores.PerimetroContorno is null or 0f)
                this.Indicadores.PerimetroContorno = this.indicadoresOutrasSessoesDeTrabalho.PerimetroContorno;
            if (this.Indicadores.AreaSemAplicar is null or 0f)
                this.Indicadores.AreaSemAplicar = this.indicadoresOutrasSessoesDeTrabalho.AreaSemAplicar;

            // A fresh object replaces the screen indicators, and all values are then filled from
            // the current and other-session totals, after the restored values above.
            this.IndicadoresParaTela = new IndicadoresNavegacao();
            // Fills the new screen object from the restored current values plus the other
            // sessions' totals.
            this.CalcularIndicadoresTela();
        }

        private async Task RemoverTodaInfoSerializadaDoTrabalhoPorAplicacao()
        {
            // Does nothing without a TrabalhoPorAplicacao.
            if (this.TrabalhoPorAplicacao == null)
            {
                return;
            }

            // Replaces all planning data with an empty serialized object, which removes every
            // stored curve or border, and saves it.
            this.TrabalhoPorAplicacao.InformacaoPlanejamento = new InformacaoSerializada();

            await ServicoTrabalhoPorAplicacao.Alterar(this.Bus, this.DispositivoControlando!.Identidade.IdentidadeDispositivo, this.TrabalhoPorAplicacao).NoSync();

            // RETIRAR DO TRABALHO E QDF
            this.Trabalho.LinhaAB = GeoPolyLine2D.Zero;
            // The Trabalho is also updated, with LinhaAB set to GeoPolyLine2D.Zero.
            await this.Bus.Send(new AlterarTrabalho(this.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, this.Trabalho)).NoSync();
        }

        private void CalcularIndicadoresTela()
        {
            var valores = new List<ValorIndicador>(9);
            // SetCount makes the nine slots exist so the span can write them directly. The span
            // stays valid only while the list is not resized.
            CollectionsMarshal.SetCount(valores, 9);
            var valoresSpan = CollectionsMarshal.AsSpan(valores);

            // The first three values come from the current session only. The six after them add
            // the other sessions' totals, with missing values counted as 0.
            valoresSpan[0] = new ValorIndicador(FabricaIdentidadeIndicadorNavegacao.AreaEstimada, this.Indicadores.AreaEstimada.GetValueOrDefault());

            valoresSpan[1] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.PerimetroContorno,
                this.Indicadores.PerimetroContorno.GetValueOrDefault());

            valoresSpan[2] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.AreaSemAplicar,
                this.Indicadores.AreaSemAplicar.GetValueOrDefault());

            // Outros veículos e máquinas dos mesmos trabalhos.
            valoresSpan[3] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.DistanciaPercorrida,
                this.Indicadores.DistanciaPercorrida.GetValueOrDefault() + this.indicadoresOutrasSessoesDeTrabalho.DistanciaPercorrida.GetValueOrDefault());

            // For example, 1.5 h worked here plus 2 h in other sessions shows 3.5.
            valoresSpan[4] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.TempoTrabalhado,
                this.Indicadores.TempoTrabalhado.GetValueOrDefault() + this.indicadoresOutrasSessoesDeTrabalho.TempoTrabalhado.GetValueOrDefault());

            valoresSpan[5] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.TempoParado,
                this.Indicadores.TempoParado.GetValueOrDefault() + this.indicadoresOutrasSessoesDeTrabalho.TempoParado.GetValueOrDefault());

            valoresSpan[6] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.TempoTranslado,
                this.Indicadores.TempoTranslado.GetValueOrDefault() + this.indicadoresOutrasSessoesDeTrabalho.TempoTranslado.GetValueOrDefault());

            valoresSpan[7] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.AreaTrabalhada,
                this.Indicadores.AreaTrabalhada.GetValueOrDefault() + this.indicadoresOutrasSessoesDeTrabalho.AreaTrabalhada.GetValueOrDefault());

            valoresSpan[8] = new ValorIndicador(
                FabricaIdentidadeIndicadorNavegacao.AreaEfetiva,
                this.Indicadores.AreaEfetiva.GetValueOrDefault() + this.indicadoresOutrasSessoesDeTrabalho.AreaEfetiva.GetValueOrDefault());

            // Passing true here, where the session loading passes false, is how the screen object
            // receives all nine combined values.
            this.IndicadoresParaTela.SubstituirValores(valores, true);
        }

        private async Task ObterVelocidadeMinimaGps(CancellationToken cancellationToken)
        {
            // Uses the controlling device's identity and its position sensor's theoretical
            // component.
            IdentidadeDispositivo solicitante = this.DispositivoControlando.Identidade.IdentidadeDispositivo;
            Result<SensorPosicao, AvisosSensorPosicao> resultadoSensorPosicao = await this.Bus
                .Send(
                    new ObterSensorPosicao(
                        solicitante,
                        this.DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente,
                        true,
                        true),
                    cancellationToken)
                .NoSync();

            // If the plain position sensor is not found, the query falls back to the precise
            // position sensor for the same component.
            if (!resultadoSensorPosicao.TryGetValue(out SensorPosicao? sensorPosicao, out AvisosSensorPosicao? aviso))
            {
                Result<SensorPosicaoPreciso, AvisosSensorPosicaoPreciso> resultadoSensorPosicaoPreciso = await this.Bus
                    .Send(
                        new ObterSensorPosicaoPreciso(
                            solicitante,
                            this.DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente,
                            true,
                            true),
                        cancellationToken)
                    .NoSync();

                if (!resultadoSensorPosicaoPreciso.TryGetValue(out SensorPosicaoPreciso? sensorPosicaoPreciso, out AvisosSensorPosicaoPreciso? aviso2))
                {
                    // When both queries fail, the previous minimum speed (initially 1 km/h) is
                    // kept, and it is still copied into the controls below.
                    return;
                }

                this.VelocidadeMinimaVeiculoGps = sensorPosicaoPreciso.Configuracao.VelocidadeMinima!;
            }
            else
            {
                this.VelocidadeMinimaVeiculoGps = sensorPosicao.Configuracao.VelocidadeMinima!;
            }

            // Each control gets a copy of the minimum speed, since the controls do not read the
            // property back.
            if (this.ControlLinhas != null)
            {
                this.ControlLinhas.VelocidadeMinima = this.VelocidadeMinimaVeiculoGps;
            }

            if (this.ControlBordadura != null)
            {
                this.ControlBordadura.VelocidadeMinima = this.VelocidadeMinimaVeiculoGps;
            }
        }
    }
}
