/*
 * Exercises the guide controller's line features end to end through a Cenario: marking straight
 * and curved AB lines from simulated position fixes, saving them in the job's planning, loading
 * saved and shapefile lines, following them by line number and signed distance, and clearing or
 * cancelling them. It then checks the polyline and distance helpers directly on plain coordinates.
 * AjudaLinhas holds the shared steps: ComLinhaAB builds the usual north-pointing line, Utm turns
 * field coordinates into the metre frame the map lines use, and Planejamento, Linhas and Imagens
 * read results back from the back end and the map. Most tests run in the same order: start the
 * guide, send fixes, mark A, drive, mark B, then assert on controller state, planning and drawn
 * geometry.
 */
using System.Windows.Input;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Presentation.View;
using Xunit;
using static Testes.AjudaLinhas;

namespace Testes;

/// <summary>What the line and control tests read back from the stand-ins, and the host's parts they need.</summary>
public static class AjudaLinhas
{
    /// <summary>Guide controller with a straight AB line from 0 to 100 m north (easting 0), marked from fixes.</summary>
    public static async Task<ControladorVeiculoGuia> ComLinhaAB(Cenario c)
    {
        // The line type is chosen before marking, because with no type the marks create nothing
        // (see SemTipoDeLinha_NadaMarcadoNemSeguido).
        var g = await c.IniciarGuia();
        g.ControlLinhas.MenuTipoLinhaSelecionado = TipoLinha.Reta;
        // A is marked at the origin fix, so the fix has to arrive before MarcarPontoA.
        await c.Fix(g, 0, 0);
        await g.MarcarPontoA();
        // Drives to where B is marked; the resulting line ends 100 m north of A, as the first test
        // checks.
        await c.Dirigir(g, 10, 0, 10, 10);
        await g.MarcarPontoB();
        return g;
    }

    /// <summary>
    /// Converts metres north and east of the scenario origin into UTM metres in the guide's zone,
    /// the frame the drawn lines use, so tests can compare distances in metres; the null-forgiving
    /// ZonaUtm means it is only used once the guide has a zone.
    /// </summary>
    public static Point2D Utm(ControladorVeiculoGuia g, double norte, double leste) =>
        Cenario.Posicao(norte, leste).ToUtm(g.ZonaUtm!).ToMetrePoint();

    /// <summary>The curves stored in the job's planning, read back through the Bus.</summary>
    public static async Task<List<ShapeCurva>> Planejamento(Cenario c)
    {
        // Looks up the planning payload stored for the scenario's per-application job, then
        // decodes it as AB curves through the Bus.
        var informacao = c.BackEnd.TrabalhosPorAplicacao[c.TrabalhoPorAplicacao.Identidade].InformacaoPlanejamento;
        var lido = await c.Bus.Send(new ObterInformacaoTrabalho<InformacaoCurvaAB>(c.Dispositivo, informacao));
        // A payload that cannot be decoded yields an empty list instead of failing, so tests can
        // assert emptiness.
        return lido.TryGetValue(out var curvas, out _) ? curvas.Curvas : [];
    }

    /// <summary>Map lines of that thickness that are drawn (not empty): 0.3 parallel lines, 1.5 the AB line.</summary>
    public static List<CadastrarLinhaMutavel> Linhas(Cenario c, float espessura = 0.3f) =>
        c.Mapa.Geometrias.Values.OfType<CadastrarLinhaMutavel>().Where(l => l.Espessura == espessura && l.Linha.Length > 0).ToList();

    /// <summary>
    /// Picks map images of one type, such as the A marker, so tests can check where markers were
    /// placed.
    /// </summary>
    public static List<CadastrarImagemMutavel> Imagens(Cenario c, ImageType tipo) =>
        c.Mapa.Geometrias.Values.OfType<CadastrarImagemMutavel>().Where(i => i.TipoImagem == tipo).ToList();

