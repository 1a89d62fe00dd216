/*
 * Exercises the navigation guide controller in a simulated scenario. Each test builds a Cenario
 * and, where needed, saves configuration through a separately resolved controller before starting
 * the guide. It then feeds GPS fixes and asserts on the simulated map, the back-end records and
 * the controller's indicators. Start-up tests check the layer set, the line spacing taken from the
 * over-application buffer, minimum speeds and totals taken from other sessions. Later tests cover
 * per-fix indicators, electronic-configuration alarms, finishing and restarting, and map views.
 * The timer-driven alarm classes share the polling, alarm-lookup and popup helpers defined in
 * ControladorTests.
 */
using System.Collections.Concurrent;
using Solribex.BackEnd;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Presentation.View;
using Xunit;
using Alarme = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Alarmes.FabricaIdentidadeAlarmeNavegacao;
using Indicador = Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores.FabricaIdentidadeIndicadorNavegacao;

namespace Testes;

/// <summary>The guide controller's start, fixes, electronic configuration, stop and map views.</summary>
public class ControladorTests
{
    [Fact]
    public async Task Iniciar_CamadaContinuaEspacamentoVelocidadeMinimaETotaisDaTela()
    {
        using var c = new Cenario();
        // An open session from another terminal contributes 2 to the screen's worked area, while
        // the controller's own count starts from zero.
        c.BackEnd.AdicionarSessaoDeTrabalho(OutraSessao(c, false, (Indicador.AreaTrabalhada, 2)));

        // The buffer is saved before the guide starts, so the spacing and speeds asserted below
        // come from the saved configuration.
        var g = await IniciarComBuffer(c, 100);

        // Exactly one immutable layer may exist: the continuous one, bound to the only map and to
        // the line-distance sensor.
        var (id, camada) = Assert.Single(c.Mapa.LayersImutaveis);
        Assert.Equal(g.LayerContinua, id);
        Assert.Equal(Assert.Single(c.Mapa.Mapas).Key, camada.Mapa);
        Assert.Equal(FabricaIdentidadeSensorNavegacao.DistanciaLinha, camada.Sensor);
        Assert.Equal(new Color(150, 118, 253, 158), camada.Legenda!.GetColor(0));
        Assert.Equal(11.5f, g.ControlLinhas.DistanciaEntreLinhas); // 12 m of sections - 100 / 200
        // The same minimum speed must reach the vehicle and both the line and border controls.
        Assert.Equal(1.5f, g.VelocidadeMinimaVeiculoGps.Value);
        Assert.Equal(1.5f, g.ControlLinhas.VelocidadeMinima.Value);
        Assert.Equal(1.5f, g.ControlBordadura.VelocidadeMinima.Value);
        Assert.Equal(2f, g.IndicadoresParaTela.AreaTrabalhada);
    }

    [Fact]
    public async Task Iniciar_EspacamentoFicaEntreUmDecimoEATodaALargura()
    {
        // Worked clamps: a buffer of −400 would give 12 + 2 = 14 m, which is held at the 12 m full
        // width. A buffer of 10 000 would give 12 − 50 = −38 m, which is held at 1.2 m, a tenth of
        // the width.
        using (var c = new Cenario())
            Assert.Equal(12f, (await IniciarComBuffer(c, -400)).ControlLinhas.DistanciaEntreLinhas);
        using (var c = new Cenario())
            Assert.Equal(1.2f, (await IniciarComBuffer(c, 10_000)).ControlLinhas.DistanciaEntreLinhas);
    }

