/*
 * Exercises the navigation controller factory, the configuration check and automatic sensor choice
 * of the three controller types, and the light-bar, GPS and general settings screens. Each test
 * builds its own Cenario, whose bus, back end, session and container the objects under test are
 * wired to, and disposes it at the end. Controllers must read the scenario's session with
 * LerConfiguracao before any check, setup or save. Screens must be opened with Executar before
 * their properties are read or edited. The private helpers store guide parameters through a guide
 * controller, fetch what the back end holds for the scenario's device, and await a save command to
 * completion, so assertions look at stored values rather than only at screen state.
 */
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloGuia;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Presentation.View;
using Xunit;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador.IdentidadeTipoControladorNavegacao;

namespace Testes;

/// <summary>The controller factory, the configuration checks and the three settings screens.</summary>
public class ConfiguracaoTests
{
    /// <summary>
    /// The order is guide, electric pilot, hydraulic pilot; the factory test pairs each index with
    /// the identity at the same index, so both arrays must keep the same order.
    /// </summary>
    private static readonly Type[] TiposControlador =
        [typeof(ControladorVeiculoGuia), typeof(ControladorVeiculoPilotoEletrico), typeof(ControladorVeiculoPilotoHidraulico)];

    [Fact]
    public async Task FabricaCriaOsTresControladoresERecusaTipoDesconhecido()
    {
        using var c = new Cenario();
        // The factory gets the scenario's bus and shape dialog, a new MessageDialog and a fresh
        // SynchronizationContext.
        var fabrica = new FabricaControladorVeiculo(c.Bus, new MessageDialog(), c.DialogoShape, new SynchronizationContext());
        IdentidadeTipoControladorNavegacao[] tipos = [NavegacaoGuia, NavegacaoPilotoEletrico, NavegacaoPilotoHidraulico];
        for (int i = 0; i < tipos.Length; i++)
        {
            // Each controller the factory builds must read the default scenario's session and pass
            // the check without any extra setup.
            var controlador = fabrica.Criar(tipos[i]);
            Assert.IsType(TiposControlador[i], controlador);
            await controlador.LerConfiguracao(c.Sessao, default);
            Assert.True(await controlador.ChecarConfiguracao());
        }

        // Two calls with the same identity must give two instances, not a cached one.
        Assert.NotSame(fabrica.Criar(NavegacaoGuia), fabrica.Criar(NavegacaoGuia));
        // Any identity other than the three navigation types, here MaquinaAgricolaHibridaGuia,
        // makes the factory throw ArgumentException.
        Assert.Throws<ArgumentException>(() => fabrica.Criar(MaquinaAgricolaHibridaGuia));
    }

    [Fact]
    public async Task ChecarConfiguracaoAceitaSensorPrecisoERecusaSemSensorOuSemSegundoComponente()
    {
        foreach (var tipo in TiposControlador)
        {
            // A new scenario per controller type, so the sensors added in one pass don't reach the
            // next.
            using var c = new Cenario();
            // A precise sensor registered on the scenario's own microcontroller, beside the
            // scenario's plain sensor.
            var preciso = new SensorPosicaoPreciso(new IdentidadeComponente(), Configuracao());
            c.BackEnd.AdicionarSensor(c.Microcontrolador, preciso);
            var controlador = await Ler(c, tipo);
            var slot = controlador.DispositivoControlando.ComponenteTeoricoSensorPosicao;

            // Pointing the slot at the precise sensor passes; an identity that no registered
            // sensor has, or no identity at all, fails.
            slot.IdentidadeComponente = preciso.Identidade;
            Assert.True(await controlador.ChecarConfiguracao());
            slot.IdentidadeComponente = new IdentidadeComponente();
            Assert.False(await controlador.ChecarConfiguracao());
            slot.IdentidadeComponente = null;
            Assert.False(await controlador.ChecarConfiguracao());

            // With the scenario's plain sensor back in the slot, clearing ComponenteTeorico1 makes
            // the check fail, and setting Mock lets it pass again.
            slot.IdentidadeComponente = c.Sensor.Identidade;
            controlador.DispositivoControlando.ComponenteTeorico1.IdentidadeComponente = null;
            Assert.False(await controlador.ChecarConfiguracao());
            controlador.Mock = true;
            Assert.True(await controlador.ChecarConfiguracao());

            // A session whose device has no vehicle.
            await controlador.LerConfiguracao(new SessaoDoDispositivo(), default);
            // Mock is still true here, yet re-reading from a session without a vehicle makes the
            // check fail.
            Assert.False(await controlador.ChecarConfiguracao());
        }
    }