    /// <summary>
    /// Polls up to 150 times at 20 ms, about 3 s, then asserts, so a condition that never holds
    /// fails the test instead of hanging it.
    /// </summary>
    public static async Task Esperar(Func<bool> condicao)
    {
        for (int i = 0; i < 150 && !condicao(); i++)
            await Task.Delay(20);
        Assert.True(condicao());
    }

    /// <summary>
    /// Casts to SynchronizedCommand and awaits its async run, so assertions see the finished
    /// result; any other ICommand would throw InvalidCastException.
    /// </summary>
    public static Task Executar(ICommand comando) => ((SynchronizedCommand)comando).ExecuteAsync();

    /// <summary>Writes the geometries as a shapefile in a new temporary folder; answers the .shp path.</summary>
    public static string Shape(string nome, params Geometry[] geometrias)
    {
        // Each call gets its own temporary folder, so equal names never clash and the .dbf is
        // written beside the .shp; every feature carries the same id 1, since only the geometry
        // matters here.
        var shp = Path.Combine(Directory.CreateTempSubdirectory("t3").FullName, nome + ".shp");
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(geometrias.Select(x => (IFeature)new Feature(x, new AttributesTable { { "id", 1 } })), shp);
        return shp;
    }

    /// <summary>Shapefile coordinates of the field point (X longitude, Y latitude).</summary>
    public static Coordinate[] Xy(params (double Norte, double Leste)[] pontos) =>
        [.. pontos.Select(p => Cenario.Posicao(p.Norte, p.Leste)).Select(p => new Coordinate(p.Longitude.Value, p.Latitude.Value))];

    /// <summary>
    /// Shared factory for the line strings and polygons written to shapefiles.
    /// </summary>
    public static readonly GeometryFactory Fabrica = new();

    /// <summary>
    /// Sets the paths the scenario's file dialog answers with; by default the .dbf is the sibling
    /// of the .shp, and passing another path lets a test pair mismatched files.
    /// </summary>
    public static void Abrir(Cenario c, string shp, string? dbf = null)
    {
        c.DialogoShape.CaminhoShp = shp;
        c.DialogoShape.CaminhoDbf = dbf ?? Path.ChangeExtension(shp, ".dbf");
    }

    /// <summary>The host's side of a command the module executes: it keeps what it was given.</summary>
    public sealed class Comando : ICommand
    {
        /// <summary>
        /// Each Execute appends its parameter, so the count tells how many times the module invoked
        /// the command.
        /// </summary>
        public List<object?> Parametros { get; } = [];
        /// <summary>
        /// Handlers are dropped because CanExecute never changes.
        /// </summary>
        public event EventHandler? CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object? parameter) => true;
        public void Execute(object? parameter) => Parametros.Add(parameter);
    }
}