    [Fact]
    public async Task Iniciar_VelocidadeMinimaDoSensorPrecisoOuMantidaSemSensor()
    {
        using (var c = new Cenario(sensorEscolhido: false))
        {
            // A precise position sensor configured with 3 km/h is added and chosen as the
            // vehicle's position component, then saved so that the start finds it.
            var preciso = new SensorPosicaoPreciso(new IdentidadeComponente(), new ConfiguracaoSensorPosicao(new KilometrePerHour(3)));
            c.BackEnd.AdicionarSensor(c.Microcontrolador, preciso);
            var configuracao = c.Resolver<ControladorVeiculoGuia>();
            await configuracao.LerConfiguracao(c.Sessao, CancellationToken.None);
            configuracao.DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = preciso.Identidade;
            Assert.True(await configuracao.SalvarConfiguracao());

            var g = await c.IniciarGuia();

            // The sensor's 3 km/h replaces the minimum speed in all three places.
            Assert.Equal(3f, g.VelocidadeMinimaVeiculoGps.Value);
            Assert.Equal(3f, g.ControlLinhas.VelocidadeMinima.Value);
            Assert.Equal(3f, g.ControlBordadura.VelocidadeMinima.Value);
        }

        // No sensor chosen: neither query answers and the 1 km/h default stays.
        using (var c = new Cenario(sensorEscolhido: false))
            Assert.Equal(1f, (await c.IniciarGuia()).VelocidadeMinimaVeiculoGps.Value);
    }

    [Fact]
    public async Task Iniciar_TotaisSomamAsOutrasSessoesAbertasEHerdamOContorno()
    {
        using var c = new Cenario();
        // The current session's own stored figures and a finished session's are left out.
        c.SessaoDeTrabalho.ColecaoValorIndicador = Colecao((Indicador.AreaTrabalhada, 1000));
        // Sent over the bus so that the back end holds the current session with that stored value.
        await c.Bus.Send(new AlterarSessaoDeTrabalho(c.Dispositivo, c.SessaoDeTrabalho));
        c.BackEnd.AdicionarSessaoDeTrabalho(OutraSessao(c, false,
            (Indicador.AreaContorno, 5), (Indicador.DistanciaPercorrida, 100), (Indicador.TempoTrabalhado, 60), (Indicador.AreaTrabalhada, 1)));
        c.BackEnd.AdicionarSessaoDeTrabalho(OutraSessao(c, false,
            (Indicador.AreaContorno, 7), (Indicador.DistanciaPercorrida, 50), (Indicador.AreaTrabalhada, 2), (Indicador.AreaEfetiva, 1.5f)));
        // This session is finalized, so its 100 and 9 must both be ignored.
        c.BackEnd.AdicionarSessaoDeTrabalho(OutraSessao(c, true, (Indicador.AreaTrabalhada, 100), (Indicador.AreaContorno, 9)));

        var g = await c.IniciarGuia();

        var tela = g.IndicadoresParaTela;
        // Worked sums of the two open sessions: area 1 + 2 = 3 and distance 100 + 50 = 150. Time
        // 60 comes from the first session only, and effective area 1.5 from the second only.
        Assert.Equal((3f, 150f, 60f, 1.5f), (tela.AreaTrabalhada, tela.DistanciaPercorrida, tela.TempoTrabalhado, tela.AreaEfetiva));
        Assert.Equal(7f, g.Indicadores.AreaContorno); // the last session that has it, not a sum
        Assert.Equal(7f, tela.AreaContorno);
        // The controller's own indicators start at zero; the summed totals live only in the screen
        // view.
        Assert.Equal(0f, g.Indicadores.AreaTrabalhada);
    }

    [Fact]
    public async Task Fix_SensoresDasSecoesAreaTemposERendimentos()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var s = g.SessaoDeTrabalho;
        (s.TempoTrabalhado, s.TempoTransladoDuranteTrabalho, s.TempoParadoDuranteTrabalho) = (new(1800), new(600), new(200));
        s.TempoParadoAntesTrabalho = s.TempoParadoDepoisTrabalho = s.TempoTransladoAntesTrabalho = s.TempoTransladoDepoisTrabalho = new(100);

        // Two fixes 10 m apart; the second carries heading 30 and speed 8, which reach every
        // section's editable sensors and the vehicle sensors.
        await c.Fix(g, 0, 0);
        await c.Fix(g, 10, 0, rumo: 30, velocidade: 8);

