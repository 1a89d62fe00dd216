/*
 * Drives a vehicle navigation screen by wiring the line, border, realign, flag and checkpoint
 * controls to a map and passing each position update to them. It also stores planned AB lines and
 * border contours into the work records over the bus, and keeps work indicators and alarms.
 * ControladorInicializado loads totals from the other work sessions, sets line spacing and the GPS
 * minimum speed from the device, reads speed and line-distance limits from the applying device's
 * meta sensors, and starts a 2 s timer. TrocouPosicao restarts the signal-loss stopwatch on every
 * position update, and the timer callback compares that stopwatch, the latest speed and the line
 * distance against the limits to open, refresh and close alarm records. ControladorFinalizado
 * writes the indicators into the session, resets every stopwatch and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.TimeDate;
using Solribex.Presentation.View;
using Solribex.Threading;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using DesvioPerpendicularReferencia = Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresRtk.Dados.DesvioPerpendicularReferencia;
using DispositivoControlando = Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados.DispositivoControlando;
using FabricaIdentidadeAlarmeNavegacao = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Alarmes.FabricaIdentidadeAlarmeNavegacao;
using FabricaIdentidadeIndicadorNavegacao = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores.FabricaIdentidadeIndicadorNavegacao;
using InformacaoCurvaAB = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados.InformacaoCurvaAB;
using InformacaoSerializada = Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados.InformacaoSerializada;
using IndicadoresNavegacao = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores.IndicadoresNavegacao;
using ObterSensorPosicao = Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.ObterSensorPosicao;
using ObterSensorPosicaoPreciso = Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.ObterSensorPosicaoPreciso;
using SensorPosicao = Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados.SensorPosicao;
using SensorPosicaoPreciso = Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados.SensorPosicaoPreciso;
using AvisosSensorPosicao = Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados.AvisosSensorPosicao;
using AvisosSensorPosicaoPreciso = Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados.AvisosSensorPosicaoPreciso;
using ServicoIndicadorNavegacao = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores.ServicoIndicadorNavegacao;
using ServicoSensorNavegacao = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores.ServicoSensorNavegacao;
using ShapeCurva = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados.ShapeCurva;
using TipoLinha = Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils.TipoLinha;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Length = Solribex.Mathematics.Model.Dimensions.Length;
using KilometrePerHour = Solribex.Mathematics.Model.Dimensions.Speed.KilometrePerHour;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;

/* ========================================================= */
/* ===        CLASSE MODELO CONTROLADOR VEICULO        === */
/* ========================================================= */

public abstract partial class ModeloControladorVeiculoGenerico : ModeloControladorNavegacao
{
    #region Propriedades

    /// <summary>
    /// A public delegate field rather than an event, invoked with a (title, message) pair such as
    /// ("Erro", text) when reading sessions or saved lines fails. ControladorInicializado copies
    /// its value at that moment into ControlLinhas, so handlers attached after initialization do
    /// not reach that control.
    /// </summary>
    public EventHandler<(string, string)>? ShowPopupErro;

    private const double MeterInArcDegrees = 8.98e-06;

    /// <summary>
    /// Totals summed from the other sessions of the same work per application.
    /// CalcularIndicadoresTela adds them to this session's indicators for the screen.
    /// </summary>
    private IndicadoresNavegacao indicadoresOutrasSessoesDeTrabalho = new();
    private Position2D posicaoAnterior = Position2D.Zero;
    private Position2D posicaoAnteriorStatusOn = Position2D.Zero;

    private IndicadoresNavegacao indicadoresParaTela = new();
    private bool controladorInitialized;
    private InformacaoCurvaAB? linhasAb;
    private ShapeCurva? linhaAbGuardadaSelecionada;
    private ICommand? voltarMenuPrincipalCommand;
    private ICommand? comandoAlterarContorno;
    private ICommand? comandoAlterarStatusControlador;
    /// <summary>
    /// Starts at 1 km/h and is replaced from the position sensor configuration in
    /// ObterVelocidadeMinimaGps. CalculateIndicadoresTempos uses it to split time with the
    /// controller off into transfer (above it) and unproductive (at or below it).
    /// </summary>
    private KilometrePerHour velocidadeMinimaVeiculoGps = new(1f);
    private bool aerialViewMode;

    /// <summary>
    /// Only the checkpoint control is optional. The commands below check their control for null
    /// before using it.
    /// </summary>
    protected ModeloControladorVeiculoGenerico(Bus bus, SynchronizationContext synchronizationContext, ControlLinhasVeiculo controlLinhas, ControlBoraduraVeiculo controlBordadura, ControlRealinhar controlRealinhar, ControlBandeira controlBandeira, ControlCheckpoint? controlCheckpoint = null)
        : base(bus, synchronizationContext)
    {
        ControlLinhas = controlLinhas;
        ControlBordadura = controlBordadura;
        ControlRealinhar = controlRealinhar;
        ControlBandeira = controlBandeira;
        ControlCheckpoint = controlCheckpoint;
    }

    /// <summary>
    /// Raised with the record when a flag is marked, and whenever the timer opens, refreshes or
    /// closes an alarm, so the view can show it.
    /// </summary>
    public event Action<ApontamentoAlarmeResumido>? ShowPopupAlarmeResumido;

    public ControlLinhasVeiculo ControlLinhas { get; }

    public ControlBoraduraVeiculo ControlBordadura { get; }

    public ControlRealinhar ControlRealinhar { get; }

    public ControlBandeira ControlBandeira { get; }

    public ControlCheckpoint ControlCheckpoint { get; }

    /// <summary>
    /// The setter is private, and the whole object is replaced only in
    /// CriarIndicadoresOutrasSessoesDeTrabalho. After that, CalcularIndicadoresTela updates its
    /// values in place through SubstituirValores, which does not pass through this setter.
    /// </summary>
    public IndicadoresNavegacao IndicadoresParaTela
    {
        get => indicadoresParaTela;
        private set
        {
            if (Equals(indicadoresParaTela, value)) return;
            indicadoresParaTela = value;
            OnPropertyChanged(nameof(IndicadoresParaTela));
        }
    }

    /// <summary>
    /// Turns true at the end of the startup steps in ControladorInicializado and false in
    /// ControladorFinalizado. The equality check keeps repeated assignments from raising
    /// notifications.
    /// </summary>
    public bool ControladorInitialized
    {
        get => controladorInitialized;
        private set
        {
            if (controladorInitialized == value) return;
            controladorInitialized = value;
            OnPropertyChanged(nameof(ControladorInitialized));
        }
    }

    /// <summary>
    /// Set only by GuardarCurvaNoPlanejamento. RemoverMostrarLinhaGuardadaSelecionada changes the
    /// visibility of its curves in place.
    /// </summary>
    public InformacaoCurvaAB? LinhasAb
    {
        get => linhasAb;
        private set
        {
            if (Equals(linhasAb, value)) return;
            linhasAb = value;
            OnPropertyChanged(nameof(LinhasAb));
        }
    }

    /// <summary>
    /// Set by the view. CarregarLinhaAbGuardadaSelecionada and
    /// RemoverMostrarLinhaGuardadaSelecionada return at once while it is null.
    /// </summary>
    public ShapeCurva? LinhaAbGuardadaSelecionada
    {
        get => linhaAbGuardadaSelecionada;
        set
        {
            if (Equals(linhaAbGuardadaSelecionada, value)) return;
            linhaAbGuardadaSelecionada = value;
            OnPropertyChanged(nameof(LinhaAbGuardadaSelecionada));
        }
    }

    public ICommand? VoltarMenuPrincipalCommand
    {
        get => voltarMenuPrincipalCommand;
        set
        {
            if (Equals(voltarMenuPrincipalCommand, value)) return;
            voltarMenuPrincipalCommand = value;
            OnPropertyChanged(nameof(VoltarMenuPrincipalCommand));
        }
    }

    /// <summary>
    /// Set from outside. FinalizarBordadura, MostrarBordadura and OcultarBordadura send contours
    /// through it with ?., so nothing reaches the map while it is null.
    /// </summary>
    public ICommand? ComandoAlterarContorno
    {
        get => comandoAlterarContorno;
        set
        {
            if (Equals(comandoAlterarContorno, value)) return;
            comandoAlterarContorno = value;
            OnPropertyChanged(nameof(ComandoAlterarContorno));
        }
    }