/// <summary>
/// Scenario tests for creating, saving, following, loading, importing and clearing guide lines.
/// </summary>
public class LinhasTests
{
    [Fact]
    public async Task MarcarAeB_GuardaLinhaEPerpendicularNoPlanejamento_DesenhaParalelas()
    {
        using var c = new Cenario();
        var g = await ComLinhaAB(c);

        var curvas = await Planejamento(c);
        // Marking B stores three curves in order: the perpendicular, the AB line named A, and a
        // third whose name starts with Reta; the controller's list mirrors the same names.
        Assert.Equal(["Perpendicular A", "A"], curvas.Take(2).Select(x => x.Nome));
        Assert.StartsWith("Reta ", curvas[2].Nome);
        Assert.Equal(curvas.Select(x => x.Nome), g.LinhasAb!.Curvas.Select(x => x.Nome));
        var (a, b) = (Utm(g, 0, 0), Utm(g, 100, 0));
        var ab = curvas[1].Geometria.ToUtm(g.ZonaUtm!).ToMetrePolyLine();
        // Both ends of the stored AB line are within 1 cm of the fixes at 0 and 100 m north.
        Assert.True(ab[0].Distance(a) < 0.01 && ab[1].Distance(b) < 0.01);
        // The perpendicular is centred on B, 2500 m each side, at right angles to AB.
        var p = curvas[0].Geometria.ToUtm(g.ZonaUtm!).ToMetrePolyLine();
        Assert.Equal(5000, p[0].Distance(p[1]), 0.5);
        Assert.True(new Point2D((p[0].X + p[1].X) / 2, (p[0].Y + p[1].Y) / 2).Distance(b) < 0.5);
        // The dot product of the perpendicular's direction and AB's direction is near zero; a
        // tolerance of 1 allows for projection rounding on 5000 m by 100 m vectors.
        Assert.Equal(0, (p[1].X - p[0].X) * (b.X - a.X) + (p[1].Y - p[0].Y) * (b.Y - a.Y), 1.0);
        // The job's AB line is the last saved curve.
        Assert.Equal(curvas[0].Geometria.Points.Select(x => x.ToString()),
            c.BackEnd.Trabalhos[c.TrabalhoPorAplicacao.IdentidadeTrabalho].LinhaAB!.Points.Select(x => x.ToString()));
        // After B is marked the menu resets to Nenhum, so a new line needs its type chosen again.
        Assert.Equal(TipoLinha.Nenhum, g.ControlLinhas.MenuTipoLinhaSelecionado);

        // Seven parallels 12 m apart; the centre one (red) goes through A.
        var linhas = Linhas(c);
        Assert.Equal(12, g.ControlLinhas.DistanciaEntreLinhas);
        // Distances from each line's second vertex to A: the centre at 0, then pairs at 12, 24 and
        // 36 m, three lines on each side of the centre.
        Assert.Equal([0, 12, 12, 24, 24, 36, 36], linhas.Select(l => Math.Round(l.Linha[1].Distance(a), 1)).Order());
        // Valor 1 is what tells the centre line apart from the other drawn lines.
        Assert.True(linhas.Single(l => l.Valor == 1).Linha[1].Distance(a) < 0.01);
        // The single 1.5-thick line is the AB line itself.
        Assert.Single(Linhas(c, 1.5f));

        // Stored lines that cannot be read back are kept, not replaced by the new line alone.
        using var c2 = new Cenario();
        // The second scenario's job starts with a one-byte planning payload that does not decode
        // as curves.
        c2.TrabalhoPorAplicacao.InformacaoPlanejamento = new InformacaoSerializada("?"u8.ToArray());
        c2.BackEnd.AdicionarTrabalhoPorAplicacao(c2.TrabalhoPorAplicacao);
        await ComLinhaAB(c2);
        // The payload is byte-for-byte unchanged after marking, so the new line was not written
        // over it.
        Assert.Equal("?"u8.ToArray(), c2.BackEnd.TrabalhosPorAplicacao[c2.TrabalhoPorAplicacao.Identidade].InformacaoPlanejamento.Data);
    }

    [Fact]
    public async Task SeguirLinha_NumeroEDistanciaComSinalAoCruzarLinhas()
    {
        using var c = new Cenario();
        var g = await ComLinhaAB(c);
        var l = g.ControlLinhas;

        await c.Fix(g, 110, 5);
        Assert.Equal((0, 5), (l.LineNumber, Math.Round(l.DistanceToSelectedLine, 1)));
        Assert.Equal<float?>(l.DistanceToSelectedLine, g.SensoresSecaoEditavel[0].DistanciaLinha);
        await c.Fix(g, 115, 7);
        Assert.Equal((1, -5), (l.LineNumber, Math.Round(l.DistanceToSelectedLine, 1)));
        // Heading south, the east side is on the left.
        await c.Fix(g, 120, 5, rumo: 180);
        // Same 5 m east as at 110 m, but with heading 180 the sign flips to -5.
        Assert.Equal((0, -5), (l.LineNumber, Math.Round(l.DistanceToSelectedLine, 1)));
        await c.Fix(g, 125, -7);
        Assert.Equal((-1, 5), (l.LineNumber, Math.Round(l.DistanceToSelectedLine, 1)));

        // Several lines at once: the drawn window follows, centred (red) on line 3.
        await c.Fix(g, 130, 40);
        Assert.Equal((3, 4), (l.LineNumber, Math.Round(l.DistanceToSelectedLine, 1)));
        Assert.Equal(36, Linhas(c).Single(x => x.Valor == 1).Linha[1].Distance(Utm(g, 0, 0)), 0.1);
        Assert.Equal(7, Linhas(c).Count);
    }