    [Fact]
    public async Task ConfigurarAutomaticamenteEscolheOSensorEOSalvamentoGuardaNoVeiculo()
    {
        // With sensorEscolhido false the vehicle's sensor slot starts unset, so the first check
        // fails.
        using var c = new Cenario(sensorEscolhido: false);
        var controlador = c.Resolver<ControladorVeiculoGuia>();
        await controlador.LerConfiguracao(c.Sessao, default);
        Assert.False(await controlador.ChecarConfiguracao());

        // Automatic setup must fill the slot, and the save must write it into the vehicle the back
        // end stores for the device, where the last assertions read it back.
        Assert.True(await controlador.ConfigurarAutomaticamente());
        Assert.True(await controlador.SalvarConfiguracao());
        Assert.Equal(c.Sensor.Identidade, c.BackEnd.Veiculos[c.Dispositivo].ComponenteTeoricoSensorPosicao.IdentidadeComponente);
        Assert.True(await controlador.ChecarConfiguracao());
    }

    [Fact]
    public async Task ConfigurarAutomaticamentePrefereSensorSimplesDoMicrocontroladorDepoisPrecisoSenaoFalha()
    {
        foreach (var tipo in TiposControlador)
        {
            using var c = new Cenario(sensorEscolhido: false);
            // The vehicle moves to electronics whose microcontroller has no sensor yet; the
            // scenario's plain sensor stays on the other microcontroller.
            var eletronica = new IdentidadeEletronica();
            // The new microcontroller belongs to the new electronics, and the vehicle stored again
            // for the same device points at that electronics, with one 6-metre section.
            var microcontrolador = new IdentidadeMicrocontrolador();
            c.BackEnd.AdicionarMicrocontrolador(eletronica, microcontrolador);
            c.BackEnd.AdicionarVeiculo(new DispositivoControlando(new IdentidadeDispositivoControlando(c.Dispositivo), eletronica,
                [new Secao(new Metre(6))], new ComponenteTeorico(new IdentidadeComponenteTeorico()),
                new ComponenteTeorico(new IdentidadeComponenteTeorico(), new IdentidadeComponente())));
            var controlador = await Ler(c, tipo);
            var slot = controlador.DispositivoControlando.ComponenteTeoricoSensorPosicao;

            // With no sensor on the vehicle's microcontroller, setup fails and leaves the slot
            // empty.
            Assert.False(await controlador.ConfigurarAutomaticamente());
            Assert.Null(slot.IdentidadeComponente);

            // A precise sensor of another microcontroller is not taken.
            c.BackEnd.AdicionarSensor(c.Microcontrolador, new SensorPosicaoPreciso(new IdentidadeComponente(), Configuracao()));
            Assert.False(await controlador.ConfigurarAutomaticamente());

            var preciso = new SensorPosicaoPreciso(new IdentidadeComponente(), Configuracao());
            // Two precise sensors on the vehicle's microcontroller: setup succeeds and takes the
            // first one added.
            c.BackEnd.AdicionarSensor(microcontrolador, preciso);
            c.BackEnd.AdicionarSensor(microcontrolador, new SensorPosicaoPreciso(new IdentidadeComponente(), Configuracao()));
            Assert.True(await controlador.ConfigurarAutomaticamente());
            Assert.Equal(preciso.Identidade, slot.IdentidadeComponente);

            var simples = new SensorPosicao(new IdentidadeComponente(), Configuracao());
            // Once plain sensors exist there too, setup replaces the precise sensor with the first
            // plain one added, so plain wins over precise.
            c.BackEnd.AdicionarSensor(microcontrolador, simples);
            c.BackEnd.AdicionarSensor(microcontrolador, new SensorPosicao(new IdentidadeComponente(), Configuracao()));
            Assert.True(await controlador.ConfigurarAutomaticamente());
            Assert.Equal(simples.Identidade, slot.IdentidadeComponente);
        }
    }

