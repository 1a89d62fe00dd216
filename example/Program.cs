// The start: a short host that does the shell's part. It builds the Bus with the back-end and map
// stand-ins, registers the module in the container, fills a device session, runs the light-bar
// settings screen and drives the guide controller along an AB line and a parallel pass.
using Microsoft.Extensions.DependencyInjection;
using Solribex.BackEnd;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.DependencyInversion;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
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

var bus = new Bus();
var backEnd = new BackEndSimulado(bus);
var mapa = new MapaSimulado(bus);

// Each shell service is registered as a single instance, so every type resolved from the container
// shares the same bus, dialogs, navigation and synchronization context.
var services = new ServiceCollection()
    .AddSingleton(bus)
    .AddSingleton(new SynchronizationContext())
    .AddSingleton(new MessageDialog())
    .AddSingleton(new NavigationController())
    .AddSingleton(new OpenShapeFileDialog());
// The module adds its types to the same collection, and it must do so before BuildServiceProvider,
// because the provider does not see registrations made after it is built.
new VeiculoControladorModeloApresentacaoContainerRegistration().Registrar(services);
// The using declaration disposes the provider, and the singletons it created, when the program
// ends.
using var container = services.BuildServiceProvider();

// The device session: a vehicle of two 6 m sections whose GPS sensor is not chosen yet, the
// implement, and an open work session of a job.
var dispositivo = new IdentidadeDispositivo();
// The session identity wraps the device identity, which is also the key the back-end files the
// vehicle and the implement under.
var sessao = new SessaoDoDispositivo(new IdentidadeSessaoDoDispositivo(dispositivo));
var eletronica = new IdentidadeEletronica();
var microcontrolador = new IdentidadeMicrocontrolador();
var trabalho = new Trabalho(new IdentidadeTrabalho());
var trabalhoPorAplicacao = new TrabalhoPorAplicacao(new IdentidadeTrabalhoPorAplicacao(), trabalho.Identidade);
backEnd.DefinirSessao(sessao);
// This maps the vehicle's electronics to the microcontroller, and the position sensor is attached
// to that microcontroller; the back-end lists a microcontroller's sensors only through this link.
backEnd.AdicionarMicrocontrolador(eletronica, microcontrolador);
backEnd.AdicionarSensor(microcontrolador, new SensorPosicao(new IdentidadeComponente(), new ConfiguracaoSensorPosicao(new KilometrePerHour(1.5f))));
backEnd.AdicionarVeiculo(new DispositivoControlando(new IdentidadeDispositivoControlando(dispositivo), eletronica,
    [new Secao(new Metre(6)), new Secao(new Metre(6))],
    new ComponenteTeorico(new IdentidadeComponenteTeorico()), new ComponenteTeorico(new IdentidadeComponenteTeorico(), new IdentidadeComponente())));
backEnd.AdicionarImplemento(new DispositivoAplicando(new IdentidadeDispositivoAplicando(dispositivo)));
backEnd.AdicionarTrabalho(trabalho);
backEnd.AdicionarTrabalhoPorAplicacao(trabalhoPorAplicacao);
// The work session ties the device session to the job's application record; the back-end answers
// it as the current work session for that device session while it is not finalized.
backEnd.AdicionarSessaoDeTrabalho(new SessaoDeTrabalho(new IdentidadeSessaoDeTrabalho(), sessao.Identidade, trabalhoPorAplicacao.Identidade));

var barraDeLuz = container.GetRequiredService<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>();
// The light-bar screen runs for the guide controller type, and its two distances are read back
// only after the run completes.
await barraDeLuz.Executar(IdentidadeTipoControladorNavegacao.NavegacaoGuia);
Console.WriteLine($"Barra de luz: {barraDeLuz.DistanciaEntrePontosBarraDeLuz} entre pontos, {barraDeLuz.DistanciaDeRealinhamento} de realinhamento");

var controlador = container.GetRequiredService<ControladorVeiculoGuia>();
// Reading the configuration needs the device session, and checking, auto-configuring and saving
// all work on what was read here.
await controlador.LerConfiguracao(sessao, CancellationToken.None);
var configurado = await controlador.ChecarConfiguracao();
// An invalid configuration is saved only if automatic configuration succeeded, and the printed
// state then reflects whether the save succeeded.
if (!configurado && await controlador.ConfigurarAutomaticamente())
    configurado = await controlador.SalvarConfiguracao();
Console.WriteLine($"Configuração: {(configurado ? "válida" : "inválida")}");

await controlador.Iniciar(mapa.NovoMapa());
controlador.Ligado = true;

// About 5.5 m a fix, one fix a second: north along one line, then south 12 m to the east.
var inicio = DateTime.UtcNow;
// The counter is shared by every Dirigir call, so timestamps keep rising one second per fix across
// both passes instead of restarting at inicio.
var segundos = 0;
// Each fix moves the latitude by passo degrees from latitudeInicial, with longitude fixed, and
// sets both heading and yaw to rumo at 20 km/h.
async Task Dirigir(double longitude, double latitudeInicial, double passo, double rumo, int fixes)
{
    for (int i = 0; i < fixes; i++)
    {
        await controlador.AtualizarPosicao(new StatusSensorPosicao
        {
            Posicao = new Position2D(new ArcDegree(latitudeInicial + i * passo), new ArcDegree(longitude)),
            Heading = new ArcDegree(rumo),
            Yaw = new ArcDegree(rumo),
            Velocidade = new KilometrePerHour(20f),
            DataHora = SolribexEpochDateTime.FromDateTime(inicio.AddSeconds(segundos++)),
        });
    }
}

// The straight type must be chosen before A is marked, so marking B builds the line from A and B
// alone, without recorded curve points.
controlador.ControlLinhas.MenuTipoLinhaSelecionado = TipoLinha.Reta;
// A single fix at latitude -15.8 gives the position that A is marked at.
await Dirigir(-47.9, -15.8, 0.00005, 0, 1);
await controlador.MarcarPontoA();
// The 20 fixes continue the same step, and the last one is at -15.79995 + 19 × 0.00005 = -15.799,
// where B is marked.
await Dirigir(-47.9, -15.79995, 0.00005, 0, 20);
await controlador.MarcarPontoB();
// The return pass starts level with B and steps south with heading 180; the longitude offset of
// 0.000112° is about 0.000112 × 111 320 × cos 15.8° ≈ 12 m east of the AB line.
await Dirigir(-47.899888, -15.799, -0.00005, 180, 15);

Console.WriteLine($"Linha {controlador.ControlLinhas.LineNumber}, distância à linha {controlador.ControlLinhas.DistanceToSelectedLine:F2} m");
Console.WriteLine($"Área trabalhada {controlador.Indicadores.AreaTrabalhada:F4} ha, rendimento operacional {controlador.Indicadores.RendimentoOperacional:F2} ha/h");

await controlador.Finalizar();
Console.WriteLine("Controlador finalizado");