        Assert.Equal(2, g.SensoresSecaoEditavel.Count);
        Assert.All(g.SensoresSecaoEditavel, x => Assert.Equal((8f, 30f), (x.Velocidade, x.VelocidadeAngular)));
        Assert.Equal((8f, 30f), (g.Sensores.Velocidade.Value, g.Sensores.VelocidadeAngular.Value));
        var i = g.Indicadores;
        var area = i.AreaTrabalhada!.Value;
        Assert.Equal(0.012, area, 0.0001); // 10 m × 12 m, in hectares
        // Worked: transit 1800 + 600 = 2400, productive 2400 + 200 = 2600, and unproductive the
        // four 100 s periods, 400.
        Assert.Equal((1800f, 2400f, 2600f, 400f), (i.TempoTrabalhado, i.TempoTranslado, i.TempoProdutivo, i.TempoImprodutivo));
        // Each yield is area × 3600 over its time: 3600/1800 = 2, 3600/2400 = 1.5, 3600/2600, and
        // 3600/(2600 + 400) = 1.2.
        Assert.Equal(area * 2, i.RendimentoTrabalhado!.Value, 1e-6);
        Assert.Equal(area * 1.5f, i.RendimentoOperacional!.Value, 1e-6);
        Assert.Equal(area * 3600 / 2600, i.RendimentoGerencial!.Value, 1e-6);
        Assert.Equal(area * 1.2f, i.RendimentoGlobal!.Value, 1e-6);
    }

    [Fact]
    public async Task Fix_AreaEAmostrasSoLigadoERendimentoZeroSemTempo()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);
        await c.Fix(g, 10, 0);
        var area = g.Indicadores.AreaTrabalhada;

        Assert.True(area > 0);
        Assert.Equal(4, g.SensoresEditavelLinha.Valores.Count); // one sample per section and fix
        var i = g.Indicadores;
        // With no times set, each yield comes out as zero.
        Assert.Equal((0f, 0f, 0f, 0f), (i.RendimentoTrabalhado, i.RendimentoOperacional, i.RendimentoGerencial, i.RendimentoGlobal));

        // Once switched off, neither area nor samples grow, but the new speed is still reported,
        // flagged with a false status.
        g.Ligado = false;
        await c.Fix(g, 20, 0, velocidade: 12);

        Assert.Equal(area, g.Indicadores.AreaTrabalhada);
        Assert.Equal(4, g.SensoresEditavelLinha.Valores.Count);
        Assert.Equal(12f, g.Sensores.Velocidade.Value);
        Assert.False(g.Sensores.Velocidade.Status);
    }

    [Fact]
    public async Task ConfiguracaoEletronica_PerdaAbreAlarmeEReconfigurarFecha()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);

        // Losing the electronic configuration opens a pilot-communication alarm on the current
        // session with value and duration both zero.
        await g.AlterarConfiguracaoEletronica(false);

        var aberto = Assert.Single(c.BackEnd.Apontamentos);
        Assert.Equal(Alarme.PilotoSemComunicacao, aberto.Identidade.IdentidadeAlarme);
        Assert.Equal(c.SessaoDeTrabalho.Identidade, aberto.IdentidadeSessaoDeTrabalho);
        Assert.Equal((0f, 0f), (aberto.Valor, aberto.Duracao.Value));

        // One more fix comes before reconfiguring; the closed record then shows a duration of 1,
        // and the controller's open-alarm list empties.
        await c.Fix(g, 1, 0);
        await g.AlterarConfiguracaoEletronica(true);

        Assert.Equal(1f, Assert.Single(c.BackEnd.Apontamentos).Duracao.Value);
        Assert.Empty(g.ApontamentosAlarmeResumido);
    }

    [Fact]
    public async Task ConfiguracaoEletronica_RepeticaoContaEConfigurarSemAlarmeNaoEErroDoPiloto()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);

        await g.AlterarConfiguracaoEletronica(false);
        // A second loss while the alarm is open counts on the same record's value instead of
        // opening another record.
        await g.AlterarConfiguracaoEletronica(false);

        Assert.Equal(1f, Apontamento(c, Alarme.PilotoSemComunicacao)!.Valor);

        // Two successful configurations close the alarm without storing any pilot-error record.
        await g.AlterarConfiguracaoEletronica(true);
        await g.AlterarConfiguracaoEletronica(true);

        Assert.Null(Apontamento(c, Alarme.ErroPiloto)); // only a failed save is a pilot error

        await c.Fix(g, 1, 0);
        await g.AlterarConfiguracaoEletronica(false); // the closed alarm stays closed: a new one opens

        Assert.Equal(2, c.BackEnd.Apontamentos.Count(a => a.Identidade.IdentidadeAlarme == Alarme.PilotoSemComunicacao));
    }

    [Fact]
    public async Task Finalizar_GuardaIndicadoresNaSessaoETiraAsCamadas()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);
        await c.Fix(g, 10, 0);
        // The checkpoint and realignment before finishing set up the restart check at the end of
        // this test.
        await g.MarcarCheckpoint();
        await g.RealinharPorCheckpoint();
        var camadas = c.Mapa.Layers.Count;

        // Finishing writes the controller's indicators into the stored session, removes every map
        // layer and clears the initialized flag.
        await g.Finalizar();

        var sessao = Assert.Single(c.BackEnd.SessoesDeTrabalho);
        var area = Assert.Single(sessao.ColecaoValorIndicador.ListaIndicadores, v => v.Identidade == Indicador.AreaTrabalhada).Valor;
        Assert.True(area > 0);
        Assert.Equal(g.Indicadores.AreaTrabalhada, area);
        Assert.Empty(c.Mapa.Layers);
        Assert.False(g.ControladorInitialized);

        await g.Iniciar(c.Mapa.NovoMapa()); // started again: every control registers its layers anew
        Assert.Equal(camadas, c.Mapa.Layers.Count);
        // The origin is captured after the restart so that the realignment below can be shown to
        // move it again.
        var origem = c.Mapa.UltimaOrigemCarro;
        await g.MarcarCheckpoint(); // the new first checkpoint realigns too
        await g.RealinharPorCheckpoint();
        Assert.NotSame(origem, c.Mapa.UltimaOrigemCarro);
    }

    [Fact]
    public async Task Vistas_AereaChegaAoMapaEPerspectivaIgnoradaNaAerea()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var mapa = Assert.Single(c.Mapa.Mapas).Key;

        await g.SetPerspectiveView(); // on at start: off, then on again
        await g.SetPerspectiveView();
        // After off-then-on, the map's record for this map is (false, true).
        Assert.Equal(new MapaSimulado.Vistas(false, true), c.Mapa.Mapas[mapa]);

        // With aerial mode on, the perspective call that follows leaves both flags true.
        await g.SetAerialView();
        await g.SetPerspectiveView();
        Assert.True(g.AerialViewMode);
        Assert.Equal(new MapaSimulado.Vistas(true, true), c.Mapa.Mapas[mapa]);

        // With aerial mode off again, the next perspective call takes effect and clears the second
        // flag.
        await g.SetAerialView();
        await g.SetPerspectiveView();
        Assert.Equal(new MapaSimulado.Vistas(false, false), c.Mapa.Mapas[mapa]);
    }

    /// <summary>Polls until the condition holds (the alarm timer ticks every 2 s).</summary>
    internal static async Task Esperar(Func<bool> condicao, int segundos = 5)
    {
        // The condition is checked before each 50 ms delay, and the loop stops at the deadline.
        // The final assertion turns a timeout into a test failure instead of a silent return.
        for (var fim = DateTime.UtcNow.AddSeconds(segundos); !condicao() && DateTime.UtcNow < fim;)
            await Task.Delay(50);
        Assert.True(condicao());
    }

    /// <summary>The last stored record of that alarm.</summary>
    internal static ApontamentoAlarmeResumido? Apontamento(Cenario c, IdentidadeAlarme alarme) =>
        c.BackEnd.Apontamentos.LastOrDefault(a => a.Identidade.IdentidadeAlarme == alarme);

    /// <summary>Collects the alarm popups the controller raises (from the timer's thread).</summary>
    internal static ConcurrentQueue<ApontamentoAlarmeResumido> Popups(ControladorVeiculoGuia g)
    {
        var popups = new ConcurrentQueue<ApontamentoAlarmeResumido>();
        // The handler is added at call time, so popups raised before Popups is called are not
        // captured.
        g.ShowPopupAlarmeResumido += popups.Enqueue;
        return popups;
    }

    private static async Task<ControladorVeiculoGuia> IniciarComBuffer(Cenario c, float buffer)
    {
        // A separately resolved controller reads, edits and saves the configuration; the guide
        // started afterwards reads the saved buffer.
        var configuracao = c.Resolver<ControladorVeiculoGuia>();
        await configuracao.LerConfiguracao(c.Sessao, CancellationToken.None);
        configuracao.ParametrosEditaveis.BufferDeSobreAplicacao = buffer;
        Assert.True(await configuracao.SalvarConfiguracao());
        return await c.IniciarGuia();
    }

    /// <summary>Another work session of the same job, opened on another terminal.</summary>
    private static SessaoDeTrabalho OutraSessao(Cenario c, bool finalizada, params (IdentidadeIndicador, float)[] valores) =>
        new(new IdentidadeSessaoDeTrabalho(), new IdentidadeSessaoDoDispositivo(new IdentidadeDispositivo()), c.TrabalhoPorAplicacao.Identidade)
        {
            Finalizada = finalizada,
            ColecaoValorIndicador = Colecao(valores),
        };

    private static ColecaoValorIndicador Colecao(params (IdentidadeIndicador Id, float Valor)[] valores) =>
        new(valores.Select(v => new ValorIndicador(v.Id, v.Valor)));
}