    [Fact]
    public async Task BarraDeLuzPoeDistanciasPadraoESalvaSoQuandoFaltam()
    {
        using var c = new Cenario();
        // Nothing is stored for the device in the default scenario, so the screen shows 10 and 5
        // with Save disabled, and those defaults are already written to the back end.
        var tela = await AbrirBarraDeLuz(c);
        Assert.Equal((10, 5), (tela.DistanciaEntrePontosBarraDeLuz, tela.DistanciaDeRealinhamento));
        Assert.False(tela.IsSalvarEnabled);
        var salvo = Salvos(c, tela.ModeloControlador);
        Assert.Equal((10f, 5f), (salvo.DistanciaEntrePontosBarraDeLuz, salvo.DistanciaRealinhamentoLateral));

        // Reopened with both stored: nothing is written again.
        var outra = await AbrirBarraDeLuz(c);
        Assert.Equal((10, 5), (outra.DistanciaEntrePontosBarraDeLuz, outra.DistanciaDeRealinhamento));
        Assert.Same(salvo, Salvos(c, outra.ModeloControlador));
    }

    [Fact]
    public async Task BarraDeLuzCompletaSoADistanciaQueFalta()
    {
        using var c = new Cenario();
        // Only the point distance is stored (8); the screen fills in 5 for the realignment and
        // writes both back.
        await Guardar(c, pontos: 8, realinhamento: null);
        var tela = await AbrirBarraDeLuz(c);
        Assert.Equal((8, 5), (tela.DistanciaEntrePontosBarraDeLuz, tela.DistanciaDeRealinhamento));
        var salvo = Salvos(c, tela.ModeloControlador);
        Assert.Equal((8f, 5f), (salvo.DistanciaEntrePontosBarraDeLuz, salvo.DistanciaRealinhamentoLateral));
    }

    [Fact]
    public async Task BarraDeLuzSalvarSoComAsDuasDistanciasPositivasEGravaAsDuas()
    {
        using var c = new Cenario();
        // A stored 7.8 shows as 7, so the shown point distance is truncated, not rounded.
        await Guardar(c, pontos: 7.8f, realinhamento: 3);
        var tela = await AbrirBarraDeLuz(c);
        Assert.Equal((7, 3), (tela.DistanciaEntrePontosBarraDeLuz, tela.DistanciaDeRealinhamento));
        // The loaded values are both positive, yet Save stays disabled until they are edited.
        Assert.False(tela.IsSalvarEnabled);

        // Save is enabled only while both distances are positive: realignment 0 keeps it off even
        // after the point distance changes to 12, 4 turns it on, and a point distance of -1 turns
        // it off again.
        tela.DistanciaDeRealinhamento = 0;
        Assert.False(tela.IsSalvarEnabled);
        tela.DistanciaEntrePontosBarraDeLuz = 12;
        Assert.False(tela.IsSalvarEnabled);
        tela.DistanciaDeRealinhamento = 4;
        Assert.True(tela.IsSalvarEnabled);
        tela.DistanciaEntrePontosBarraDeLuz = -1;
        Assert.False(tela.IsSalvarEnabled);
        tela.DistanciaEntrePontosBarraDeLuz = 12;
        Assert.True(tela.IsSalvarEnabled);

        // Saving writes both edited values and turns Save off again.
        await Salvar(tela.ComandoSalvar);
        var salvo = Salvos(c, tela.ModeloControlador);
        Assert.Equal((12f, 4f), (salvo.DistanciaEntrePontosBarraDeLuz, salvo.DistanciaRealinhamentoLateral));
        Assert.False(tela.IsSalvarEnabled);

        // A session whose device has no vehicle: the screen opens and Save reports the failure.
        c.BackEnd.DefinirSessao(new SessaoDoDispositivo());
        var semVeiculo = await AbrirBarraDeLuz(c);
        var erros = 0;
        // ShowPopUpErro is replaced by a command that counts its runs, so the save failure is seen
        // as exactly one run.
        semVeiculo.ShowPopUpErro = new SynchronizedCommand(() => Task.FromResult(erros++));
        await Salvar(semVeiculo.ComandoSalvar);
        Assert.Equal(1, erros);
    }