    [Fact]
    public async Task SemTipoDeLinha_NadaMarcadoNemSeguido()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        await c.Fix(g, 0, 0);
        await g.MarcarPontoA();
        await c.Dirigir(g, 10, 0, 10, 10);
        await g.MarcarPontoB();
        await c.Fix(g, 110, 5);

        // With no line type, marking A and B creates nothing, so nothing is followed, saved or
        // drawn.
        Assert.False(g.ControlLinhas.LinhaAbCriada);
        Assert.Equal(0, g.ControlLinhas.DistanceToSelectedLine);
        Assert.Empty(await Planejamento(c));
        Assert.Empty(Linhas(c));
        // X 0 is where the A marker sits when not placed, which the cancel test also relies on.
        Assert.All(Imagens(c, ImageType.MarkerIndexA), i => Assert.Equal(0, i.Posicao.X));
    }

    [Fact]
    public async Task Curva_GravaPontosAcimaDaVelocidadeMinimaEAMaisDe1m()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        // Curva records the driven path between A and B instead of a straight segment.
        g.ControlLinhas.MenuTipoLinhaSelecionado = TipoLinha.Curva;
        await c.Fix(g, 0, 0);
        await g.MarcarPontoA();
        // A quarter circle of 50 m radius around (0 N, 50 E), with slow fixes far off it and
        // fixes less than 1 m from the last one, which are not recorded.
        for (int graus = 6; graus <= 90; graus += 6)
        {
            var t = graus * Math.PI / 180;
            // On-circle point at angle t: north 50 sin t, east 50 - 50 cos t, so 90 degrees gives
            // (50, 50); the heading follows the angle.
            await c.Fix(g, 50 * Math.Sin(t), 50 - 50 * Math.Cos(t), graus);
            // 0.5 m north of the fix just sent, under the 1 m spacing, so it is not recorded.
            await c.Fix(g, 50 * Math.Sin(t) + 0.5, 50 - 50 * Math.Cos(t), graus);
            // Speed 1 is below the minimum speed, so this fix, far off the circle, is skipped.
            await c.Fix(g, 25, -30, graus, velocidade: 1);
        }
        await c.Fix(g, 50, 50, 90);
        await g.MarcarPontoB();

        var curva = Assert.Single(Linhas(c, 1.5f)).Linha;
        var centro = Utm(g, 0, 50);
        // 15 loop points plus A, with the final fix falling on the 90-degree point, give a count
        // the 16 to 18 range allows.
        Assert.InRange(curva.Length, 16, 18);
        // Every vertex lies within 0.6 m of the 50 m radius, so none of the off-circle fixes got
        // into the curve.
        Assert.All(curva, p => Assert.Equal(50, p.Distance(centro), 0.6));
        Assert.True(g.ControlLinhas.LinhaAbCriada);
    }

    [Fact]
    public async Task LinhaGuardada_CarregarMostrarOcultar()
    {
        using var c = new Cenario();
        var g = await ComLinhaAB(c);
        g.LinhaAbGuardadaSelecionada = g.LinhasAb!.Curvas.Single(x => x.Nome == "A");

        // Loaded without drawing: it still guides.
        await g.CarregarLinhaAbGuardadaSelecionada(true);
        Assert.Equal(("A", true), (g.ControlLinhas.NomeDaLinha, g.ControlLinhas.LinhaAbCriada));
        Assert.Empty(Linhas(c));
        Assert.Empty(Linhas(c, 1.5f));
        await c.Fix(g, 50, 20);
        Assert.Equal(2, g.ControlLinhas.LineNumber);

        await g.CarregarLinhaAbGuardadaSelecionada(false);
        Assert.Equal(7, Linhas(c).Count);
        // Loaded with drawing: seven parallels plus the thick AB line, which starts at A.
        Assert.True(Assert.Single(Linhas(c, 1.5f)).Linha[0].Distance(Utm(g, 0, 0)) < 0.01);
        // Loaded 200 m away: the seven drawn lines (selected ± 3) already reach line 17, 4 m off.
        await c.Fix(g, 50, 200);
        await g.CarregarLinhaAbGuardadaSelecionada(false);
        // Loading far off moves the window near the vehicle, so the selected line lands somewhere
        // in 14 to 17.
        Assert.InRange(g.ControlLinhas.LineNumber, 14, 17);
        await c.Fix(g, 51, 200);
        Assert.Equal((17, -4), (g.ControlLinhas.LineNumber, Math.Round(g.ControlLinhas.DistanceToSelectedLine)));

        // Hiding the line in use clears it; the choice is saved in the planning.
        await g.RemoverMostrarLinhaGuardadaSelecionada(false);
        // Hiding is persisted: the planning now stores A as not visible.
        Assert.False((await Planejamento(c)).Single(x => x.Nome == "A").IsVisible);
        Assert.Null(g.LinhaAbGuardadaSelecionada);
        Assert.False(g.ControlLinhas.LinhaAbCriada);
        Assert.Empty(Linhas(c));

        g.LinhaAbGuardadaSelecionada = g.LinhasAb.Curvas.Single(x => x.Nome == "A");
        // Showing it again sets IsVisible back and keeps the selection.
        await g.RemoverMostrarLinhaGuardadaSelecionada(true);
        Assert.True((await Planejamento(c)).Single(x => x.Nome == "A").IsVisible);
        Assert.Equal("A", g.LinhaAbGuardadaSelecionada!.Nome);
    }

    [Fact]
    public async Task LinhaGuardada_Alem20kmRecusada_CurvaLivreTem3Paralelas()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var erros = new List<(string, string)>();
        // Collects the line control's error popups so the raised title can be checked.
        g.ControlLinhas.ShowPopupErro = (_, e) => erros.Add(e);
        await c.Fix(g, 0, 0);

        g.LinhaAbGuardadaSelecionada = new ShapeCurva(new GeoPolyLine2D(Cenario.Posicao(20_100, 0), Cenario.Posicao(20_200, 0)), "Reta longe", true);
        await g.CarregarLinhaAbGuardadaSelecionada(false);
        // Refused with the LinhaDistante title, and no line is created or drawn.
        Assert.Equal(StringsNavegacao.LinhaDistante, Assert.Single(erros).Item1);
        Assert.False(g.ControlLinhas.LinhaAbCriada);
        Assert.Empty(Linhas(c));

        g.LinhaAbGuardadaSelecionada = new ShapeCurva(new GeoPolyLine2D(Cenario.Posicao(-50, 3), Cenario.Posicao(50, 3)), "CurvaLivre perto", true);
        await g.CarregarLinhaAbGuardadaSelecionada(false);
        // Loaded as a free curve, only 3 parallels are drawn instead of 7.
        Assert.Equal(3, Linhas(c).Count);
        Assert.True(g.ControlLinhas.LinhaAbCriada);

        // Started again on a new map, a straight line gets its seven parallels back.
        await g.Finalizar();
        // Finalizar then Iniciar on a fresh map resets the drawn state before the next load.
        await g.Iniciar(c.Mapa.NovoMapa());
        g.LinhaAbGuardadaSelecionada = new ShapeCurva(new GeoPolyLine2D(Cenario.Posicao(-50, 3), Cenario.Posicao(50, 3)), "Reta perto", true);
        await g.CarregarLinhaAbGuardadaSelecionada(false);
        Assert.Equal(7, Linhas(c).Count);
    }

    [Fact]
    public async Task ImportarLinhasShape_CarregaEDesenhaASeguir()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var fechar = new Comando();
        // Records whether the module asks the host to close the import popup.
        g.ComandoCloseImportarPopup = fechar;
        await c.Fix(g, 0, 5);
        Abrir(c, Shape("linhas", Fabrica.CreateLineString(Xy((0, 0), (100, 0))), Fabrica.CreateLineString(Xy((0, 12), (100, 12)))));

        // Importing only stages the file: LinhasImported is set and the info shows the file name.
        await Executar(g.ComandoImportarLinhas);
        Assert.Equal((true, "linhas.shp"), (g.LinhasImported, g.LinhasImportadasInfo));
        await Executar(g.ComandoCarregarShapes);
        // Loading finishes after the command returns, so the test polls until the import flag
        // clears and a line exists.
        await Esperar(() => !g.ImportingLines && g.ControlLinhas.LinhaAbCriada);

        var linhas = Linhas(c);
        Assert.Equal(2, linhas.Count);
        Assert.Contains(linhas, l => l.Linha[0].Distance(Utm(g, 0, 0)) < 0.01 && l.Linha[^1].Distance(Utm(g, 100, 0)) < 0.01);
        Assert.Contains(linhas, l => l.Linha[0].Distance(Utm(g, 0, 12)) < 0.01);
        // Success closes the popup once and clears the staged flag.
        Assert.Single(fechar.Parametros);
        Assert.False(g.LinhasImported);

        await c.Fix(g, 50, 4);
        Assert.Equal((0, 4), (g.ControlLinhas.LineNumber, Math.Round(g.ControlLinhas.DistanceToSelectedLine, 1)));
    }

    [Fact]
    public async Task ImportarLinhasShape_Recusas()
    {
        using var c = new Cenario();
        var g = await c.IniciarGuia();
        var erros = new List<(string Titulo, string Texto)>();
        // Errors come from the guide itself here, not from ControlLinhas as in the saved-line
        // test.
        g.ShowPopupErro = (_, e) => erros.Add(e);
        var fechar = new Comando();
        g.ComandoCloseImportarPopup = fechar;
        await c.Fix(g, 0, 0);
        var linha = Fabrica.CreateLineString(Xy((0, 0), (100, 0)));

        // With no path set on the dialog, import fails with ErroImportandoShp.
        await Executar(g.ComandoImportarLinhas);
        Assert.Equal(StringsNavegacao.ErroImportandoShp, erros[^1].Texto);

        var shp = Shape("a", linha);
        var outroDbf = Path.Combine(Path.GetDirectoryName(shp)!, "b.dbf");
        // A .dbf copied under another base name is paired with a.shp, which import refuses as
        // mismatched.
        File.Copy(Path.ChangeExtension(shp, ".dbf"), outroDbf);
        Abrir(c, shp, outroDbf);
        await Executar(g.ComandoImportarLinhas);
        Assert.Equal(StringsNavegacao.ArquivoShpDbfDiferentes, erros[^1].Texto);
        Assert.False(g.LinhasImported);

        // A polygon-only shapefile contains no lines.
        Abrir(c, Shape("poligono", Fabrica.CreatePolygon(Xy((0, 0), (0, 100), (100, 100), (0, 0)))));
        await Executar(g.ComandoImportarLinhas);
        Assert.Equal(StringsNavegacao.ArquivoNaoContemLinhas, erros[^1].Texto);
        Assert.False(g.LinhasImported);

        // More than 20 km away: staged, then refused on loading.
        Abrir(c, Shape("longe", Fabrica.CreateLineString(Xy((20_100, 0), (20_200, 0)))));
        // Staging does not check distance, so the far file is accepted at first.
        await Executar(g.ComandoImportarLinhas);
        Assert.True(g.LinhasImported);
        await Executar(g.ComandoCarregarShapes);
        Assert.Equal(StringsNavegacao.LinhaDistante, erros[^1].Titulo);
        // Four errors in all, one per refusal, and the popup was never closed.
        Assert.Equal(4, erros.Count);
        Assert.Empty(fechar.Parametros);
        Assert.False(g.ImportingLines || g.ControlLinhas.LinhaAbCriada);
        Assert.Empty(Linhas(c));
    }

    [Fact]
    public async Task CancelarCriacao_E_LimparLinhas()
    {
        using var c = new Cenario();
        var g = await ComLinhaAB(c);
        var l = g.ControlLinhas;
        // Reads the single A marker's position anew on each call.
        var marcadorA = () => Assert.Single(Imagens(c, ImageType.MarkerIndexA)).Posicao;

        // Free curve: clearing keeps the parallels unless forced.
        l.MenuTipoLinhaSelecionado = TipoLinha.CurvaLivre;
        // With CurvaLivre selected, a plain clear removes the name, the A marker and the thick AB
        // line, but keeps the seven parallels and the created flag.
        await l.ClearLinesAndPoints();
        Assert.Equal(("", 0.0), (l.NomeDaLinha, marcadorA().X));
        Assert.Empty(Linhas(c, 1.5f));
        Assert.Equal(7, Linhas(c).Count);
        Assert.True(l.LinhaAbCriada);
        // forceClear drops the parallels and the created flag as well.
        await l.ClearLinesAndPoints(forceClear: true);
        Assert.Empty(Linhas(c));
        Assert.False(l.LinhaAbCriada);

        // A line being created is cancelled: markers reset, nothing saved.
        l.MenuTipoLinhaSelecionado = TipoLinha.Reta;
        await c.Fix(g, 200, 0);
        await g.MarcarPontoA();
        // Between A and B the controller is in creating state, with the A marker at the fix.
        Assert.True(l.CriandoLinha);
        Assert.True(marcadorA().Distance(Utm(g, 200, 0)) < 0.01);
        await l.CancelarCriacaoLinhas();
        // Cancelling empties A's points and clears both flags.
        Assert.Equal((false, false, 0), (l.CriandoLinha, l.LinhaAbCriada, l.PontoA!.Pontos.Count));
        Assert.Equal(0, marcadorA().X);
        // The planning still holds only the three curves from ComLinhaAB.
        Assert.Equal(3, (await Planejamento(c)).Count);
    }
}