// The alarm tests wait for the controller's 2-s timer; each sits in its own class so they run side by side.

public class ControladorAlarmePerdaSinalTests
{
    [Fact]
    public async Task PerdaDeSinal_AbreSemFixHaMaisDe4sDesligaEFechaNoFixSeguinte()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        // Completing this source is how the test sees the controller switch itself off, through
        // the status command replaced on the next line.
        var desligado = new TaskCompletionSource();
        g.ComandoAlterarStatusControlador = new SynchronizedCommand(() => Task.FromResult(desligado.TrySetResult()));
        var popups = ControladorTests.Popups(g);
        await c.Fix(g, 0, 0);

        // The wait allows up to 9 s for the silence after the single fix to open the alarm and
        // switch the controller off.
        await desligado.Task.WaitAsync(TimeSpan.FromSeconds(9)); // switched off after opening

        var aberto = Assert.Single(c.BackEnd.Apontamentos);
        Assert.Equal(Alarme.PerdaSinalGps, aberto.Identidade.IdentidadeAlarme);
        Assert.Equal(0f, aberto.Duracao.Value);

        // One more fix closes the record with duration 1; the two popups are its opening and its
        // closing.
        await c.Fix(g, 1, 0);
        await ControladorTests.Esperar(() => popups.Count == 2);

