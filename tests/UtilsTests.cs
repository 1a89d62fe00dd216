/*
 * Tests the navigation module's small utilities: CircularBuffer's wrap-around, overwriting when
 * full, indexer limits, resizing and clearing; a legend that maps values to colours;
 * BotaoBarraInfo3D ignoring clicks while its action runs; and whether the navigation strings
 * resolve.
 */
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Legendas;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Mathematics.Model.Drawing;
using Xunit;

namespace Testes;

/// <summary>The ring buffer, the exact-value legend, the info-bar button and the module's strings.</summary>
public class UtilsTests
{
    [Fact]
    public void BufferCircularDaVoltaESobrescreveOLadoOpostoQuandoCheio()
    {
        var buffer = new CircularBuffer<int>(3);
        foreach (var x in new[] { 1, 2, 3, 4 })
            buffer.AddToLastPosition(x);
        // Adding 4 to a full buffer of 3 drops the oldest element, 1.
        Assert.Equal([2, 3, 4], buffer.ToArray());
        Assert.Equal((3, 4), (buffer.Length, buffer.GetLast()));

        buffer.AddToFirstPosition(0); // full: the last element goes
        Assert.Equal([0, 2, 3], buffer.ToArray());
        buffer.AddToLastPosition(9); // full: the first element goes
        Assert.Equal([2, 3, 9], buffer);

        var frente = new CircularBuffer<int>(3);
        frente.AddToFirstPosition(1);
        frente.AddToFirstPosition(2);
        // On a buffer that is not full, each front insertion goes before the earlier ones.
        Assert.Equal([2, 1], frente.ToList());
        frente.AddToLastPosition(3);
        // A back insertion lands after the front-added items.
        Assert.Equal([2, 1, 3], frente.ToArray());
    }

    [Fact]
    public void BufferCircularIndexadorEscreveSoDentroDoComprimento()
    {
        var buffer = new CircularBuffer<int>(3);
        foreach (var x in new[] { 1, 2, 3, 4 })
            buffer.AddToLastPosition(x);
        buffer[2] = 40; // the wrapped slot
        Assert.Equal([2, 3, 40], buffer.ToArray());

        var parcial = new CircularBuffer<int>(4);
        parcial.AddToLastPosition(5);
        // Index 1 is past the single stored element, so the write throws and Length stays 1.
        Assert.Throws<ArgumentException>(() => parcial[1] = 6);
        Assert.Equal(1, parcial.Length);
        Assert.Equal(0, parcial[2]); // reading past Length does not throw
    }

    [Fact]
    public void BufferCircularRedimensionaMantendoAOrdemELimpa()
    {
        var buffer = new CircularBuffer<int>(3);
        foreach (var x in new[] { 1, 2, 3, 4 })
            buffer.AddToLastPosition(x);
        // Growing to 5 keeps the order and frees room, so 5 is appended without dropping anything.
        buffer.Resize(5);
        buffer.AddToLastPosition(5);
        Assert.Equal([2, 3, 4, 5], buffer.ToArray());
        // Shrinking to 2 keeps the first two, 2 and 3, and drops the newer ones.
        buffer.Resize(2);
        Assert.Equal([2, 3], buffer.ToArray());
        Assert.Equal(2, buffer.Size);

        buffer.Clear();
        Assert.Empty(buffer);
        // GetLast on an empty buffer returns 0 instead of throwing.
        Assert.Equal(0, buffer.GetLast());

        // At size 0, adds at either end are ignored.
        buffer.Resize(0);
        buffer.AddToLastPosition(1);
        buffer.AddToFirstPosition(1);
        Assert.Equal((0, 0), (buffer.Length, buffer.Size));
    }