    [Fact]
    public async Task TelaSemSessaoMostraErroEVolta()
    {
        using var c = new Cenario();
        // With no session, each screen raises ShowPopupErro once and navigates back once; the
        // counters add up across both screens.
        c.BackEnd.DefinirSessao(null);
        var erros = 0;
        var gps = c.Resolver<ModeloApresentacaoConfiguracaoGpsVeiculoGuia>();
        gps.ShowPopupErro += (_, _) => erros++;
        await gps.Executar(default);
        // The GPS screen's controller is left without a vehicle.
        Assert.Null(gps.ControladorNavegacao.DispositivoControlando);
        Assert.Equal((1, 1), (erros, c.Navegacao.Voltas));

        var barra = c.Resolver<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>();
        barra.ShowPopupErro += (_, _) => erros++;
        await barra.Executar(NavegacaoGuia);
        // The light-bar screen keeps no controller, and with no session its default distances are
        // not written either.
        Assert.Null(barra.ModeloControlador);
        Assert.Equal((2, 2), (erros, c.Navegacao.Voltas));
        Assert.Empty(c.BackEnd.Parametros);
    }

    [Fact]
    public async Task GpsCarregaOBufferGuardadoESalvaOEditado()
    {
        using var c = new Cenario();
        // A buffer of 2.5 is stored beforehand; the screen must show it with Save disabled.
        await Guardar(c, buffer: 2.5f);
        var tela = await AbrirGps(c);
        Assert.Equal(2.5f, tela.BufferDeSobreAplicacao);
        Assert.False(tela.IsSalvarEnabled);

        // The edited 3.5 reaches the back end and Save turns off again.
        tela.BufferDeSobreAplicacao = 3.5f;
        await Salvar(tela.ComandoSalvar);
        Assert.Equal(3.5f, Salvos(c, tela.ControladorNavegacao).BufferDeSobreAplicacao);
        Assert.False(tela.IsSalvarEnabled);
    }

    [Fact]
    public async Task GpsSemBufferGuardadoMostraZeroESalvarAceitaZeroEPositivos()
    {
        using var c = new Cenario();
        var tela = await AbrirGps(c);
        // With no buffer stored the screen shows 0 and, unlike the light-bar screen, writes
        // nothing.
        Assert.Equal(0f, tela.BufferDeSobreAplicacao);
        Assert.False(tela.IsSalvarEnabled);
        Assert.Empty(c.BackEnd.Parametros);

        // The same value 0 that left Save disabled on opening enables it after the edit from -1,
        // so Save depends on an edit and on the value being zero or more.
        tela.BufferDeSobreAplicacao = -1;
        Assert.False(tela.IsSalvarEnabled);
        tela.BufferDeSobreAplicacao = 0;
        Assert.True(tela.IsSalvarEnabled);
    }

