/*
 * Builds one test's world and lets tests drive the guide controller with GPS fixes. The
 * constructor puts the Bus, a synchronization context, dialogs and the navigation controller into
 * a service collection, adds the module's registration and builds the container. It then loads the
 * simulated back-end with the device session, electronics, sensor, vehicle, implement, job and
 * work session. Tests call IniciarGuia for a running controller, then feed it positions in metres
 * through Fix or Dirigir, which turn them into degrees near the origin.
 */
using Microsoft.Extensions.DependencyInjection;
using Solribex.BackEnd;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.DependencyInversion;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.TimeDate;
using Solribex.Presentation.View;

namespace Testes;

/// <summary>
/// The host's part for one test: the Bus with the back-end and map stand-ins, the container with
/// the module's registration, and a device session with a vehicle of two 6 m sections, its GPS
/// position sensor (minimum speed 1.5 km/h, chosen in the vehicle unless told otherwise), an
/// implement, a job and an open work session.
/// </summary>
public sealed class Cenario : IDisposable
{
    /// <summary>Origin of the test field; 1 m north/east in degrees near it.</summary>
    public const double Latitude = -15.8, Longitude = -47.9, GrauPorMetroNorte = 1 / 110_775.0, GrauPorMetroLeste = 1 / 107_128.0;