/// <summary>
/// Direct checks of the polyline and point helpers on plain X/Y coordinates.
/// </summary>
public class VeiculoExtensionsTests
{
    private static PolyLine2D L(params (double X, double Y)[] p) => new(p.Select(x => new Point2D(x.X, x.Y)), false);

    /// <summary>
    /// Rounds to 6 decimals so results of trigonometry compare exactly.
    /// </summary>
    private static (double, double)[] P(PolyLine2D l) => [.. l.Points.Select(p => (Math.Round(p.X, 6), Math.Round(p.Y, 6)))];

    [Fact]
    public void Simplificar_TiraColinearesPicosEDuplicados_CurvasParamNaMeiaVolta()
    {
        var grau = new ArcDegree(1);
        // The collinear middle vertex (5,0) is dropped, while the corner at (10,0) stays.
        Assert.Equal([(0, 0), (10, 0), (10, 10)], P(L((0, 0), (5, 0), (10, 0), (10, 10)).SimplifyPolyLine2D(0.1, grau)));
        // (9,0) doubles back one unit, a spike, and both it and (10,0) are removed.
        Assert.Equal([(0, 0), (20, 0)], P(L((0, 0), (10, 0), (9, 0), (20, 0)).SimplifyPolyLine2D(0.1, grau)));
        // The repeated (0,0) is removed.
        Assert.Equal([(0, 0), (5, 0)], P(L((0, 0), (0, 0), (5, 0)).SimplifyPolyLine2D(0.1, grau)));

        // A circle walked 10 degrees a vertex for 270 degrees: the curve version stops at the
        // half turn (the vertex at 180 degrees), the plain one keeps every vertex.
        var circulo = L([.. Enumerable.Range(0, 28).Select(k => (10 * Math.Cos(k * Math.PI / 18), 10 * Math.Sin(k * Math.PI / 18)))]);
        // 28 vertices at 10-degree steps span 0 to 270 degrees, and the plain version keeps all
        // 28.
        Assert.Equal(28, circulo.SimplifyPolyLine2D(0.1, grau).Length);
        var curva = circulo.SimplifyPolyLine2DCurves(0.1, grau);
        // 19 vertices are 0 through 180 degrees in 10-degree steps, so the last one is (-10, 0).
        Assert.Equal(19, curva.Length);
        Assert.Equal((-10, 0), P(curva)[^1]);
    }

