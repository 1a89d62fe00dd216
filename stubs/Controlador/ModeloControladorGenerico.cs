// Stand-in for the controller framework: the generic controller base. It loads and saves the
// controller's configuration through the Bus and runs the life cycle the host drives (start,
// position fixes, electronic configuration changes, stop).
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.ParametrosTipoAplicacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Area;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.TimeDate;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;

public abstract class ModeloControladorGenerico<TMetasSensor, TMetasAlarme, TMetasIndicador, TMediaSensor, TMediaAlarme,
    TMediaIndicador, TParametroTipoAplicacao, TIndicadores, TSensores> : INotifyPropertyChanged, IDisposable
    where TParametroTipoAplicacao : class, new()
    where TIndicadores : new()
    where TSensores : new()
{
    protected ModeloControladorGenerico(Bus bus, SynchronizationContext synchronizationContext)
    {
        Bus = bus;
        SynchronizationContext = synchronizationContext;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public Bus Bus { get; }
    protected SynchronizationContext SynchronizationContext { get; }

    /// <summary>The device that asks, in every Bus call: the session's device.</summary>
    public IdentidadeDispositivo Solicitante { get; private set; } = null!;

    /// <summary>Simulation: the host runs the controller without the second component.</summary>
    public bool Mock { get; set; }

    /// <summary>On/off status of the controller, taken into the next fix.</summary>
    public bool Ligado { get; set; }

    /// <summary>Antenna placement, set by the host.</summary>
    public PosicaoSensorGps PosicaoIdeal { get; set; }

    public bool Configurado { get; private set; }
    public IdentidadeTipoControlador IdentidadeTipoControlador { get; protected set; } = null!;
    public ConfiguracaoControlador Configuracao { get; protected set; } = null!;

    /// <summary>UTM zone of the first fix; null until then.</summary>
    public UtmZone? ZonaUtm { get; private set; }

    /// <summary>Total width of the sections (m).</summary>
    public float? Largura { get; private set; }
    public GeoEdge2D Aresta { get; private set; } = null!;
    public StatusControlador StatusControlador { get; private set; } = null!;
    public StatusControlador StatusControladorEditavel { get; private set; } = null!;
    public TParametroTipoAplicacao Parametros { get; private set; } = new();
    public TParametroTipoAplicacao ParametrosEditaveis { get; private set; } = new();
    /// <summary>Work indicators of the session; the float ones start at 0.</summary>
    public TIndicadores Indicadores { get; } = Zerados(new TIndicadores());

    // One sensor set: the editable readings are the published ones.
    public TSensores Sensores => SensoresEditavel;
    public TSensores SensoresEditavel { get; } = new();
    public HistoricoSensores<TSensores> SensoresEditavelLinha { get; } = new();
    public IReadOnlyList<SensoresSecaoNavegacao> SensoresSecaoEditavel { get; private set; } = [];
    public DispositivoControlando DispositivoControlando { get; private set; } = null!;
    public DispositivoAplicando DispositivoAplicando { get; private set; } = null!;
    public SessaoDoDispositivo SessaoDoDispositivo { get; private set; } = null!;
    public SessaoDeTrabalho SessaoDeTrabalho { get; private set; } = null!;
    public Trabalho Trabalho { get; private set; } = null!;
    public TrabalhoPorAplicacao TrabalhoPorAplicacao { get; private set; } = null!;
    public List<ApontamentoAlarmeResumido> ApontamentosAlarmeResumido { get; } = [];
    public IdentidadeMapaLayerImutavel LayerContinua { get; private set; } = null!;

    /// <summary>
    /// Loads, for the session's device and this controller type, the vehicle, the implement, the
    /// parameters (empty until first saved) and the open work session with its job.
    /// </summary>
    public async Task LerConfiguracao(SessaoDoDispositivo sessaoDoDispositivo, CancellationToken cancellationToken)
    {
        SessaoDoDispositivo = sessaoDoDispositivo;
        Solicitante = sessaoDoDispositivo.Identidade.IdentidadeDispositivo;

        DispositivoControlando = Valor(await Bus.Send(new ObterDispositivoControlando(Solicitante, Solicitante), cancellationToken).ConfigureAwait(false))!;
        DispositivoAplicando = Valor(await Bus.Send(new ObterDispositivoAplicando(Solicitante, Solicitante), cancellationToken).ConfigureAwait(false))!;
        await LerParametros(cancellationToken).ConfigureAwait(false);

        SessaoDeTrabalho = Valor(await Bus.Send(new ObterSessaoDeTrabalhoAtual(Solicitante, sessaoDoDispositivo.Identidade), cancellationToken).ConfigureAwait(false))!;
        if (SessaoDeTrabalho != null)
            TrabalhoPorAplicacao = Valor(await Bus.Send(new ObterTrabalhoPorAplicacao(Solicitante, SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacao), cancellationToken).ConfigureAwait(false))!;
        if (TrabalhoPorAplicacao != null)
            Trabalho = Valor(await Bus.Send(new ObterTrabalho(Solicitante, TrabalhoPorAplicacao.IdentidadeTrabalho), cancellationToken).ConfigureAwait(false))!;

        Largura = DispositivoControlando == null ? null : (float)DispositivoControlando.Secoes.Sum(x => x.Largura.Value);
        SensoresSecaoEditavel = DispositivoControlando == null ? [] : DispositivoControlando.Secoes.Select(_ => new SensoresSecaoNavegacao()).ToList();
    }

    /// <summary>
    /// Saves the editable parameters and the vehicle's component choices; true when the back end
    /// took both.
    /// </summary>
    public async Task<bool> SalvarConfiguracao()
    {
        var avisoParametros = await Bus.Send(new AlterarParametroTipoAplicacao<TParametroTipoAplicacao>(Solicitante, Solicitante, IdentidadeTipoControlador, ParametrosEditaveis)).ConfigureAwait(false);
        var avisoDispositivo = await Bus.Send(new AlterarDispositivoControlando(Solicitante, DispositivoControlando)).ConfigureAwait(false);
        if (avisoParametros != AvisosParametroTipoAplicacao.Sucesso || avisoDispositivo != AvisosDispositivoControlando.Sucesso)
            return false;

        await LerParametros(CancellationToken.None).ConfigureAwait(false);
        return true;
    }

    public virtual Task<bool> ChecarConfiguracao(CancellationToken cancellationToken = default) => Task.FromResult(DispositivoControlando != null);

    public virtual Task<bool> ConfigurarAutomaticamente(CancellationToken cancellationToken = default) => Task.FromResult(false);

    /// <summary>Host entry: starts controlling on a map, after LerConfiguracao.</summary>
    public async Task Iniciar(IdentidadeMapa mapa, CancellationToken cancellationToken = default)
    {
        await InicializarMapaEspecifico(mapa, cancellationToken).ConfigureAwait(false);
        await ControladorInicializado(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Host entry: a fix of the position sensor. Sets the controller's state (sections follow the
    /// on/off status; worked area = travelled distance × width while on), then TrocouPosicao.
    /// </summary>
    public async Task AtualizarPosicao(StatusSensorPosicao statusSensorPosicao, CancellationToken cancellationToken = default)
    {
        ZonaUtm ??= UtmZone.DaPosicao(statusSensorPosicao.Posicao);
        statusSensorPosicao.PontoEfetorFerramenta2D ??= statusSensorPosicao.Posicao.ToUtm(ZonaUtm).ToMetrePoint();

        var anterior = StatusControlador?.SensorPosicao;
        var segundos = anterior == null ? 0 : (statusSensorPosicao.DataHora.ToLocalDateTime() - anterior.DataHora.ToLocalDateTime()).TotalSeconds;
        var giro = anterior == null ? 0 : ((statusSensorPosicao.Heading.Value - anterior.Heading.Value) % 360 + 540) % 360 - 180;
        var area = anterior == null || !Ligado ? 0 : anterior.Posicao.Distance(statusSensorPosicao.Posicao) * Largura.GetValueOrDefault();

        Aresta = new GeoEdge2D(anterior?.Posicao ?? statusSensorPosicao.Posicao, statusSensorPosicao.Posicao);
        StatusControlador = StatusControladorEditavel = new StatusControlador(
            CoarseSolribexEpochDateTime.FromDateTime(statusSensorPosicao.DataHora.ToLocalDateTime()), statusSensorPosicao, Ligado,
            new SquareMetre(area), segundos > 0 ? giro / segundos : 0, SensoresSecaoEditavel.Select(_ => new StatusSecao(Ligado)).ToList());
        OnPropertyChanged(nameof(StatusControlador));

        await TrocouPosicao(cancellationToken).ConfigureAwait(false);
        await Controlando().ConfigureAwait(false);
        await ChecandoAlarmes().ConfigureAwait(false);
    }

    /// <summary>Host entry: the vehicle electronics were (or stopped being) configured.</summary>
    public Task AlterarConfiguracaoEletronica(bool configurado)
    {
        Configurado = configurado;
        return ConfiguracaoEletronicaControladorAlterada();
    }

    /// <summary>Host entry: stops controlling, tears the map down and saves the work session.</summary>
    public async Task Finalizar(CancellationToken cancellationToken = default)
    {
        await ControladorFinalizado(cancellationToken).ConfigureAwait(false);
        await FinalizarMapaEspecifico(cancellationToken).ConfigureAwait(false);
        if (SessaoDeTrabalho != null)
            await Bus.Send(new AlterarSessaoDeTrabalho(Solicitante, SessaoDeTrabalho), cancellationToken).ConfigureAwait(false);
    }

    protected virtual Task ControladorInicializado(CancellationToken cancellationToken) => Task.CompletedTask;
    protected virtual Task ControladorFinalizado(CancellationToken cancellationToken) => Task.CompletedTask;
    protected virtual Task Controlando() => Task.CompletedTask;
    protected virtual Task TrocouPosicao(CancellationToken cancellationToken) => Task.CompletedTask;
    protected virtual Task ChecandoAlarmes() => Task.CompletedTask;
    protected virtual Task ConfiguracaoEletronicaControladorAlterada() => Task.CompletedTask;
    protected virtual Task InicializarMapaEspecifico(IdentidadeMapa mapaIdentidade, CancellationToken cancellationToken) => Task.CompletedTask;
    protected virtual Task FinalizarMapaEspecifico(CancellationToken cancellationToken) => Task.CompletedTask;

    /// <summary>Registers the continuous layer that paints the given sensor.</summary>
    protected async Task TrocarLayerContinua(IdentidadeMapa mapaIdentidade, IdentidadeSensor identidadeSensor, CancellationToken cancellationToken)
    {
        LayerContinua = await Bus.Send(new CadastrarLayerImutavel(mapaIdentidade, identidadeSensor), cancellationToken).ConfigureAwait(false);
    }

    protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    protected void RaisePropertyChanged(string propertyName) => OnPropertyChanged(propertyName);
    protected void QuandoMudar([CallerMemberName] string? propertyName = null) => OnPropertyChanged(propertyName!);

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    // Each parameter read is a fresh copy, so the editable one is apart from the saved one.
    private async Task LerParametros(CancellationToken cancellationToken)
    {
        var consulta = new ObterParametroTipoAplicacao<TParametroTipoAplicacao>(Solicitante, Solicitante, IdentidadeTipoControlador);
        Parametros = Valor(await Bus.Send(consulta, cancellationToken).ConfigureAwait(false)) ?? new();
        ParametrosEditaveis = Valor(await Bus.Send(consulta, cancellationToken).ConfigureAwait(false)) ?? new();
    }

    private static TIndicadores Zerados(TIndicadores indicadores)
    {
        foreach (var propriedade in typeof(TIndicadores).GetProperties().Where(x => x.PropertyType == typeof(float?) && x.CanWrite))
            propriedade.SetValue(indicadores, 0f);
        return indicadores;
    }

    private static T? Valor<T, TAviso>(Result<T, TAviso> resultado) => resultado.TryGetValue(out var valor, out _) ? valor : default;
}