    /// <summary>
    /// Time of the first fix; each later fix is a whole number of seconds after it.
    /// </summary>
    private readonly DateTime inicio = new(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Raised after each Fix, so fixes come at inicio+0 s, +1 s, +2 s and so on, whichever
    /// controller receives them.
    /// </summary>
    private int segundos;

    public Cenario(bool sensorEscolhido = true)
    {
        // Bus, Navegacao and DialogoShape are property initializers, which run before this body,
        // so the container holds the same instances the tests read.
        var services = new ServiceCollection()
            .AddSingleton(Bus)
            .AddSingleton(new SynchronizationContext())
            .AddSingleton(new MessageDialog())
            .AddSingleton(Navegacao)
            .AddSingleton(DialogoShape);
        // Must come before BuildServiceProvider; the built provider does not see later
        // registrations.
        new VeiculoControladorModeloApresentacaoContainerRegistration().Registrar(services);
        Container = services.BuildServiceProvider();

        // Reading BackEnd here creates it on the Bus already registered above.
        BackEnd.DefinirSessao(Sessao);
        BackEnd.AdicionarMicrocontrolador(Eletronica, Microcontrolador);
        BackEnd.AdicionarSensor(Microcontrolador, Sensor);
        // The first component points at the sensor only when sensorEscolhido is set; otherwise it
        // has null. The second gets a fresh component identity not given to the back-end.
        BackEnd.AdicionarVeiculo(new DispositivoControlando(new IdentidadeDispositivoControlando(Dispositivo), Eletronica,
            [new Secao(new Metre(6)), new Secao(new Metre(6))],
            new ComponenteTeorico(new IdentidadeComponenteTeorico(), sensorEscolhido ? Sensor.Identidade : null),
            new ComponenteTeorico(new IdentidadeComponenteTeorico(), new IdentidadeComponente())));
        BackEnd.AdicionarImplemento(new DispositivoAplicando(new IdentidadeDispositivoAplicando(Dispositivo)));
        // Uses the job identity held by TrabalhoPorAplicacao, so the job and its per-application
        // entry share one id.
        BackEnd.AdicionarTrabalho(new Trabalho(TrabalhoPorAplicacao.IdentidadeTrabalho));
        BackEnd.AdicionarTrabalhoPorAplicacao(TrabalhoPorAplicacao);
        // The work session ties the device session to TrabalhoPorAplicacao through their
        // identities.
        BackEnd.AdicionarSessaoDeTrabalho(SessaoDeTrabalho);
    }

    public Bus Bus { get; } = new();
    /// <summary>
    /// The field keyword keeps the first instance, so every read returns one back-end on this Bus.
    /// </summary>
    public BackEndSimulado BackEnd => field ??= new BackEndSimulado(Bus);
    /// <summary>
    /// Made on first read, usually in IniciarGuia, on the same Bus.
    /// </summary>
    public MapaSimulado Mapa => field ??= new MapaSimulado(Bus);
    public ServiceProvider Container { get; }
    public NavigationController Navegacao { get; } = new();
    public OpenShapeFileDialog DialogoShape { get; } = new();
    public IdentidadeDispositivo Dispositivo { get; } = new();
    /// <summary>
    /// Lazy and then fixed, so SessaoDeTrabalho and the back-end see the same session.
    /// </summary>
    public SessaoDoDispositivo Sessao => field ??= new SessaoDoDispositivo(new IdentidadeSessaoDoDispositivo(Dispositivo));
    public IdentidadeEletronica Eletronica { get; } = new();
    public IdentidadeMicrocontrolador Microcontrolador { get; } = new();
    public SensorPosicao Sensor { get; } = new(new IdentidadeComponente(), new ConfiguracaoSensorPosicao(new KilometrePerHour(1.5f)));
    public TrabalhoPorAplicacao TrabalhoPorAplicacao { get; } = new(new IdentidadeTrabalhoPorAplicacao(), new IdentidadeTrabalho());
    public SessaoDeTrabalho SessaoDeTrabalho => field ??= new SessaoDeTrabalho(new IdentidadeSessaoDeTrabalho(), Sessao.Identidade, TrabalhoPorAplicacao.Identidade);

    /// <summary>
    /// GetRequiredService throws when T has no registration.
    /// </summary>
    public T Resolver<T>() where T : notnull => Container.GetRequiredService<T>();

    /// <summary>The guide controller from the container, read, started on a new map and switched on.</summary>
    public async Task<ControladorVeiculoGuia> IniciarGuia()
    {
        var controlador = Resolver<ControladorVeiculoGuia>();
        // The configuration is read before the map is started.
        await controlador.LerConfiguracao(Sessao, CancellationToken.None);
        await controlador.Iniciar(Mapa.NovoMapa());
        // Switched on only after Iniciar has finished.
        controlador.Ligado = true;
        return controlador;
    }

    /// <summary>The position <paramref name="norte"/> and <paramref name="leste"/> metres from the origin.</summary>
    public static Position2D Posicao(double norte, double leste) =>
        new(new ArcDegree(Latitude + norte * GrauPorMetroNorte), new ArcDegree(Longitude + leste * GrauPorMetroLeste));

    /// <summary>One fix a second at that place, heading and speed.</summary>
    public Task Fix(ControladorVeiculoGuia controlador, double norte, double leste, double rumo = 0, float velocidade = 10) =>
        controlador.AtualizarPosicao(new StatusSensorPosicao
        {
            Posicao = Posicao(norte, leste),
            Heading = new ArcDegree(rumo),
            Yaw = new ArcDegree(rumo),
            Velocidade = new KilometrePerHour(velocidade),
            DataHora = SolribexEpochDateTime.FromDateTime(inicio.AddSeconds(segundos++)),
        });

    /// <summary>Fixes every <paramref name="passo"/> metres north (negative: south) along one easting.</summary>
    public async Task Dirigir(ControladorVeiculoGuia controlador, double norteInicial, double leste, double passo, int fixes)
    {
        // Heading is 0 for a northward step and 180 for a southward one; norteInicial 0, passo -5
        // and fixes 3 give norte 0, -5 and -10, all at heading 180.
        for (int i = 0; i < fixes; i++)
            await Fix(controlador, norteInicial + i * passo, leste, passo >= 0 ? 0 : 180);
    }

    /// <summary>
    /// Only the container is disposed; Bus, BackEnd and Mapa are left as they are.
    /// </summary>
    public void Dispose() => Container.Dispose();
}