    [Fact]
    public void PerpendicularExtensaoTranslacaoESegmentacao()
    {
        // Perpendicular through the last point (0,10), 2500 each side along X.
        Assert.Equal([(-2500, 10), (2500, 10)], P(L((0, 0), (0, 10)).GetPerpendicularLine()));
        // Each end is pushed 5 further along its end segment: (0,0) to (-5,0) and (10,0) to
        // (15,0).
        Assert.Equal([(-5, 0), (0, 0), (10, 0), (15, 0)], P(L((0, 0), (10, 0)).ExtendPolyline(5)));
        // A single point has no direction and comes back unchanged.
        Assert.Equal([(1, 1)], P(L((1, 1)).ExtendPolyline(5)));

        // Positive to the right of the direction, negative to the left; corners stay at the distance.
        Assert.Equal([(3, 0), (3, 10)], P(VeiculoExtensions.TranslatePolyline(L((0, 0), (0, 10)), 3)));
        Assert.Equal([(-3, 0), (-3, 10)], P(VeiculoExtensions.TranslatePolyline(L((0, 0), (0, 10)), -3)));
        // The corner (0,10) moves to (1,9), 1 away from both legs.
        Assert.Equal([(1, 0), (1, 9), (10, 9)], P(VeiculoExtensions.TranslatePolyline(L((0, 0), (0, 10), (10, 10)), 1)));

        // 12 units with a maximum of 5 split into 3 equal pieces of 4.
        Assert.Equal([(0, 0), (4, 0), (8, 0), (12, 0)], P(L((0, 0), (12, 0)).SegmentPolyline(5)));
        // Each segment is split on its own: the 3-long one stays, the 12-long one becomes 3 pieces
        // of 4.
        Assert.Equal([(0, 0), (3, 0), (3, 4), (3, 8), (3, 12)], P(L((0, 0), (3, 0), (3, 12)).SegmentPolyline(5)));
    }