    /// <summary>
    /// Executed with a null parameter by the signal-loss alarm when it opens while the controller
    /// is on.
    /// </summary>
    public ICommand? ComandoAlterarStatusControlador
    {
        get => comandoAlterarStatusControlador;
        set
        {
            if (Equals(comandoAlterarStatusControlador, value)) return;
            comandoAlterarStatusControlador = value;
            OnPropertyChanged(nameof(ComandoAlterarStatusControlador));
        }
    }

    public KilometrePerHour VelocidadeMinimaVeiculoGps
    {
        get => velocidadeMinimaVeiculoGps;
        set
        {
            if (velocidadeMinimaVeiculoGps == value) return;
            velocidadeMinimaVeiculoGps = value;
            OnPropertyChanged(nameof(VelocidadeMinimaVeiculoGps));
        }
    }

    #endregion

    #region Métodos Comandos Controlador

    public async Task MarcarPontoA()
    {
        // Verifica se o mapa foi inicializado e se o ControlLinhas não é nulo
        if (ZonaUtm == null || ControlLinhas == null)
        {
            return;
        }

        await ControlLinhas.MarcarPontoA(StatusControlador.SensorPosicao.Posicao).WithSync();
    }

    public async Task MarcarPontoB()
    {
        if (ZonaUtm == null || ControlLinhas == null)
        {
            return;
        }

        await ControlLinhas.MarcarPontoB(StatusControlador.SensorPosicao.Posicao).WithSync();

        // Traçar uma nova linha paralela ao ponto A e a perpendicular
        if (ControlLinhas.PontoB is { Pontos.Count: > 0 })
        {
            // The perpendicular is built through point B before either line is stored.
            GeoPolyLine2D perpendicularLine = ControlLinhas.CriarLinhaPerpendicularGeo(ControlLinhas.PontoB.Ponto);

            // A and B must each hold exactly one point here, or Single() throws. The AB line is
            // stored before the perpendicular, and GuardarCurvaNoPlanejamento puts each new curve
            // first. As a result, the stored list ends with "Perpendicular A" ahead of "A", and
            // Trabalho.LinhaAB is left holding the perpendicular line.
            await GuardarNovaLinhaNoPlanejamento(new GeoPolyLine2D([ControlLinhas.PontoA.Pontos.Data.Single().Ponto, ControlLinhas.PontoB.Pontos.Data.Single().Ponto]), "A");

            await GuardarNovaLinhaNoPlanejamento(perpendicularLine, "Perpendicular A");

            ControlLinhas.MenuTipoLinhaSelecionado = TipoLinha.Nenhum;

            await LiberarControlesProfissionalSyncTask.Invoke();
        }
    }

    public void IniciarBordadura(int bufferSelecionado)
    {
        if (ZonaUtm == null || ControlBordadura == null) return;

        // The buffer is bufferSelecionado times the width Largura, halved. Example: 3 with a width
        // of 12 m gives 3 * 12 / 2 = 18 m. Largura must have a value here, because .Value is read.
        ControlBordadura.IniciarBordadura(StatusControlador.SensorPosicao.Posicao, new Length.Metre((bufferSelecionado * Largura!.Value) / 2d));
    }

    public async Task<bool> FinalizarBordadura()
    {
        if (ZonaUtm == null || ControlBordadura == null) return false;

        // The finished border is grown and shrunk by half of Largura, which gives two candidate
        // contours. With Largura 12 m, the outer one lies 6 m outside the driven path and the
        // inner one 6 m inside it. Both are converted from UTM metres in zone ZonaUtm to WGS84.
        Polygon2D contornoMetre = await ControlBordadura.FinalizarBordadura();

        Polygon2D contornoMetreExterior = contornoMetre.Buffer(Largura.Value / 2, true);

        Polygon2D contornoMetreInterior = contornoMetre.Buffer(-Largura.Value / 2, true);

        GeoPolygon2D contornoGeoExterior = GeoConversions.ToWgs84From(ref contornoMetreExterior, ZonaUtm);

        GeoPolygon2D contornoGeoInterior = GeoConversions.ToWgs84From(ref contornoMetreInterior, ZonaUtm);

        bool deveRemoverBordadura;

        // Continua Exterior, Termina Interior
        if (PosicaoIdeal == PosicaoSensorGps.CentroProjecao)
        {
            // When the GPS sits at the projection centre, the outer contour is sent and the method
            // returns true. In every other position the inner contour is sent and the method
            // returns false.
            ComandoAlterarContorno?.Execute(contornoGeoExterior);

            deveRemoverBordadura = true;
        }

        // Continua Interior, Termina Exterior
        else
        {
            ComandoAlterarContorno?.Execute(contornoGeoInterior);

            deveRemoverBordadura = false;
        }

        // Afterwards, GeoPolygon2D.Zero is sent through the same contour command and
        // IsBordaduraVisible is cleared.
        await OcultarBordadura();

        return deveRemoverBordadura;
    }

    public Task MostrarBordadura()
    {
        if (ControlBordadura != null)
        {
            // Resends the contour stored in the border control and marks it visible.
            // OcultarBordadura does the reverse with an empty polygon. Both finish synchronously
            // and return a completed task.
            ComandoAlterarContorno?.Execute(ControlBordadura.ContornoGeo);

            ControlBordadura.IsBordaduraVisible = true;
        }

        return Task.CompletedTask;
    }

    public Task OcultarBordadura()
    {
        if (ControlBordadura != null)
        {
            ComandoAlterarContorno?.Execute(GeoPolygon2D.Zero);

            ControlBordadura.IsBordaduraVisible = false;
        }

        return Task.CompletedTask;
    }

    public async Task CarregarLinhaAbGuardadaSelecionada(bool mostrarSemCarregarLinha)
    {
        if (ControlLinhas == null || LinhaAbGuardadaSelecionada == null)
        {
            return;
        }

        // Clears existing lines and points (passing false) before loading. A true
        // mostrarSemCarregarLinha goes to CarregarLinhaSemMostrarSync, and false goes to
        // MostrarLinhaSelecionada.
        await ControlLinhas.ClearLinesAndPoints(false).WithSync();

        if (mostrarSemCarregarLinha)
        {
            await ControlLinhas.CarregarLinhaSemMostrarSync(LinhaAbGuardadaSelecionada).WithSync();
        }
        else
        {
            await ControlLinhas.MostrarLinhaSelecionada(LinhaAbGuardadaSelecionada).WithSync();
        }
    }

    public async Task RemoverMostrarLinhaGuardadaSelecionada(bool mostrar)
    {
        if (ControlLinhas == null || LinhaAbGuardadaSelecionada == null || LinhasAb == null)
        {
            return;
        }

        // The name is kept before the awaits so the selection can be found again by name at the
        // end. Only the first curve with that name changes visibility; later curves with the same
        // name keep theirs.
        string nomeDaLinhaSelecionada = LinhaAbGuardadaSelecionada.Nome;

        foreach (ShapeCurva linhasAbCurva in LinhasAb.Curvas)
        {
            if (linhasAbCurva.Nome == LinhaAbGuardadaSelecionada.Nome)
            {
                linhasAbCurva.IsVisible = mostrar;

                break;
            }
        }

        // The whole LinhasAb list, with the new visibility, is serialized and written into the
        // work per application. If serialization fails, nothing is stored and no error is shown,
        // but the in-memory visibility change stays.
        ObterInformacaoSerializada<InformacaoCurvaAB> consulta = new(DispositivoControlando.Identidade.IdentidadeDispositivo, LinhasAb);

        Result<InformacaoSerializada, AvisosTrabalho> resultado = await Bus.Send(consulta).WithSync();

        if (resultado.TryGetValue(out InformacaoSerializada? informacaoSerializada, out AvisosTrabalho avisoSerializacao))
        {
            TrabalhoPorAplicacao.InformacaoPlanejamento = informacaoSerializada;

            await ServicoTrabalhoPorAplicacao.Alterar(Bus, DispositivoControlando.Identidade.IdentidadeDispositivo, TrabalhoPorAplicacao).WithSync();
        }

        if (!mostrar)
        {
            // When the line being hidden is the one ControlLinhas has loaded, its line type is
            // reset and its lines and points are cleared. Hiding always drops the selection.
            // Showing picks it again by name, so the selection becomes the instance held in
            // LinhasAb, or null when no curve has that name.
            if (LinhaAbGuardadaSelecionada.Nome == ControlLinhas.NomeDaLinha)
            {
                ControlLinhas.MenuTipoLinhaSelecionado = TipoLinha.Nenhum;

                await ControlLinhas.ClearLinesAndPoints(false).WithSync();
            }

            LinhaAbGuardadaSelecionada = null;
        }
        else
        {
            LinhaAbGuardadaSelecionada = LinhasAb.Curvas.FirstOrDefault(x => x.Nome == nomeDaLinhaSelecionada);
        }
    }