    [Fact]
    public async Task GeralCarregaAsMetasDeVelocidadeESalvaNoImplemento()
    {
        using var c = new Cenario();
        var implemento = new DispositivoAplicando(new IdentidadeDispositivoAplicando(c.Dispositivo));
        // The implement has speed targets 20 and 2 and a separate line-distance target with
        // maximum 1.
        implemento.ColecaoMetaSensor.Metas[FabricaIdentidadeSensorNavegacao.Velocidade] = new MetaSensor { Maximo = 20, Minimo = 2 };
        implemento.ColecaoMetaSensor.Metas[FabricaIdentidadeSensorNavegacao.DistanciaLinha] = new MetaSensor { Maximo = 1 };
        c.BackEnd.AdicionarImplemento(implemento);
        var tela = await AbrirGeral(c);
        Assert.Equal((20f, 2f), (tela.VelocidadeMaxima, tela.VelocidadeMinima));
        Assert.False(tela.IsSalvarEnabled);

        var avisos = 0;
        // ShowPopUpSalvar is replaced by a counting command; one save must run it exactly once.
        tela.ShowPopUpSalvar = new SynchronizedCommand(() => Task.FromResult(avisos++));
        tela.VelocidadeMaxima = 25;
        tela.VelocidadeMinima = 3;
        await Salvar(tela.ComandoSalvar);

        // Saving changes only the speed target; the line-distance maximum of 1 must survive.
        var metas = c.BackEnd.Implementos[c.Dispositivo].ColecaoMetaSensor.Metas;
        Assert.Equal((25f, 3f), (metas[FabricaIdentidadeSensorNavegacao.Velocidade].Maximo, metas[FabricaIdentidadeSensorNavegacao.Velocidade].Minimo));
        Assert.Equal(1f, metas[FabricaIdentidadeSensorNavegacao.DistanciaLinha].Maximo);
        Assert.Equal(1, avisos);
        Assert.False(tela.IsSalvarEnabled);
    }

    [Fact]
    public async Task GeralSalvarPedeMaximoPositivoEMinimoNaoNegativoECriaAMetaQueFalta()
    {
        using var c = new Cenario();
        var tela = await AbrirGeral(c);
        // The default scenario has no speed target, so both speeds show as 0.
        Assert.Equal((0f, 0f), (tela.VelocidadeMaxima, tela.VelocidadeMinima));

        // A minimum of 20 with maximum 0 keeps Save off, because the maximum must be positive.
        tela.VelocidadeMinima = 20;
        Assert.False(tela.IsSalvarEnabled);
        tela.VelocidadeMaxima = 15;
        Assert.True(tela.IsSalvarEnabled); // the minimum is not checked against the maximum
        tela.VelocidadeMinima = -1;
        Assert.False(tela.IsSalvarEnabled);
        tela.VelocidadeMinima = 0;
        Assert.True(tela.IsSalvarEnabled);

        // The save creates the speed target with 15 and 0 on the implement the back end holds for
        // the device.
        await Salvar(tela.ComandoSalvar);
        var meta = c.BackEnd.Implementos[c.Dispositivo].ColecaoMetaSensor.Metas[FabricaIdentidadeSensorNavegacao.Velocidade];
        Assert.Equal((15f, 0f), (meta.Maximo, meta.Minimo));

        // A session whose device has no implement: Save never becomes enabled.
        c.BackEnd.DefinirSessao(new SessaoDoDispositivo());
        // Re-opened on a session whose device has no implement, Save stays disabled even with a
        // positive maximum.
        var semImplemento = await AbrirGeral(c);
        semImplemento.VelocidadeMaxima = 10;
        Assert.False(semImplemento.IsSalvarEnabled);
    }

    [Fact]
    public void RegistroResolveOsOnzeTiposEAsTelasPelasAbstracoes()
    {
        using var c = new Cenario();
        // Five controls, the three controllers and three screens: eleven types, each of which the
        // container must resolve to exactly that type.
        Type[] tipos =
        [
            typeof(ControlLinhasVeiculo), typeof(ControlBoraduraVeiculo), typeof(ControlRealinhar), typeof(ControlBandeira),
            typeof(ControlCheckpoint), .. TiposControlador, typeof(ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo),
            typeof(ModeloApresentacaoConfiguracaoGeralVeiculoGuia), typeof(ModeloApresentacaoConfiguracaoGpsVeiculoGuia),
        ];
        foreach (var tipo in tipos)
            Assert.IsType(tipo, c.Container.GetRequiredService(tipo));
        // Controllers resolve to a new instance each time and come with ControlLinhas set.
        Assert.NotSame(c.Resolver<ControladorVeiculoGuia>(), c.Resolver<ControladorVeiculoGuia>());
        Assert.NotNull(c.Resolver<ControladorVeiculoGuia>().ControlLinhas);

        // Both abstractions resolve to the light-bar screen.
        Assert.IsType<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>(c.Resolver<ModeloApresentacaoControladorVeiculoIdentidade>());
        Assert.IsType<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>(c.Resolver<ModeloApresentacaoBase<IdentidadeTipoControladorNavegacao>>());
        // The guide controller's screens are registered in this order, general before GPS, and
        // there are three INotifyPropertyChanged registrations in all.
        Assert.Equal([typeof(ModeloApresentacaoConfiguracaoGeralVeiculoGuia), typeof(ModeloApresentacaoConfiguracaoGpsVeiculoGuia)],
            c.Container.GetServices<ModeloApresentacaoControlador<ControladorVeiculoGuia>>().Select(x => x.GetType()));
        Assert.Equal(3, c.Container.GetServices<INotifyPropertyChanged>().Count());
    }