        Assert.Equal(1f, Assert.Single(c.BackEnd.Apontamentos).Duracao.Value);
        Assert.All(popups, p => Assert.Equal(Alarme.PerdaSinalGps, p.Identidade.IdentidadeAlarme));
    }
}

public class ControladorAlarmeVelocidadeTests
{
    [Fact]
    public async Task Velocidade_AcimaDaMaximaEAbaixoDaMinimaAbremEFecham()
    {
        using var c = new Cenario();
        // An implement carrying speed goals of 20 maximum and 5 minimum, read by the guide at
        // start.
        c.BackEnd.AdicionarImplemento(new DispositivoAplicando(new IdentidadeDispositivoAplicando(c.Dispositivo))
        {
            ColecaoMetaSensor = ServicoSensorNavegacao.ObterColecao(new MetasSensorNavegacao { Velocidade = new MetaSensor { Maximo = 20, Minimo = 5 } }),
        });
        var g = await c.IniciarGuia();
        var popups = ControladorTests.Popups(g);
        // This handler is subscribed after the queue's, so it throws right after the first popup
        // is queued. The later asserts show that the next alarms still arrive.
        g.ShowPopupAlarmeResumido += _ => { if (popups.Count == 1) throw new InvalidOperationException(); }; // later ticks still check

        await c.Fix(g, 0, 0, velocidade: 30);
        await ControladorTests.Esperar(() => popups.Count == 1);
        Assert.Equal(30f, ControladorTests.Apontamento(c, Alarme.VelocidadeMaxima)!.Valor);

        // Speed 2 is under the minimum of 5, so popup 2 closes the maximum and popup 3 opens the
        // minimum.
        await c.Fix(g, 1, 0, velocidade: 2); // closes the maximum, opens the minimum
        await ControladorTests.Esperar(() => popups.Count == 3);
        Assert.Equal(1f, ControladorTests.Apontamento(c, Alarme.VelocidadeMaxima)!.Duracao.Value);
        Assert.Equal(2f, ControladorTests.Apontamento(c, Alarme.VelocidadeMinima)!.Valor);

        // Speed 10 lies within the goals: popup 4 closes the minimum, leaving exactly two records,
        // one per alarm.
        await c.Fix(g, 2, 0, velocidade: 10);
        await ControladorTests.Esperar(() => popups.Count == 4);
        Assert.Equal(1f, ControladorTests.Apontamento(c, Alarme.VelocidadeMinima)!.Duracao.Value);
        Assert.Equal(2, c.BackEnd.Apontamentos.Count);
    }
}