    public async Task RealinharCentro()
    {
        // Se a linha A foi criada e o controle de realinhamento não for nulo
        if (ControlLinhas is { LinhaAbCriada: true } && ControlRealinhar != null)
        {
            // Runs only once an AB line exists. The position is projected to UTM metres in the
            // zone ControlLinhas holds, which TrocouPosicao refreshes on every update, and is
            // passed with the heading and the selected line.
            await ControlRealinhar.RealinharCentro(ControlLinhas.SelectedLine, StatusControlador.SensorPosicao.Posicao.ToUtm(ControlLinhas.ZonaUtm).ToMetrePoint(), StatusControlador.SensorPosicao.Heading).WithSync();
        }
    }

    public async Task RealinharPorCheckpoint()
    {
        if (ControlCheckpoint != null)
        {
            // Uses the same projection as RealinharCentro but with the checkpoint control's zone.
            // No AB line is required.
            await ControlCheckpoint.RealinharPorCheckpoint(
                StatusControlador.SensorPosicao.Posicao.ToUtm(ControlCheckpoint.ZonaUtm).ToMetrePoint(),
                StatusControlador.SensorPosicao.Heading).WithSync();
        }
    }

    public async Task MarcarBandeira()
    {
        if (ControlBandeira != null)
        {
            await ControlBandeira.MarcarBandeira(StatusControlador.SensorPosicao.Posicao).WithSync();

            // Flags and checkpoints share the Bandeira alarm identity and differ only in the last
            // argument, the value: 0 here and 1 in MarcarCheckpoint. MostrarCheckpoints uses that
            // value to tell them apart. The record has duration 0, and its time comes from the
            // sensor time through CoarseSolribexEpochDateTime.
            ApontamentoAlarmeResumido bandeiraAlarme = new(new IdentidadeApontamentoAlarmeResumido(DispositivoAplicando.Identidade, FabricaIdentidadeAlarmeNavegacao.Bandeira, CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora.ToLocalDateTime())), SessaoDeTrabalho.Identidade, StatusControlador.SensorPosicao.Posicao, new Second(0), 0);

            await ServicoApontamentoAlarmeResumido.Cadastrar(Bus, Solicitante, bandeiraAlarme).NoSync();

            ShowPopupAlarmeResumido?.Invoke(bandeiraAlarme);
        }
    }

    public async Task MarcarCheckpoint()
    {
        if (ControlCheckpoint != null)
        {
            await ControlCheckpoint.MarcarCheckpoint(StatusControlador.SensorPosicao.Posicao).WithSync();

            ApontamentoAlarmeResumido checkPointAlarme
                = new(new IdentidadeApontamentoAlarmeResumido(DispositivoAplicando.Identidade,
                                                              FabricaIdentidadeAlarmeNavegacao.Bandeira,
                                                              CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora.ToLocalDateTime())),
                      SessaoDeTrabalho.Identidade,
                      StatusControlador.SensorPosicao.Posicao,
                      new Second(0),
                      1);

            // Unlike MarcarBandeira, no popup is raised for a checkpoint.
            await ServicoApontamentoAlarmeResumido.Cadastrar(Bus, Solicitante, checkPointAlarme).NoSync();
        }
    }

    public async Task ShowHideBandeira()
    {
        if (ControlBandeira != null)
        {
            // Toggles by passing the negation of the current ExibirImagemBandeira flag.
            await ControlBandeira.ShowHideBandeira(!ControlBandeira.ExibirImagemBandeira).WithSync();
        }
    }

    public async Task SetAerialView()
    {
        // Flips the local flag first, then sends it to the map identified by mapaIdentidade. That
        // identity is stored in InicializarMapaEspecifico and is not set before the map is
        // initialized.
        AerialViewMode = !AerialViewMode;

        await Bus.Send(new LigarVistaAerea(mapaIdentidade, AerialViewMode)).WithSync();
    }

    public async Task SetPerspectiveView()
    {
        // Perspective can only change while the aerial view is off; in aerial mode the call does
        // nothing. perspectiveView is set to true on every initialization.
        if (!AerialViewMode)
        {
            perspectiveView = !perspectiveView;

            await Bus.Send(new LigarPerspectiva(mapaIdentidade, perspectiveView)).WithSync();
        }
    }
    #endregion

    #region Métodos adicionais Classe base
    /// <summary>
    /// Completes at once. In this class, alarm checks run on the timer in TaskTimerCallBack.
    /// </summary>
    protected override Task ChecandoAlarmes()
    {
        return Task.CompletedTask;
    }

    protected override void Dispose(bool disposing)
    {
        // The alarm timer exists only between ControladorInicializado and ControladorFinalizado,
        // hence the null-conditional dispose.
        base.Dispose(disposing);

        checkForAlarmesTimer?.Dispose();
    }

    #endregion

    #region Métodos controlador herdado

    protected override async Task ControladorInicializado(CancellationToken cancellationToken)
    {
        // The base initialization finishes first, and the other-session totals are built next, so
        // ControladorInitialized turns true only after they exist. It turns true even when reading
        // those sessions failed.
        await base.ControladorInicializado(cancellationToken).WithSync();

        await CriarIndicadoresOutrasSessoesDeTrabalho().WithSync();

        ControladorInitialized = true;

        //se o ControlLinhas não for null
        if (ControlLinhas != null)
        {
            //pegando a distancia das secoes do dispositivo, somando elas e atribuindo a distancia entre linhas
            float larguraTotal =
                (float) DispositivoControlando.Secoes.Sum(x => x.Largura.Value);

            // Line spacing is the summed section width minus BufferDeSobreAplicacao / 200, clamped
            // between a tenth of the width and the full width. Sections totalling 12 with buffer
            // 100 give 12 − 0.5 = 11.5. A buffer of 3000 gives −3, which is raised to 1.2. A
            // negative buffer gives more than 12, which is capped at 12. An absent buffer counts
            // as 0.
            ControlLinhas.DistanciaEntreLinhas =
                Math.Max(
                    Math.Min(larguraTotal - base.Parametros.BufferDeSobreAplicacao.GetValueOrDefault()/200,
                        larguraTotal), larguraTotal/10);

            //ao controlLinhas salvar uma nova linha no planejamento, o controlador irá executar essa função que salva a linha no trabalho
            ControlLinhas.GuardarNovaLinhaNoPlanejamentoAction = GuardarNovaLinhaNoPlanejamento;

            ControlLinhas.ShowPopupErro = ShowPopupErro;
        }

        // ObterVelocidadeMinimaGps pushes the threshold into the line and border controls, which
        // are already configured above.
        await ObterVelocidadeMinimaGps(cancellationToken).WithSync();
        // The signal-loss stopwatch starts here, and every fix restarts it in TrocouPosicao, so loss
        // is measured from the last fix.
        tempoPerdaSinal.Start();

        perspectiveView = true;

        // The first tick fires at once, then one every 2000 ms. ControladorFinalizado disposes the
        // timer and sets the field to null.
        checkForAlarmesTimer = new Timer(TimerCallBack, null, 0, 2000);

        //fazendo uma consulta dos primeiros parametros do metasensor do dispositivo aplicando para pegar os valores de velocidade maxima, distancia até linha maxima permitida e 
        velocidadeMaxima =
            ServicoSensorNavegacao.ObterNavegacao(DispositivoAplicando.ColecaoMetaSensor).Velocidade?.Maximo ??
            float.MaxValue;

        // An absent maximum, here and for speed just above, falls back to float.MaxValue, so that
        // alarm can never open.
        distanciaAteLinhaMaxima =
            ServicoSensorNavegacao.ObterNavegacao(DispositivoAplicando.ColecaoMetaSensor).DistanciaLinha?.Maximo ??
            float.MaxValue;

        // With no minimum, the fallback is 0, so the low-speed alarm needs a reading below 0 to
        // open.
        velocidadeMinima =
            ServicoSensorNavegacao.ObterNavegacao(DispositivoAplicando.ColecaoMetaSensor).Velocidade?.Minimo ?? 0;
    }

    protected override async Task ControladorFinalizado(CancellationToken cancellationToken)
    {
        // The base finalization runs first. The accumulated indicators are then written into the
        // session's indicator collection before the stopwatches that feed them are reset. Reset
        // also clears the elapsed time that Stop keeps, so a later initialization starts from
        // zero.
        await base.ControladorFinalizado(cancellationToken).NoSync();

        if (SessaoDeTrabalho != null)
        {
            SessaoDeTrabalho.ColecaoValorIndicador = ServicoIndicadorNavegacao.ObterColecao(Indicadores);
        }

        tempoTransladoStopwatch.Reset();
        tempoTrabalhadoStopwatch.Reset();
        tempoImprodutivoStopwatch.Reset();
        tempoPerdaSinal.Reset();
        alarmeVelocidadeMaximaStopwatch.Reset();
        alarmeVelocidadeMinimaStopwatch.Reset();
        alarmeSinalPerdidaStopwatch.Reset();
        alarmeDistanciaAteLinhaStopwatch.Reset();

        ControladorInitialized = false;

        // The timer is disposed and nulled so Dispose does not touch it again. A new timer is
        // created on the next initialization.
        if (checkForAlarmesTimer != null)
        {
            await checkForAlarmesTimer.DisposeAsync().WithSync();
        }

        checkForAlarmesTimer = null;
    }

    protected override async Task TrocouPosicao(CancellationToken cancellationToken)
    {
        // Each position update restarts the loss stopwatch, so it holds the seconds since the last
        // update. TaskTimerCallBack opens the loss alarm once this passes 4 s.
        tempoPerdaSinal.Restart();

        // Each control gets the zone and the fix. The distance to the selected line feeds every
        // section's line-distance sensor before the base update reads them.
        StatusSensorPosicao statusPosicao = StatusControlador.SensorPosicao;
        if (ControlLinhas != null)
        {
            ControlLinhas.ZonaUtm = ZonaUtm;
            await ControlLinhas.TrocouPosicaoControlador(statusPosicao).WithSync();
            foreach (SensoresSecaoNavegacao sensoresSecao in SensoresSecaoEditavel)
                sensoresSecao.DistanciaLinha = ControlLinhas.DistanceToSelectedLine;
        }

        if (ControlBordadura != null)
        {
            ControlBordadura.ZonaUtm = ZonaUtm;
            await ControlBordadura.TrocouPosicaoControlador(statusPosicao).WithSync();
        }

        if (ControlCheckpoint != null)
        {
            ControlCheckpoint.ZonaUtm = ZonaUtm;
            await ControlCheckpoint.TrocouPosicaoControlador(statusPosicao).WithSync();
        }

        if (ControlBandeira != null)
            ControlBandeira.ZonaUtm = ZonaUtm;

        await base.TrocouPosicao(cancellationToken).WithSync();

        // After the base update, the hardware deviations from A and B are read. When a sensor is
        // absent its value passes as null, and nothing happens if ControlLinhas or its
        // RealinhamentoAB is null.
        DesvioPerpendicularReferencia? desvioPointA
            = Sensores.Hardware.GetValueOrDefault(SensaoHardware.DesvioPointA);

        DesvioPerpendicularReferencia? desvioPointB
            = Sensores.Hardware.GetValueOrDefault(SensaoHardware.DesvioPointB);

        ControlLinhas?.RealinhamentoAB?.UpdateAbValues(desvioPointA?.Valor, desvioPointB?.Valor);
    }

    protected override async Task InicializarMapaEspecifico(IdentidadeMapa mapaIdentidade, CancellationToken cancellationToken)
    {
        await base.InicializarMapaEspecifico(mapaIdentidade, cancellationToken).WithSync();

        // Stored for SetAerialView and SetPerspectiveView, which address the map by this identity.
        this.mapaIdentidade = mapaIdentidade;

        // Each control draws on this map.
        IdentidadeDispositivo identidadeDispositivo = DispositivoControlando.Identidade.IdentidadeDispositivo;
        if (ControlLinhas != null)
            await ControlLinhas.InicializarControlLinhas(mapaIdentidade, cancellationToken).WithSync();

        // The border control starts at PositionUtm2D.Zero and is handed FinalizarBordadura wrapped
        // in a SynchronizedCommand.
        if (ControlBordadura != null)
            await ControlBordadura.InicializarControlBordaduraVeiculo(mapaIdentidade, PositionUtm2D.Zero, new SynchronizedCommand(FinalizarBordadura), cancellationToken).WithSync();

        if (ControlBandeira != null)
            await ControlBandeira.InicializarControlBandeira(mapaIdentidade).WithSync();

        if (ControlCheckpoint != null)
            await ControlCheckpoint.InicializarControlCheckpoint(mapaIdentidade, identidadeDispositivo, DispositivoControlando.ComponenteTeoricoSensorPosicao).WithSync();

        // ControlRealinhar is initialized synchronously and receives no map identity.
        ControlRealinhar?.InicializarControlRealinhar(identidadeDispositivo, DispositivoControlando.ComponenteTeoricoSensorPosicao);
    }

    protected override async Task FinalizarMapaEspecifico(CancellationToken cancellationToken)
    {
        // The controls are torn down before the base, the reverse of InicializarMapaEspecifico,
        // where the base goes first.
        if (ControlLinhas != null)
        {
            await ControlLinhas.FinalizarControlLinhas().WithSync();
        }

        if (ControlBordadura != null)
        {
            await ControlBordadura.FinalizarMapa().WithSync();
        }

        if (ControlCheckpoint != null)
        {
            await ControlCheckpoint.FinalizarControlCheckpoint().WithSync();
        }

        if (ControlBandeira != null)
        {
            await ControlBandeira.FinalizarControlBandeira().WithSync();
        }

        await base.FinalizarMapaEspecifico(cancellationToken).WithSync();
    }

    protected async Task ImportarBordadura(GeoPolygon2D bordadura, bool salvarNoTrabalho)
    {
        if (ControlBordadura == null) return;

        // The contour goes to the border control first, then CarregarBordadura runs with
        // salvarNoTrabalho passed through.
        ControlBordadura.ImportarBordadura(bordadura);

        await CarregarBordadura(salvarNoTrabalho).WithSync();
    }

    #endregion

    #region Métodos Privados

    #region Métodos de controle do mapa

    /// <summary>
    /// After each CalculateIndicadoresTempos call, at most one of these three stopwatches is
    /// running. tempoPerdaSinal is separate and is driven by TrocouPosicao.
    /// </summary>
    private readonly Stopwatch tempoImprodutivoStopwatch = new();
    private readonly Stopwatch tempoTrabalhadoStopwatch = new();
    private readonly Stopwatch tempoTransladoStopwatch = new();
    private readonly Stopwatch tempoPerdaSinal = new();

    /// <summary>
    /// Through IsRunning, each of these marks an alarm as open. Its elapsed time is the time since
    /// the record was last stored, which the timer uses for the 8 s refresh.
    /// </summary>
    private readonly Stopwatch alarmeSinalPerdidaStopwatch = new();
    private readonly Stopwatch alarmeVelocidadeMaximaStopwatch = new();
    private readonly Stopwatch alarmeDistanciaAteLinhaStopwatch = new();
    private readonly Stopwatch alarmeVelocidadeMinimaStopwatch = new();


    /// <summary>
    /// Exists only between ControladorInicializado and ControladorFinalizado.
    /// </summary>
    private Timer checkForAlarmesTimer;

    private bool checkingAlarms;
    /// <summary>
    /// These are the open alarm records. Each is null while its alarm is closed or after its
    /// registration failed, and it is stored again with Alterar when refreshed or closed.
    /// </summary>
    private ApontamentoAlarmeResumido apontamentoAlarmePerdaSinal;

    private ApontamentoAlarmeResumido apontamentoVelocidadeMaxima;
    private ApontamentoAlarmeResumido apontamentoVelocidadeMinima;
    private ApontamentoAlarmeResumido apontamentoDistanciaAteLinhaMaxima;

    private IdentidadeMapa mapaIdentidade;
    #endregion

    private bool perspectiveView;
    /// <summary>
    /// Limits read from the applying device's meta sensors at initialization.
    /// </summary>
    private float velocidadeMaxima;
    private float distanciaAteLinhaMaxima;
    private float velocidadeMinima;

    #region Métodos Metrica de Espaço e Tempo
    public bool AerialViewMode
    {
        get => aerialViewMode;
        set
        {
            if (aerialViewMode == value) return;
            aerialViewMode = value;
            OnPropertyChanged(nameof(AerialViewMode));
        }
    }

    #endregion

    /// <summary>
    /// Reads every alarm record of the work per application for the controlling device and keeps
    /// those EhAlarmeBandeira accepts. Only the one with the latest DataHora is redrawn, then
    /// ShowHideBandeira(false) is called. A failed read, or no flags, leaves the control untouched.
    /// </summary>
    private async Task MostrarUltimaBandeira()
    {
        Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido> resultadoAlarmes
            = await ServicoApontamentoAlarmeResumido.ObterTodosPorTrabalhoPorAplicacao(Bus, DispositivoControlando.Identidade.IdentidadeDispositivo, TrabalhoPorAplicacao.Identidade, false).NoSync();

        if (resultadoAlarmes.TryGetValue(out PaginaResultado<ApontamentoAlarmeResumido>? alarmes, out AvisosApontamentoAlarmeResumido avisoAlarmes))
        {
            ApontamentoAlarmeResumido[] alarmesBandeira = alarmes.Itens.Where(EhAlarmeBandeira).ToArray();

            if (alarmesBandeira.Length != 0)
            {
                ApontamentoAlarmeResumido ultimaBandeira = alarmesBandeira.OrderBy(x => x.Identidade.DataHora).Last();

                if (ControlBandeira != null)
                {
                    await ControlBandeira.MarcarBandeira(ultimaBandeira.Geometria).WithSync();

                    await ControlBandeira.ShowHideBandeira(false).WithSync();
                }
            }
        }
    }

    private async Task MostrarCheckpoints()
    {
        Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido> resultadoAlarmes
            = await ServicoApontamentoAlarmeResumido.ObterTodosPorTrabalhoPorAplicacao(Bus, DispositivoControlando.Identidade.IdentidadeDispositivo, TrabalhoPorAplicacao.Identidade, false).NoSync();

        if (resultadoAlarmes.TryGetValue(out PaginaResultado<ApontamentoAlarmeResumido>? alarmes, out AvisosApontamentoAlarmeResumido avisoAlarmes))
        {
            // Checkpoints are the Bandeira-identity records whose value equals 1f, as written by
            // MarcarCheckpoint. Each of them is redrawn in the order returned.
            ApontamentoAlarmeResumido[] alarmesCheckpoint = alarmes.Itens
                .Where(x => x.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeNavegacao.Bandeira && Equals(x.Valor, 1f))
                .ToArray();

            if (alarmesCheckpoint.Length != 0 && ControlCheckpoint != null)
            {
                foreach (ApontamentoAlarmeResumido apontamentoAlarmeResumido in alarmesCheckpoint)
                {
                    await ControlCheckpoint.MarcarCheckpoint(apontamentoAlarmeResumido.Geometria).WithSync();
                }
            }
        }
    }

    /// <summary>
    /// Builds the segment from Aresta.EndPoint to the current position in UTM metres. When it is
    /// longer than 0.8, its end is pulled back by 0.8 along the same direction, using factor = (L −
    /// 0.8) / L. Example: L = 2 gives factor 0.6, so the end lands 1.2 from the start. Segments of
    /// 0.8 or less stay as they are.
    /// </summary>
    private Task PintandoTranjetoria()
    {
        GeoPolyLine2D trajetoGeo = new([Aresta.EndPoint, StatusControlador.SensorPosicao.Posicao]);

        PolyLine2D trajeto = trajetoGeo.ToUtm(ZonaUtm).ToMetrePolyLine();

        Point2D inicio = trajeto[0];
        Point2D fim = trajeto[trajeto.Length - 1];

        double comprimentoMaximo = 0.8;

        double deltaX = fim.X - inicio.X;
        double deltaY = fim.Y - inicio.Y;
        double comprimento = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);

        Polygon2D areaPintada;

        if (comprimento > comprimentoMaximo)
        {
            double fator = (comprimento - comprimentoMaximo) / comprimento;

            Point2D novoFim = new(inicio.X + deltaX * fator, inicio.Y + deltaY * fator);

            trajeto = new PolyLine2D([inicio, novoFim]);
        }

        areaPintada = Polygon2D.Zero;

        // An area is built only while the controller is on. With every section on, the segment is
        // buffered by the full width Largura.
        if (StatusControlador.Status)
        {
            if (StatusControlador.Secoes.All(x => x.Status))
            {
                areaPintada = trajeto.Buffer(Largura.Value, true);
            }
            else
            {
                // Finds the first run of consecutive active sections. deslocamento starts at
                // −Largura/2 and adds the width of each section before the run, and larguraAtiva
                // sums the run. Widths 3, 3, 3 (Largura 9) with states off, on, on give −4.5 + 3 =
                // −1.5 and 6. With states on, off, on, only the first section counts. States come
                // from StatusControlador.Secoes and widths from SessaoDeTrabalho.Secoes, so index
                // i must mean the same section in both.
                double deslocamento = -Largura.Value / 2d;
                double larguraAtiva = 0d;

                for (int i = 0; i < StatusControlador.Secoes.Count; i++)
                {
                    if (StatusControlador.Secoes[i].Status)
                    {
                        for (int j = i; j < StatusControlador.Secoes.Count; j++)
                        {
                            if (!StatusControlador.Secoes[j].Status)
                            {
                                break;
                            }

                            larguraAtiva += SessaoDeTrabalho.Secoes[j].Largura.Value;
                        }

                        break;
                    }

                    deslocamento += SessaoDeTrabalho.Secoes[i].Largura.Value;
                }

                areaPintada = trajeto.TranslateX(deslocamento).Buffer(0d, larguraAtiva, true);
            }
        }

        return Task.CompletedTask;
    }

    private async Task CriarIndicadoresOutrasSessoesDeTrabalho()
    {
        ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao
            = new(DispositivoControlando.Identidade.IdentidadeDispositivo, TrabalhoPorAplicacao.Identidade, 0, 100, false);

        Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho> resultadoSessoes
            = await Bus.Send(obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao).WithSync();

        if (!resultadoSessoes.TryGetValue(out PaginaResultado<SessaoDeTrabalho>? paginaSessoes, out AvisosSessaoDeTrabalho aviso))
        {
            ShowPopupErro?.Invoke(this, ("Erro", "Sessões de trabalho não encontradas " + aviso));

            return;
        }

        // Totals restart from zero on each successful read. When the read fails, the popup above
        // is raised and the previous totals stay.
        indicadoresOutrasSessoesDeTrabalho = new IndicadoresNavegacao
        {
            AreaContorno = 0,
            PerimetroContorno = 0,
            AreaSemAplicar = 0,
            DistanciaPercorrida = 0,
            TempoTrabalhado = 0,
            TempoProdutivo = 0,
            TempoTranslado = 0,
            TempoImprodutivo = 0,
            AreaTrabalhada = 0,
            RendimentoTrabalhado = 0,
            RendimentoOperacional = 0,
            RendimentoGerencial = 0,
            RendimentoGlobal = 0,
            AreaEfetiva = 0,
            RendimentoEfetivo = 0
        };

        SessaoDeTrabalho[] sessoesDeTrabalho = paginaSessoes.Itens.ToArray();

        foreach (SessaoDeTrabalho sessaoDeTrabalho in sessoesDeTrabalho)
        {
            // The running session is skipped because its live values are in Indicadores.
            if (sessaoDeTrabalho.Identidade == SessaoDeTrabalho.Identidade)
            {
                continue;
            }

            IndicadoresNavegacao indicadores = new();

            indicadores.SubstituirValores(sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores, false);

            // Contour area, perimeter and area not applied are not summed. Each session with a
            // value overwrites the previous one, so the last such session in page order wins.
            if (indicadores.AreaContorno.HasValue)
            {
                indicadoresOutrasSessoesDeTrabalho.AreaContorno = indicadores.AreaContorno.Value;
            }

            if (indicadores.PerimetroContorno.HasValue)
            {
                indicadoresOutrasSessoesDeTrabalho.PerimetroContorno = indicadores.PerimetroContorno.Value;
            }

            if (indicadores.AreaSemAplicar.HasValue)
            {
                indicadoresOutrasSessoesDeTrabalho.AreaSemAplicar = indicadores.AreaSemAplicar.Value;
            }

            // Distances, times and areas are summed, and an absent value counts as 0. Two other
            // sessions with distances 100 and 250 give 350.
            indicadoresOutrasSessoesDeTrabalho.DistanciaPercorrida += indicadores.DistanciaPercorrida.GetValueOrDefault();
            indicadoresOutrasSessoesDeTrabalho.TempoTrabalhado += indicadores.TempoTrabalhado.GetValueOrDefault();
            indicadoresOutrasSessoesDeTrabalho.TempoProdutivo += indicadores.TempoProdutivo.GetValueOrDefault();
            indicadoresOutrasSessoesDeTrabalho.TempoTranslado += indicadores.TempoTranslado.GetValueOrDefault();
            indicadoresOutrasSessoesDeTrabalho.TempoImprodutivo += indicadores.TempoImprodutivo.GetValueOrDefault();
            indicadoresOutrasSessoesDeTrabalho.AreaTrabalhada += indicadores.AreaTrabalhada.GetValueOrDefault();
            indicadoresOutrasSessoesDeTrabalho.AreaEfetiva += indicadores.AreaEfetiva.GetValueOrDefault();
        }

        // The current session takes these contour values from the others only when its own are
        // null or 0, so a value it already has is kept.
        if (Indicadores.AreaContorno.GetValueOrDefault() == 0)
        {
            Indicadores.AreaContorno = indicadoresOutrasSessoesDeTrabalho.AreaContorno;
        }

        if (Indicadores.PerimetroContorno.GetValueOrDefault() == 0)
        {
            Indicadores.PerimetroContorno = indicadoresOutrasSessoesDeTrabalho.PerimetroContorno;
        }

        if (Indicadores.AreaSemAplicar.GetValueOrDefault() == 0)
        {
            Indicadores.AreaSemAplicar = indicadoresOutrasSessoesDeTrabalho.AreaSemAplicar;
        }

        IndicadoresParaTela = new IndicadoresNavegacao();

        CalcularIndicadoresTela();
    }

    private async Task RemoverTodaInfoSerializadaDoTrabalhoPorAplicacao()
    {
        if (TrabalhoPorAplicacao == null)
        {
            return;
        }

        // Clears both copies of the planned lines, each saved with its own message: the serialized
        // planning in the work per application and the LinhaAB of the work. Does nothing when
        // there is no work per application.
        TrabalhoPorAplicacao.InformacaoPlanejamento = new InformacaoSerializada();

        await ServicoTrabalhoPorAplicacao.Alterar(Bus, DispositivoControlando.Identidade.IdentidadeDispositivo, TrabalhoPorAplicacao).NoSync();

        Trabalho.LinhaAB = GeoPolyLine2D.Zero;

        await Bus.Send(new AlterarTrabalho(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, Trabalho)).NoSync();
    }

    private void CalculateIndicadoresTempos()
    {
        // Splits time into worked (controller on), transfer (off and faster than
        // VelocidadeMinimaVeiculoGps) and unproductive (off, at or below it). Each call stops the
        // other stopwatches, adds the elapsed seconds of its own to the matching indicator and
        // restarts it, so the indicator grows by the time between calls.
        if (StatusControlador.Status)
        {
            if (!tempoTrabalhadoStopwatch.IsRunning)
            {
                tempoTrabalhadoStopwatch.Start();
            }

            // Stop keeps the elapsed time. The stretch between a category's last call and the
            // switch away from it is therefore added when that category becomes active again.
            if (tempoTransladoStopwatch.IsRunning)
            {
                tempoTransladoStopwatch.Stop();
            }

            if (tempoImprodutivoStopwatch.IsRunning)
            {
                tempoImprodutivoStopwatch.Stop();
            }

            Indicadores.TempoTrabalhado += (float)tempoTrabalhadoStopwatch.Elapsed.TotalSeconds;

            tempoTrabalhadoStopwatch.Restart();
        }
        else
        {
            // Forgets the last position recorded while on whenever the controller is off.
            posicaoAnteriorStatusOn = Position2D.Zero;

            if (tempoTrabalhadoStopwatch.IsRunning)
            {
                tempoTrabalhadoStopwatch.Stop();
            }

            if (StatusControlador.SensorPosicao.Velocidade > VelocidadeMinimaVeiculoGps)
            {
                if (!tempoTransladoStopwatch.IsRunning)
                {
                    tempoTransladoStopwatch.Start();
                }

                if (tempoImprodutivoStopwatch.IsRunning)
                {
                    tempoImprodutivoStopwatch.Stop();
                }

                Indicadores.TempoTranslado += (float)tempoTransladoStopwatch.Elapsed.TotalSeconds;

                tempoTransladoStopwatch.Restart();
            }
            else
            {
                if (!tempoImprodutivoStopwatch.IsRunning)
                {
                    tempoImprodutivoStopwatch.Start();
                }

                if (tempoTransladoStopwatch.IsRunning)
                {
                    tempoTransladoStopwatch.Stop();
                }

                Indicadores.TempoImprodutivo += (float)tempoImprodutivoStopwatch.Elapsed.TotalSeconds;

                tempoImprodutivoStopwatch.Restart();
            }
        }
    }

    private void CalcularIndicadoresTela()
    {
        // The first three values (contour area, perimeter, area not applied) come from this
        // session alone. The rest add the other sessions' totals: 2 h worked here plus 5 h in
        // other sessions shows 7 h.
        List<ValorIndicador> valores =
        [
            new(FabricaIdentidadeIndicadorNavegacao.AreaContorno, Indicadores.AreaContorno.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.PerimetroContorno, Indicadores.PerimetroContorno.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.AreaSemAplicar, Indicadores.AreaSemAplicar.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.DistanciaPercorrida, Indicadores.DistanciaPercorrida.GetValueOrDefault() + indicadoresOutrasSessoesDeTrabalho.DistanciaPercorrida.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.TempoTrabalhado, Indicadores.TempoTrabalhado.GetValueOrDefault() + indicadoresOutrasSessoesDeTrabalho.TempoTrabalhado.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.TempoProdutivo, Indicadores.TempoProdutivo.GetValueOrDefault() + indicadoresOutrasSessoesDeTrabalho.TempoProdutivo.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.TempoTranslado, Indicadores.TempoTranslado.GetValueOrDefault() + indicadoresOutrasSessoesDeTrabalho.TempoTranslado.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.TempoImprodutivo, Indicadores.TempoImprodutivo.GetValueOrDefault() + indicadoresOutrasSessoesDeTrabalho.TempoImprodutivo.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.AreaTrabalhada, Indicadores.AreaTrabalhada.GetValueOrDefault() + indicadoresOutrasSessoesDeTrabalho.AreaTrabalhada.GetValueOrDefault()),
            new(FabricaIdentidadeIndicadorNavegacao.AreaEfetiva, Indicadores.AreaEfetiva.GetValueOrDefault() + indicadoresOutrasSessoesDeTrabalho.AreaEfetiva.GetValueOrDefault())
        ];

        IndicadoresParaTela.SubstituirValores(valores, true);
    }

    #region Métodos Controle Trabalho

    //Método que recebe as linhas planejadas pelo controle de linhas e salva no arquivo de trabalho
    private async Task GuardarNovaLinhaNoPlanejamento(GeoPolyLine2D novaLinha, string nomeCurva)
    {
        // The line is stored as a visible curve named nomeCurva, then becomes the work's LinhaAB
        // and is sent with AlterarTrabalho. ControlLinhas reaches this through
        // GuardarNovaLinhaNoPlanejamentoAction.
        await GuardarCurvaNoPlanejamento(new ShapeCurva(novaLinha, nomeCurva, true)).NoSync();

        Trabalho.LinhaAB = novaLinha;

        await Bus.Send(new AlterarTrabalho(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, Trabalho)).NoSync();
    }

    private async Task GuardarCurvaNoPlanejamento(ShapeCurva novaCurva)
    {
        // The new curve goes first, followed by every curve read back from the stored planning.
        // Nothing is checked for a duplicate name. If reading back fails, the error is shown and
        // the stored planning is left as it was.
        InformacaoCurvaAB curvasSalvas = new([novaCurva], "Linhas", false);

        //Primeiro obtém todas as linhas salvas anteriormente no arquivo de trabalho e adiciona elas nas curvasSalvas
        if (TrabalhoPorAplicacao.InformacaoPlanejamento.Data.Any())
        {
            ObterInformacaoTrabalho<InformacaoCurvaAB> consultaTrabalho = new(DispositivoControlando.Identidade.IdentidadeDispositivo, TrabalhoPorAplicacao.InformacaoPlanejamento);

            Result<InformacaoCurvaAB, AvisosTrabalho> resultadoTrabalho = await Bus.Send(consultaTrabalho).NoSync();

            if (resultadoTrabalho.TryGetValue(out InformacaoCurvaAB? informacaoTrabalhoObtida, out AvisosTrabalho avisoTrabalho))
            {
                foreach (ShapeCurva curva in informacaoTrabalhoObtida.Curvas)
                    curvasSalvas.Curvas.Add(curva);
            }
            else
            {
                ShowPopupErro?.Invoke(this, ("Erro", "Linhas salvas não encontradas " + avisoTrabalho));

                return;
            }
        }

        // LinhasAb is set before serialization, so the screen shows the new list even when
        // serialization fails and nothing is stored. When the stored planning is empty, the read
        // is skipped and only the new curve is stored.
        LinhasAb = curvasSalvas;

        //Serializa as linhas em um objeto Serializado, pra depois adicionar no trabalho
        ObterInformacaoSerializada<InformacaoCurvaAB> consulta = new(DispositivoControlando.Identidade.IdentidadeDispositivo, curvasSalvas);

        Result<InformacaoSerializada, AvisosTrabalho> resultado = await Bus.Send(consulta).NoSync();

        if (resultado.TryGetValue(out InformacaoSerializada? informacaoSerializada, out AvisosTrabalho avisoSerializacao))
        {
            TrabalhoPorAplicacao.InformacaoPlanejamento = informacaoSerializada;

            await ServicoTrabalhoPorAplicacao.Alterar(Bus, DispositivoControlando.Identidade.IdentidadeDispositivo, TrabalhoPorAplicacao).NoSync();
        }
    }

    #endregion

    private async Task ObterVelocidadeMinimaGps(CancellationToken cancellationToken)
    {
        // Guarda a identidade do solicitante
        IdentidadeDispositivo solicitante = DispositivoControlando.Identidade.IdentidadeDispositivo;

        // Obtém o objeto 'SensorPosicao' da componente posição do GPS pelo dispositivo controlando
        Result<SensorPosicao, AvisosSensorPosicao> resultadoSensorPosicao
            = await Bus.Send(new ObterSensorPosicao(solicitante,
                                                    DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente,
                                                    true,
                                                    true), cancellationToken).NoSync();

        // Tries the plain position sensor first and falls back to the precise one. When neither
        // answers, the threshold keeps its previous value (1 km/h at first), and the controls
        // below are not updated.
        if (!resultadoSensorPosicao.TryGetValue(out SensorPosicao? sensorPosicao, out AvisosSensorPosicao avisosSensorPosicao))
        {
            // Obtém o objeto 'SensorPosicaoPreciso' da componente posição do GPS pelo dispositivo controlando
            Result<SensorPosicaoPreciso, AvisosSensorPosicaoPreciso> resultadoSensorPosicaoPreciso
                = await Bus.Send(new ObterSensorPosicaoPreciso(solicitante,
                                                               DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente,
                                                               true,
                                                               true), cancellationToken).NoSync();

            if (!resultadoSensorPosicaoPreciso.TryGetValue(out SensorPosicaoPreciso? sensorPosicaoPreciso, out AvisosSensorPosicaoPreciso avisosSensorPosicaoPreciso))
            {
                return;
            }

            // Aponta a velocidade mínima que é retornada pelo sensor de posição preciso para a variável de estado do controlador
            VelocidadeMinimaVeiculoGps = sensorPosicaoPreciso.Configuracao.VelocidadeMinima;
        }
        else
        {
            // Aponta a velocidade mínima que é retornada pelo sensor de posição para a variável de estado do controlador
            VelocidadeMinimaVeiculoGps = sensorPosicao.Configuracao.VelocidadeMinima;
        }

        // Aponta a velocidade mínima do GPS para o controle de linhas
        if (ControlLinhas != null)
        {
            ControlLinhas.VelocidadeMinima = VelocidadeMinimaVeiculoGps;
        }

        // Define a velocidade mínima do GPS para o controle de borda
        if (ControlBordadura != null)
        {
            ControlBordadura.VelocidadeMinima = VelocidadeMinimaVeiculoGps;
        }
    }

    /// <summary>
    /// The timer takes a void callback, so the task is started and not awaited. The guard flag in
    /// TaskTimerCallBack is what keeps overlapping ticks from running together.
    /// </summary>
    private void TimerCallBack(object? state)
    {
        TaskTimerCallBack();
    }

    private async Task TaskTimerCallBack()
    {
        // The timer fires every 2 s and nothing waits for the previous callback to finish. This
        // flag makes a tick that overlaps a slower one return at once, so one alarm is not
        // registered twice. It is cleared when the pass ends, even when a bus call throws, or
        // every later tick would be skipped.
        if (checkingAlarms||StatusControlador == null)
            return;
        checkingAlarms = true;
        try
        {
            // The loss alarm opens when more than 4 s have passed since the last position update
            // and none is open. If registration returns any warning other than Nenhum, the record
            // is dropped without starting the stopwatch, so the next tick tries again. On success
            // the popup is raised, and if the controller is on, the status command is executed.
            if (tempoPerdaSinal.Elapsed.TotalSeconds > 4 && !alarmeSinalPerdidaStopwatch.IsRunning)
            {
                apontamentoAlarmePerdaSinal =
                    new ApontamentoAlarmeResumido(
                        new IdentidadeApontamentoAlarmeResumido(DispositivoAplicando.Identidade,
                            FabricaIdentidadeAlarmeNavegacao.PerdaSinalGps,
                            CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora
                                .ToLocalDateTime())), SessaoDeTrabalho.Identidade, StatusControlador.SensorPosicao.Posicao,
                        new Second(0), 0);

                AvisosApontamentoAlarmeResumido aviso =
                    await ServicoApontamentoAlarmeResumido.Cadastrar(Bus, Solicitante, apontamentoAlarmePerdaSinal).NoSync();

                if (aviso != AvisosApontamentoAlarmeResumido.Nenhum)
                {
                    apontamentoAlarmePerdaSinal = null;
                }
                else
                {
                    alarmeSinalPerdidaStopwatch.Start();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoAlarmePerdaSinal);

                    if (StatusControlador.Status)
                    {
                        ComandoAlterarStatusControlador?.Execute(null);
                    }
                }
            }
            else if (tempoPerdaSinal.Elapsed.TotalSeconds < 4 && alarmeSinalPerdidaStopwatch.IsRunning)
            {
                // The alarm closes on the first tick with under 4 s since an update. Its duration
                // is the current sensor time minus the record's time: opened at second 5 and
                // closed at second 12 gives 7 s. At exactly 4 s, neither branch runs.
                if (apontamentoAlarmePerdaSinal != null)
                {
                    Second duracao =
                        CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora.ToLocalDateTime())-
                        apontamentoAlarmePerdaSinal.Identidade.DataHora;

                    apontamentoAlarmePerdaSinal.Duracao = duracao;
                    await ServicoApontamentoAlarmeResumido.Alterar(Bus, Solicitante, apontamentoAlarmePerdaSinal).NoSync();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoAlarmePerdaSinal);

                    alarmeSinalPerdidaStopwatch.Stop();
                }
            }

            //Alarme para Velocidade Maxima
            if (StatusControlador.SensorPosicao.Velocidade!.Value > velocidadeMaxima &&
                !alarmeVelocidadeMaximaStopwatch.IsRunning)
            {
                // The maximum-speed alarm opens above velocidadeMaxima, with the speed as its
                // value, and closes only below 95% of the limit. With a limit of 20, it opens at
                // 21 and stays open until the speed drops under 19. Between 19 and 20 nothing
                // changes.
                apontamentoVelocidadeMaxima = new ApontamentoAlarmeResumido(new IdentidadeApontamentoAlarmeResumido(
                        DispositivoAplicando.Identidade, FabricaIdentidadeAlarmeNavegacao.VelocidadeMaxima,
                        CoarseSolribexEpochDateTime.FromDateTime(
                            StatusControlador.SensorPosicao.DataHora.ToLocalDateTime())), SessaoDeTrabalho.Identidade,
                    StatusControlador.SensorPosicao.Posicao, new Second(0),
                    StatusControlador.SensorPosicao.Velocidade.Value);

                AvisosApontamentoAlarmeResumido aviso =
                    await ServicoApontamentoAlarmeResumido.Cadastrar(Bus, Solicitante, apontamentoVelocidadeMaxima).NoSync();

                if (aviso != AvisosApontamentoAlarmeResumido.Nenhum)
                {
                    apontamentoVelocidadeMaxima = null;
                }
                else
                {
                    alarmeVelocidadeMaximaStopwatch.Start();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoVelocidadeMaxima);
                }
            }
            else if (alarmeVelocidadeMaximaStopwatch.Elapsed.TotalSeconds > 8)
            {
                // While open, every tick more than 8 s after the last store rewrites the value
                // with the current speed and restarts the stopwatch. This branch is checked before
                // the closing one, so when both hold, closing waits for a later tick. After
                // closing, the stopped watch keeps its elapsed time, and the null check skips this
                // branch.
                if (apontamentoVelocidadeMaxima != null)
                {
                    apontamentoVelocidadeMaxima.Valor = StatusControlador.SensorPosicao.Velocidade.Value;
                    await ServicoApontamentoAlarmeResumido.Alterar(Bus, Solicitante, apontamentoVelocidadeMaxima).NoSync();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoVelocidadeMaxima);

                    alarmeVelocidadeMaximaStopwatch.Restart();
                }
            }
            else if (StatusControlador.SensorPosicao.Velocidade!.Value < velocidadeMaxima * 0.95 &&
                     alarmeVelocidadeMaximaStopwatch.IsRunning)
            {
                // Closing stores the duration from the record's time to the current sensor time.
                // It then clears the record so the next excess opens a new one.
                if (apontamentoVelocidadeMaxima != null)
                {

                    Second duracao = CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora.ToLocalDateTime())-
                                      apontamentoVelocidadeMaxima.Identidade.DataHora;

                    apontamentoVelocidadeMaxima.Duracao = duracao;

                    await ServicoApontamentoAlarmeResumido.Alterar(Bus, Solicitante, apontamentoVelocidadeMaxima).NoSync();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoVelocidadeMaxima);

                    alarmeVelocidadeMaximaStopwatch.Stop();
                    apontamentoVelocidadeMaxima = null;
                }
            }

            //Alarme para Velocidade para Abaixo da minima
            if (StatusControlador.SensorPosicao.Velocidade!.Value < velocidadeMinima && !alarmeVelocidadeMinimaStopwatch.IsRunning && StatusControlador.Status)
            {
                // The low-speed alarm opens only while the controller is on and the speed is below
                // velocidadeMinima. It closes above 105% of the limit, or as soon as the
                // controller is off. With a minimum of 4, it opens at 3.5 and closes above 4.2.
                apontamentoVelocidadeMinima =
                    new ApontamentoAlarmeResumido(
                        new IdentidadeApontamentoAlarmeResumido(DispositivoAplicando.Identidade,
                            FabricaIdentidadeAlarmeNavegacao.VelocidadeMinima,
                            CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora
                                .ToLocalDateTime())), SessaoDeTrabalho.Identidade, StatusControlador.SensorPosicao.Posicao,
                        new Second(0), StatusControlador.SensorPosicao.Velocidade.Value);

                AvisosApontamentoAlarmeResumido aviso =
                    await ServicoApontamentoAlarmeResumido.Cadastrar(Bus,Solicitante, apontamentoVelocidadeMinima).NoSync();

                if (aviso != AvisosApontamentoAlarmeResumido.Nenhum)
                {
                    apontamentoVelocidadeMinima = null;
                }
                else
                {
                    alarmeVelocidadeMinimaStopwatch.Start();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoVelocidadeMinima);
                }
            }
            else if (alarmeVelocidadeMinimaStopwatch.Elapsed.TotalSeconds > 8)
            {
                // Uses the same 8 s refresh as maximum speed, writing the current speed as the
                // value.
                if (apontamentoVelocidadeMinima != null)
                {
                    apontamentoVelocidadeMinima.Valor = StatusControlador.SensorPosicao.Velocidade.Value;
                    await ServicoApontamentoAlarmeResumido.Alterar(Bus, Solicitante, apontamentoVelocidadeMinima).NoSync();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoVelocidadeMinima);

                    alarmeVelocidadeMinimaStopwatch.Restart();
                }
            }
            else if ((StatusControlador.SensorPosicao.Velocidade!.Value > velocidadeMinima * 1.05 &&
                      alarmeVelocidadeMinimaStopwatch.IsRunning) || !StatusControlador.Status)
            {
                // The controller-off case is entered even when the stopwatch is not running. With
                // no open record, nothing is done.
                if (apontamentoVelocidadeMinima != null)
                {

                    Second duracao = CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora.ToLocalDateTime())-
                                      apontamentoVelocidadeMinima.Identidade.DataHora;

                    apontamentoVelocidadeMinima.Duracao = duracao;

                    await ServicoApontamentoAlarmeResumido.Alterar(Bus, Solicitante, apontamentoVelocidadeMinima).NoSync();
                    ShowPopupAlarmeResumido?.Invoke(apontamentoVelocidadeMinima);

                    alarmeVelocidadeMinimaStopwatch.Stop();
                    apontamentoVelocidadeMinima = null;
                }
            }

            //alarme para Distancia até a linha Maxima
            if (Sensores.DistanciaLinha != null)
            {
                // Line distance is compared by absolute value, so a deviation to either side
                // counts, but the signed value is stored. The alarm opens only while the
                // controller is on, and closes under 95% of the limit or when the controller turns
                // off. With a limit of 0.5, it opens at −0.6 and closes under 0.475. While
                // Sensores.DistanciaLinha is null, an open alarm is neither refreshed nor closed.
                if (Math.Abs(Sensores.DistanciaLinha.Value) > distanciaAteLinhaMaxima &&
                    !alarmeDistanciaAteLinhaStopwatch.IsRunning && StatusControlador.Status)
                {
                    apontamentoDistanciaAteLinhaMaxima = new ApontamentoAlarmeResumido(
                        new IdentidadeApontamentoAlarmeResumido(DispositivoAplicando.Identidade,
                            FabricaIdentidadeAlarmeNavegacao.DesvioLinhaForaMeta,
                            CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora
                                .ToLocalDateTime())), SessaoDeTrabalho.Identidade, StatusControlador.SensorPosicao.Posicao,
                        new Second(0), Sensores.DistanciaLinha.Value);

                    AvisosApontamentoAlarmeResumido aviso =
                        await ServicoApontamentoAlarmeResumido.Cadastrar(Bus,Solicitante, apontamentoDistanciaAteLinhaMaxima).NoSync();

                    if (aviso != AvisosApontamentoAlarmeResumido.Nenhum)
                    {
                        apontamentoDistanciaAteLinhaMaxima = null;
                    }
                    else
                    {
                        alarmeDistanciaAteLinhaStopwatch.Start();
                        ShowPopupAlarmeResumido?.Invoke(apontamentoDistanciaAteLinhaMaxima);
                    }
                }
                else if (alarmeDistanciaAteLinhaStopwatch.Elapsed.TotalSeconds > 8)
                {
                    // Refreshes with the signed distance, as at opening.
                    if (apontamentoDistanciaAteLinhaMaxima != null)
                    {
                        apontamentoDistanciaAteLinhaMaxima.Valor = Sensores.DistanciaLinha.Value;
                        await ServicoApontamentoAlarmeResumido.Alterar(Bus,Solicitante, apontamentoDistanciaAteLinhaMaxima).NoSync();
                        ShowPopupAlarmeResumido?.Invoke(apontamentoDistanciaAteLinhaMaxima);

                        alarmeDistanciaAteLinhaStopwatch.Restart();
                    }
                }
                else if ((Math.Abs(Sensores.DistanciaLinha.Value) < distanciaAteLinhaMaxima * 0.95 &&
                          alarmeDistanciaAteLinhaStopwatch.IsRunning) || !StatusControlador.Status)
                {
                    if (apontamentoDistanciaAteLinhaMaxima != null)
                    {
                        Second duracao =
                            CoarseSolribexEpochDateTime.FromDateTime(StatusControlador.SensorPosicao.DataHora.ToLocalDateTime()) -
                            apontamentoDistanciaAteLinhaMaxima.Identidade.DataHora;

                        apontamentoDistanciaAteLinhaMaxima.Duracao = duracao;
                        await ServicoApontamentoAlarmeResumido.Alterar(Bus,Solicitante, apontamentoDistanciaAteLinhaMaxima).NoSync();
                        ShowPopupAlarmeResumido?.Invoke(apontamentoDistanciaAteLinhaMaxima);

                        alarmeDistanciaAteLinhaStopwatch.Stop();
                        apontamentoDistanciaAteLinhaMaxima = null;
                    }
                }
            }
        }
        finally
        {
            checkingAlarms = false;
        }
    }
    #endregion
}