    /// <summary>
    /// Every sensor in these tests shares this one configuration.
    /// </summary>
    private static ConfiguracaoSensorPosicao Configuracao() => new(new KilometrePerHour(1.5f));

    /// <summary>
    /// Resolves by runtime type and reads the scenario's session; the base type lets the tests use
    /// the common members of all three controllers.
    /// </summary>
    private static async Task<ModeloControladorNavegacao> Ler(Cenario c, Type tipo)
    {
        var controlador = (ModeloControladorNavegacao)c.Container.GetRequiredService(tipo);
        await controlador.LerConfiguracao(c.Sessao, default);
        return controlador;
    }

    /// <summary>Stores the guide's parameters through a guide controller.</summary>
    private static async Task Guardar(Cenario c, float? pontos = null, float? realinhamento = null, float? buffer = null)
    {
        // A null argument stores the parameter as missing, which is how the light-bar tests make
        // the screen fill in a default.
        var controlador = (ControladorVeiculoGuia)await Ler(c, typeof(ControladorVeiculoGuia));
        controlador.ParametrosEditaveis.DistanciaEntrePontosBarraDeLuz = pontos;
        controlador.ParametrosEditaveis.DistanciaRealinhamentoLateral = realinhamento;
        controlador.ParametrosEditaveis.BufferDeSobreAplicacao = buffer;
        // The save must succeed, or later reads would not see these values.
        Assert.True(await controlador.SalvarConfiguracao());
    }

    /// <summary>
    /// Entries are keyed by device and controller type identity.
    /// </summary>
    private static ParametroTipoAplicacaoNavegacao Salvos(Cenario c, ModeloControladorNavegacao controlador)
        => (ParametroTipoAplicacaoNavegacao)c.BackEnd.Parametros[(c.Dispositivo, controlador.IdentidadeTipoControlador)];

    /// <summary>
    /// The screens' commands are SynchronizedCommand; awaiting ExecuteAsync lets assertions run
    /// after the save ends, which ICommand.Execute, returning void, would not allow.
    /// </summary>
    private static Task Salvar(System.Windows.Input.ICommand comando) => ((SynchronizedCommand)comando).ExecuteAsync();

    private static async Task<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo> AbrirBarraDeLuz(Cenario c)
    {
        var tela = c.Resolver<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>();
        // The light-bar screen is opened for the guide navigation identity.
        await tela.Executar(NavegacaoGuia);
        return tela;
    }

    private static async Task<ModeloApresentacaoConfiguracaoGpsVeiculoGuia> AbrirGps(Cenario c)
    {
        var tela = c.Resolver<ModeloApresentacaoConfiguracaoGpsVeiculoGuia>();
        // The GPS screen takes the default argument.
        await tela.Executar(default);
        return tela;
    }

    private static async Task<ModeloApresentacaoConfiguracaoGeralVeiculoGuia> AbrirGeral(Cenario c)
    {
        var tela = c.Resolver<ModeloApresentacaoConfiguracaoGeralVeiculoGuia>();
        // The general screen takes the default argument as well.
        await tela.Executar(default);
        return tela;
    }
}