public class ControladorAlarmeLinhaTests
{
    [Fact]
    public async Task DistanciaALinha_AlemDaMetaAbreEVoltarALinhaFecha()
    {
        using var c = new Cenario();
        c.BackEnd.AdicionarImplemento(new DispositivoAplicando(new IdentidadeDispositivoAplicando(c.Dispositivo))
        {
            ColecaoMetaSensor = ServicoSensorNavegacao.ObterColecao(new MetasSensorNavegacao { DistanciaLinha = new MetaSensor { Maximo = 2 } }),
        });
        var g = await c.IniciarGuia();
        // Straight-line mode is chosen before points A and B are marked.
        g.ControlLinhas.MenuTipoLinhaSelecionado = TipoLinha.Reta;
        await c.Fix(g, 0, 0);
        await g.MarcarPontoA();
        await c.Dirigir(g, 5, 0, 5, 10);
        await g.MarcarPontoB();
        var popups = ControladorTests.Popups(g);

        // The fix at (55, 3) lies 3 m beside the line, past the 2 m goal; the stored value's sign
        // is not checked.
        await c.Fix(g, 55, 3);
        await ControladorTests.Esperar(() => popups.Count == 1);
        var aberto = ControladorTests.Apontamento(c, Alarme.DesvioLinhaForaMeta)!;
        Assert.Equal(3, Math.Abs(aberto.Valor), 0.05);

        await c.Fix(g, 60, 1.5); // under 95 % of the 2-m goal
        await ControladorTests.Esperar(() => popups.Count == 2);
        Assert.Equal(1f, ControladorTests.Apontamento(c, Alarme.DesvioLinhaForaMeta)!.Duracao.Value);
        // Returning to the line closes the same record rather than adding a second one.
        Assert.Single(c.BackEnd.Apontamentos, a => a.Identidade.IdentidadeAlarme == Alarme.DesvioLinhaForaMeta);
    }
}