    [Fact]
    public void Distancias_QuadradoAoSegmento_LadoPeloRumo()
    {
        var (o, leste) = (new Point2D(0, 0), new Point2D(10, 0));
        // (3,4) projects inside the segment, so the squared distance is 4² = 16.
        Assert.Equal(16, new Point2D(3, 4).SquaredDistanceToSegment(o, leste), 6);
        // (13,4) projects past the end, so the squared distance is taken to (10,0): 3² + 4² = 25.
        Assert.Equal(25, new Point2D(13, 4).SquaredDistanceToSegment(o, leste), 6);
        // A zero-length segment gives the squared distance to its point: 3² + 4² = 25.
        Assert.Equal(25, new Point2D(3, 4).SquaredDistanceToSegment(o, o), 6);
        // The point lies below the segment, but the absolute distance is still 3.
        Assert.Equal(3, new Point2D(5, -3).MinDistancePointEdgeAbsolute(new Edge2D(o, leste)), 6);

        // Negative = left of the line as seen along the heading.
        var norte = new Edge2D(o, new Point2D(0, 10));
        var lesteDaLinha = new Point2D(5, 5);
        // Heading 0 along a north line, a point to the east is on the right: +5; heading 180 flips
        // it.
        Assert.Equal(5, lesteDaLinha.DistancePointSegment(norte, new ArcDegree(0)), 6);
        Assert.Equal(-5, lesteDaLinha.DistancePointSegment(norte, new ArcDegree(180)), 6);
        Assert.Equal(-5, new Point2D(-5, 5).DistancePointSegment(norte, new ArcDegree(0)), 6);
        var sulDaLinha = new Point2D(5, -5);
        // Along the east segment at heading 90, a point to the south is on the right: +5; heading
        // 270 flips it.
        Assert.Equal(5, sulDaLinha.DistancePointSegment(new Edge2D(o, leste), new ArcDegree(90)), 6);
        Assert.Equal(-5, sulDaLinha.DistancePointSegment(new Edge2D(o, leste), new ArcDegree(270)), 6);
    }
}