    [Fact]
    public void LegendaDaACorDoValorExatoSenaoAPadrao()
    {
        var legenda = new LegendaCustomColorCustomValuesStrategy(Colors.White, (3, Colors.Yellow), (0, Colors.Orange), (1, Colors.Red));
        // The results match truncation toward zero before lookup: 3.9 gives 3 (Yellow), -0.5 gives
        // 0 (Orange), and 2 has no entry, so White.
        Assert.Equal(Colors.Red, legenda.GetColor(1));
        Assert.Equal(Colors.White, legenda.GetColor(2));
        Assert.Equal(Colors.Yellow, legenda.GetColor(3.9f));
        Assert.Equal(Colors.Orange, legenda.GetColor(-0.5f));
        Assert.Equal(Colors.Yellow, legenda.GetPaint(3).Color);
        // Ranges come sorted by value, each covering one value.
        Assert.Equal([(0f, 0f), (1f, 1f), (3f, 3f)], legenda.GetRanges().Select(r => (r.Min, r.Max)));
        Assert.Equal([Colors.Orange, Colors.Red, Colors.Yellow], legenda.GetRanges().Select(r => r.Paint.Color));
    }

    [Fact]
    public void LegendaGuardaOPrimeiroDeValoresRepetidosESemValoresCobreTudoDeVermelho()
    {
        var repetida = new LegendaCustomColorCustomValuesStrategy(Colors.White, (2, Colors.Purple), (2, Colors.Red));
        // For a repeated value the first colour wins, and only one range is produced.
        Assert.Equal(Colors.Purple, repetida.GetColor(2));
        Assert.Equal(Colors.Purple, Assert.Single(repetida.GetRanges()).Color);

        var vazia = new LegendaCustomColorCustomValuesStrategy(Colors.White);
        var faixa = Assert.Single(vazia.GetRanges());
        // With no values, one red range spans the whole int range, while GetColor still falls back
        // to the default.
        Assert.Equal((Colors.Red, (float)int.MinValue, (float)int.MaxValue), (faixa.Color, faixa.Min, faixa.Max));
        Assert.Equal(Colors.White, vazia.GetColor(0));
    }

    [Fact]
    public async Task BotaoIgnoraCliqueEnquantoAAcaoRoda()
    {
        var cliques = 0;
        var fim = new TaskCompletionSource();
        var botao = new BotaoBarraInfo3D("teste", async () =>
        {
            cliques++;
            await fim.Task;
        });

        // The second click arrives while the first action is still awaiting, so it is ignored and
        // CanExecute is false.
        botao.Command.Execute(null);
        botao.Command.Execute(null);
        Assert.False(botao.Command.CanExecute(null));
        fim.SetResult();
        // Once the action completes the command enables again, and the third click runs, for 2
        // calls in all.
        await Esperar(() => botao.Command.CanExecute(null));
        botao.Command.Execute(null);
        Assert.Equal(2, cliques);
    }

    [Fact]
    public void StringsNavegacaoLeAsDozeChaves()
    {
        string[] textos =
        [
            StringsNavegacao.ArquivoNaoContemLinhas, StringsNavegacao.ArquivoShpDbfDiferentes, StringsNavegacao.ArquivoShpUmPoligono,
            StringsNavegacao.AveinteKmDistancia, StringsNavegacao.Bordadura, StringsNavegacao.Erro, StringsNavegacao.ErroImportandoShp,
            StringsNavegacao.Linha, StringsNavegacao.LinhaDistante, StringsNavegacao.Linhas, StringsNavegacao.SelecioneArquivoShp,
            StringsNavegacao.SelecioneArquivoShpComLinhas,
        ];
        // Every listed key resolves to a non-empty text.
        Assert.All(textos, t => Assert.False(string.IsNullOrEmpty(t)));
        Assert.Equal("Selecione um arquivo .shp com linhas", StringsNavegacao.SelecioneArquivoShpComLinhas);
    }

    private static async Task Esperar(Func<bool> condicao)
    {
        // Polls up to 200 times at 10 ms, about 2 s, then asserts.
        for (int i = 0; i < 200 && !condicao(); i++)
            await Task.Delay(10);
        Assert.True(condicao());
    }
}
