/*
 * Tests the guide controller's map controls: shapefile border import, driven border recording with
 * its width offsets, realignment of a precise position sensor, checkpoints and flags. Comando
 * objects record each parameter the controller passes, so the polygons it sends can be measured.
 * Percorrer drives straight legs as a series of fixes, and Area turns a sent polygon into square
 * metres for comparison with worked figures.
 */
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Alarmes;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Geographic;
using Xunit;
using static Testes.AjudaLinhas;

namespace Testes;

public class ControlesTests
{
    /// <summary>
    /// Converts the sent polygon to UTM in the controller's zone and then to metres, giving its
    /// area in square metres.
    /// </summary>
    private static double Area(ControladorVeiculoGuia g, object? contorno) =>
        ((GeoPolygon2D)contorno!).ToUtm(g.ZonaUtm!).ToMetrePolygon().Area();

    /// <summary>Drives straight legs through the corners (north, east metres), a fix every 10 m.</summary>
    private static async Task Percorrer(Cenario c, ControladorVeiculoGuia g, params (double N, double E)[] cantos)
    {
        // The first corner is fixed once; each leg starts at k = 1, so shared corners are not
        // fixed twice.
        await c.Fix(g, cantos[0].N, cantos[0].E);
        for (int i = 1; i < cantos.Length; i++)
        {
            var (de, ate) = (cantos[i - 1], cantos[i]);
            // Worked: (0, 0) to (100, 0) gives max(100, 0)/10 = 10 steps; a zero-length leg gives
            // 0 steps and no fixes.
            var passos = (int)Math.Round(Math.Max(Math.Abs(ate.N - de.N), Math.Abs(ate.E - de.E)) / 10);
            // Heading in degrees clockwise from north, wrapped into 0–360: north gives 0, east 90,
            // south 180 + 360 → 180, west −90 + 360 = 270.
            var rumo = (Math.Atan2(ate.E - de.E, ate.N - de.N) * 180 / Math.PI + 360) % 360;
            for (int k = 1; k <= passos; k++)
                await c.Fix(g, de.N + (ate.N - de.N) * k / passos, de.E + (ate.E - de.E) * k / passos, rumo);
        }
    }

    [Fact]
    public async Task ImportarBordaduraShape_MostraEGuardaNoPlanejamento()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var (contorno, fechar) = (new Comando(), new Comando());
        (g.ComandoAlterarContorno, g.ComandoCloseImportarPopup) = (contorno, fechar);
        await c.Fix(g, 50, 50);
        Abrir(c, Shape("bordadura", Fabrica.CreatePolygon(Xy((0, 0), (100, 0), (100, 100), (0, 100), (0, 0)))));

        await Executar(g.ComandoImportarBordadura);
        Assert.Equal((true, "bordadura.shp"), (g.BordaduraImported, g.BordaduraImportadaInfo));
        await Executar(g.ComandoCarregarShapes);

        // The 100 m square comes to about 10 000 m². Its closed five-coordinate ring is stored in
        // the plan as 4 points, and the import popup is closed once.
        Assert.Equal(10_000, Area(g, Assert.Single(contorno.Parametros)), 100.0);
        Assert.True(g.ControlBordadura.BordaduraCriada && g.ControlBordadura.IsBordaduraVisible);
        var guardada = Assert.Single(await Planejamento(c));
        Assert.Equal((StringsNavegacao.Bordadura, 4), (guardada.Nome, guardada.Geometria.Length));
        Assert.Single(fechar.Parametros);
    }

    [Fact]
    public async Task ImportarBordaduraShape_RecusaSemUmPoligonoOuAlem20km()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var erros = new List<(string Titulo, string Texto)>();
        g.ShowPopupErro = (_, e) => erros.Add(e);
        var contorno = new Comando();
        g.ComandoAlterarContorno = contorno;
        await c.Fix(g, 0, 0);
        var quadrado = Xy((0, 0), (100, 0), (100, 100), (0, 100), (0, 0));

        // Two polygons, and then a line string, are both refused with the single-polygon message,
        // leaving nothing imported.
        Abrir(c, Shape("dois", Fabrica.CreatePolygon(quadrado), Fabrica.CreatePolygon(Xy((200, 0), (300, 0), (300, 100), (200, 0)))));
        await Executar(g.ComandoImportarBordadura);
        Abrir(c, Shape("linha", Fabrica.CreateLineString(quadrado)));
        await Executar(g.ComandoImportarBordadura);
        Assert.Equal([StringsNavegacao.ArquivoShpUmPoligono, StringsNavegacao.ArquivoShpUmPoligono], erros.Select(e => e.Texto));
        Assert.False(g.BordaduraImported);

        // A polygon 20 100 m east passes import but is refused on loading with a border error. No
        // contour reaches the map, the plan or the control.
        Abrir(c, Shape("longe", Fabrica.CreatePolygon(Xy((20_100, 0), (20_200, 0), (20_200, 100), (20_100, 0)))));
        await Executar(g.ComandoImportarBordadura);
        Assert.True(g.BordaduraImported);
        await Executar(g.ComandoCarregarShapes);
        Assert.Equal(StringsNavegacao.Bordadura, erros[^1].Titulo);
        Assert.Equal(3, erros.Count);
        Assert.Empty(contorno.Parametros);
        Assert.Empty(await Planejamento(c));
        Assert.False(g.ControlBordadura.BordaduraCriada);
    }

    [Fact]
    public async Task BordaduraDirigida_CentroProjecaoDaContornoExterior_MostrarOcultar()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var contorno = new Comando();
        g.ComandoAlterarContorno = contorno;
        await c.Fix(g, 0, 0);
        // Recording starts at the vehicle; the drive goes round the 100 m square and ends 10 m
        // short of the start.
        g.IniciarBordadura(0);
        Assert.True(g.ControlBordadura.CriandoBordadura);
        await Percorrer(c, g, (0, 0), (100, 0), (100, 100), (0, 100), (0, 10));

        Assert.True(await g.FinalizarBordadura());
        // Half the 12 m width outside the 100 m square, then hidden.
        Assert.Equal(112 * 112, Area(g, contorno.Parametros[0]), 100.0);
        // The hide that follows finishing is sent as an empty polygon.
        Assert.Empty(((GeoPolygon2D)contorno.Parametros[1]!).Points);
        Assert.True(g.ControlBordadura.BordaduraCriada);
        Assert.False(g.ControlBordadura.CriandoBordadura || g.ControlBordadura.IsBordaduraVisible);

        // Showing sends the driven 100 m square itself, 10 000 m².
        await g.MostrarBordadura();
        Assert.Equal(10_000, Area(g, contorno.Parametros[2]), 100.0);
        Assert.True(g.ControlBordadura.IsBordaduraVisible);
        await g.OcultarBordadura();
        Assert.Empty(((GeoPolygon2D)contorno.Parametros[3]!).Points);
        Assert.False(g.ControlBordadura.IsBordaduraVisible);
    }

    [Fact]
    public async Task BordaduraDirigida_PequenaNaoFecha_EngateDaContornoInterior()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        // With the hitch as the ideal position the contour lies inside: 80 − 12 = 68 m sides
        // below.
        g.PosicaoIdeal = PosicaoSensorGps.Engate;
        var contorno = new Comando();
        g.ComandoAlterarContorno = contorno;
        await c.Fix(g, 0, 0);
        g.IniciarBordadura(0);

        // 3200 m² is under the 5000 needed: nothing closes and recording goes on.
        await Percorrer(c, g, (0, 0), (80, 0), (80, 80));
        // The path (0, 0), (80, 0), (80, 80) closes to a triangle of 80 × 80 / 2 = 3200 m², so
        // finishing fails and an empty polygon is sent.
        Assert.False(await g.FinalizarBordadura());
        Assert.Empty(((GeoPolygon2D)contorno.Parametros[0]!).Points);
        Assert.True(g.ControlBordadura.CriandoBordadura);
        Assert.False(g.ControlBordadura.BordaduraCriada);

        await Percorrer(c, g, (80, 80), (0, 80), (0, 10));
        // After the square is closed, finishing still returns false, yet the inner 68 × 68 contour
        // was sent and the border is marked created.
        Assert.False(await g.FinalizarBordadura());
        Assert.Equal(68 * 68, Area(g, contorno.Parametros[2]), 100.0);
        Assert.True(g.ControlBordadura.BordaduraCriada);
    }

    [Fact]
    public async Task BordaduraDirigida_DeslocamentoEmpurraParaFrente()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);
        // Half the width (6 m) ahead along the direction from the last recorded point, from the
        // second point on; the map line is redrawn at the seventh recorded point.
        g.IniciarBordadura(1);
        await c.Dirigir(g, 0, 0, 10, 7);

        var linha = Assert.Single(Linhas(c, 0.2f)).Linha;
        var norte = linha.Select(p => Math.Round(p.Distance(Utm(g, 0, 0)))).ToArray();
        // Worked: the start stays at 0, the second point 10 m out is pushed 6 m to 16, and each
        // later point is 10 m further.
        Assert.Equal([0.0, 16, 26, 36, 46, 56, 66], norte);
    }

    [Fact]
    public async Task Realinhar_DireitaEsquerdaZeroECentro_ChegamAoSensorPreciso()
    {
        using var c = new Cenario();
        var preciso = new SensorPosicaoPreciso(new IdentidadeComponente(), new ConfiguracaoSensorPosicao(new KilometrePerHour(1.5f)));
        c.BackEnd.AdicionarSensor(c.Microcontrolador, preciso);
        var g = await ComLinhaAB(c);
        g.DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = preciso.Identidade;
        Assert.True(await g.SalvarConfiguracao());
        var r = g.ControlRealinhar;
        // X is rounded to two decimals; Y stays zero in every case.
        var realinhamento = () => (Math.Round(preciso.Configuracao.Realinhamento.X.Value, 2), preciso.Configuracao.Realinhamento.Y.Value, r.Direcao);

        // Right sets +0.5 and switches the sensor on. Left then gives −0.5, replacing the earlier
        // offset rather than adding to it.
        await r.RealinharDireita(new Metre(0.5));
        Assert.Equal((0.5, 0.0, DirecaoDeRealinhamento.Direita), realinhamento());
        Assert.True(preciso.Configuracao.Ligado);
        await r.RealinharEsquerda(new Metre(0.5));
        Assert.Equal((-0.5, 0.0, DirecaoDeRealinhamento.Esquerda), realinhamento());
        await r.RealinharZero();
        Assert.Equal((0.0, 0.0, DirecaoDeRealinhamento.Zero), realinhamento());

        // Centre: the offset that brings the selected line onto the vehicle, 3 m to its right.
        await c.Fix(g, 110, 3);
        await g.RealinharCentro();
        Assert.Equal((3.0, 0.0, DirecaoDeRealinhamento.Centro), realinhamento());
    }

    [Fact]
    public async Task Checkpoint_MarcadoNoMapaENosAlarmes_RealinhaParaEle()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);
        // Marking stores a map point with value 1 and a flag alarm with value 1, both at the
        // vehicle's position.
        await g.MarcarCheckpoint();

        var ponto = Assert.Single(c.Mapa.Geometrias.Values.OfType<CadastrarPontoMutavel>());
        Assert.True(ponto.Ponto.Distance(Utm(g, 0, 0)) < 0.01);
        Assert.Equal(1, ponto.Valor);
        var alarme = Assert.Single(c.BackEnd.Apontamentos);
        Assert.Equal((FabricaIdentidadeAlarmeNavegacao.Bandeira, 1f), (alarme.Identidade.IdentidadeAlarme, alarme.Valor));
        Assert.Equal(0, alarme.Geometria.Distance(Cenario.Posicao(0, 0)), 2);

        // The vehicle 20 m south, heading to it: the origin goes to the vehicle, once.
        await c.Fix(g, -20, 0);
        // The first realignment puts the origin at the vehicle with the position sensor; the
        // repeated call leaves that same origin in place.
        await g.RealinharPorCheckpoint();
        var origem = c.Mapa.UltimaOrigemCarro;
        Assert.NotNull(origem);
        Assert.True(origem.Posicao.Distance(Utm(g, -20, 0)) < 0.01 && origem.ComSensorPosicao);
        await g.RealinharPorCheckpoint();
        Assert.Same(origem, c.Mapa.UltimaOrigemCarro);

        // From (95, -5) heading north, the checkpoint ahead at (100, -20) wins over (50, 30) off
        // to the side; the origin angle is the negated direction to it, in degrees from north.
        foreach (var (n, e) in new[] { (50.0, 30.0), (100.0, -20.0) })
        {
            await c.Fix(g, n, e);
            await g.MarcarCheckpoint();
        }
        await c.Fix(g, 95, -5);
        await g.RealinharPorCheckpoint();
        Assert.NotSame(origem, c.Mapa.UltimaOrigemCarro);
        // Worked: the offset (5, −15) gives atan2(−15, 5) ≈ −71.6°, so the origin angle is about
        // 71.6°.
        Assert.Equal(-Math.Atan2(-15, 5) * 180 / Math.PI, c.Mapa.UltimaOrigemCarro!.Angulo.Value, 1.0);

        // Heading 350°, the checkpoint ahead at (200, -2), at -11.3°, is 1.3° off across north.
        await c.Fix(g, 170, 40);
        await g.MarcarCheckpoint();
        await c.Fix(g, 200, -2);
        await g.MarcarCheckpoint();
        await c.Fix(g, 190, 0, rumo: 350);
        await g.RealinharPorCheckpoint();
        // The offset (10, −2) gives −11.3°, asserted as its negation, about 11.3°.
        Assert.Equal(Math.Atan2(2, 10) * 180 / Math.PI, c.Mapa.UltimaOrigemCarro!.Angulo.Value, 1.0);
    }

    [Fact]
    public async Task Bandeira_MarcadaNoMapaENosAlarmes_OcultarEMostrar()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);
        // A flag stores its alarm with value 0, unlike a checkpoint's 1, and shows an image at
        // scale 1.5.
        await g.MarcarBandeira();

        var alarme = Assert.Single(c.BackEnd.Apontamentos);
        Assert.Equal((FabricaIdentidadeAlarmeNavegacao.Bandeira, 0f), (alarme.Identidade.IdentidadeAlarme, alarme.Valor));
        var bandeira = () => Assert.Single(Imagens(c, ImageType.USV));
        Assert.True(bandeira().Posicao.Distance(Utm(g, 0, 0)) < 0.01);
        Assert.Equal((1.5f, true), (bandeira().Escala, g.ControlBandeira.ExibirImagemBandeira));

        await c.Fix(g, 30, 0);
        // Each toggle switches the scale between 0 and 1.5; the image stays where it was marked
        // even though the vehicle moved 30 m.
        await g.ShowHideBandeira();
        Assert.Equal((0f, false), (bandeira().Escala, g.ControlBandeira.ExibirImagemBandeira));
        await g.ShowHideBandeira();
        Assert.Equal((1.5f, true), (bandeira().Escala, g.ControlBandeira.ExibirImagemBandeira));
        Assert.True(bandeira().Posicao.Distance(Utm(g, 0, 0)) < 0.01);
    }
}
