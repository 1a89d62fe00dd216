/*
 * Imports guidance lines and a border polygon from shapefiles for a vehicle controller and passes
 * them on to the base class controls. A pick command opens a .shp/.dbf pair, checks it and keeps
 * the parsed ShapeMap in a field. A separate load command later turns each kept map into
 * geographic geometry, chooses the axis order and rejects data far from the vehicle. It then
 * clears both picks whatever the outcome. Configuration checking and auto-configuration look up a
 * position sensor over the Bus, trying plain sensors before precise ones. Bindable properties call
 * QuandoMudar only when their value actually changes.
 */
#pragma warning disable MA0049
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;
using Solribex.Mathematics.Infraestrutura.Shapefile;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;

/// <summary>
/// Adds shapefile import on top of the generic vehicle controller. The pick handlers must run
/// before FuncaoComandoCarregarShapes, because loading works only from the maps they keep in
/// shapeMapLinhas and shapeMapBordadura.
/// </summary>
public class ControladorVeiculoGuia
    : ModeloControladorVeiculoGenerico
{
    public ControladorVeiculoGuia(Bus bus,
        OpenShapeFileDialog openShapeFileDialog,
        SynchronizationContext synchronizationContext,
        ControlLinhasVeiculo controlLinhas,
        ControlBoraduraVeiculo controlBordadura,
        ControlRealinhar controlRealinhar,
        ControlBandeira controlBandeira,
        ControlCheckpoint? controlCheckpoint = null)
        : base(bus, synchronizationContext, controlLinhas, controlBordadura, controlRealinhar, controlBandeira, controlCheckpoint)
    {
        this.openShapeFileDialog = openShapeFileDialog;

        // Fixes this controller's type identity at construction, so every instance reports the
        // same navigation controller type.
        IdentidadeTipoControlador = ServicoTipoControladorNavegacao.TipoControlador(
            IdentidadeTipoControladorNavegacao.MaquinaAgricolaHibridaGuia);

        // Each command is bound to a private handler in this class. The two import commands fill
        // the kept maps, the two delete commands clear them, and ComandoCarregarShapes consumes
        // them.
        ComandoImportarLinhas = new SynchronizedCommand(FuncaoImportarLinhas);
        ComandoApagarArquivoLinhaImportado = new SynchronizedCommand(FuncaoApagarArquivoLinhaImportado);
        ComandoImportarBordadura = new SynchronizedCommand(FuncaoComandoImportarBordadura);
        ComandoApagarArquivoBordaduraImportado = new SynchronizedCommand(FuncaoComandoApagarArquivoBordaduraImportado);

        ComandoCarregarShapes = new SynchronizedCommand(FuncaoComandoCarregarShapes);
    }

    /// <summary>
    /// Opens the .shp/.dbf stream pair. Both import handlers own the returned streams and must
    /// dispose them on every path.
    /// </summary>
    private readonly OpenShapeFileDialog openShapeFileDialog;

    /// <summary>
    /// Holds the picked line and border files between the pick and the load. A null value means
    /// nothing is picked, and loading then treats that part as already done.
    /// </summary>
    private ShapeMap? shapeMapLinhas;
    private ShapeMap? shapeMapBordadura;

    public string LinhasImportadasInfo
    {
        get => _linhasImportadasInfo;
        set
        {
            // Uses an ordinal comparison, so text that differs only by case still counts as a
            // change and raises a notification.
            if (string.Equals(_linhasImportadasInfo, value, StringComparison.Ordinal)) return;
            _linhasImportadasInfo = value;
            QuandoMudar();
        }
    }
    /// <summary>
    /// Hides the backing field from the debugger so that only the property shows. The same pattern
    /// repeats for the other backing fields below.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _linhasImportadasInfo = StringsNavegacao.SelecioneArquivoShpComLinhas;

    public bool LinhasImported
    {
        get => _linhasImported;
        set
        {
            if (_linhasImported == value) return;
            _linhasImported = value;
            QuandoMudar();
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _linhasImported;

    public string BordaduraImportadaInfo
    {
        get => _bordaduraImportadaInfo;
        set
        {
            if (string.Equals(_bordaduraImportadaInfo, value, StringComparison.Ordinal)) return;
            _bordaduraImportadaInfo = value;
            QuandoMudar();
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _bordaduraImportadaInfo = StringsNavegacao.SelecioneArquivoShpComLinhas;

    public bool BordaduraImported
    {
        get => _bordaduraImported;
        set
        {
            if (_bordaduraImported == value) return;
            _bordaduraImported = value;
            QuandoMudar();
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _bordaduraImported;

    public bool ImportingLines
    {
        get => _importingLines;
        // Only FuncaoComandoImportarLinhas changes this flag. It turns it on before the background
        // import and turns it off through the SynchronizationContext afterwards.
        private set
        {
            if (_importingLines == value) return;
            _importingLines = value;
            QuandoMudar();
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _importingLines;

    public ICommand ComandoImportarLinhas { get; }

    public ICommand ComandoApagarArquivoLinhaImportado { get; }

    public ICommand ComandoImportarBordadura { get; }

    public ICommand ComandoApagarArquivoBordaduraImportado { get; }

    /// <summary>
    /// Set from outside the class and may stay unassigned. It is invoked with a null-conditional
    /// call only after both the lines and the border load succeed.
    /// </summary>
    public ICommand ComandoCloseImportarPopup
    {
        get => _comandoCloseImportarPopup;
        set
        {
            if (Equals(_comandoCloseImportarPopup, value)) return;
            _comandoCloseImportarPopup = value;
            QuandoMudar();
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ICommand _comandoCloseImportarPopup;

    public ICommand ComandoCarregarShapes { get; }

    public override async Task<bool> ChecarConfiguracao(CancellationToken cancellationToken = default)
    {
        // Configuration fails early when there is no controlled device or when its position-sensor
        // slot has no component identity.
        if (DispositivoControlando == null) return false;

        if (DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente == null) return false;

        var sensorPosicao = await Bus.Send(
            new ObterSensorPosicao(
                Solicitante: Solicitante,
                IdentidadeSensorPosicao: DispositivoControlando.ComponenteTeoricoSensorPosicao
                    .IdentidadeComponente,
                RetornarEstado: true,
                SendEvent: true),
            cancellationToken).WithSync();
        // The identity is first looked up as a plain position sensor. Only when that lookup yields
        // no value is the same identity tried as a precise sensor, so either kind satisfies the
        // check.
        if (!sensorPosicao.TryGetValue(out _, out _))
        {
            var sensorPosicaoPreciso = await Bus.Send(
                new ObterSensorPosicaoPreciso(
                    Solicitante: DispositivoControlando.Identidade.IdentidadeDispositivo,
                    IdentidadeSensorPosicaoPreciso: DispositivoControlando
                        .ComponenteTeoricoSensorPosicao.IdentidadeComponente,
                    RetornarEstado: true,
                    SendEvent: true),
                cancellationToken).NoSync();
            if (!sensorPosicaoPreciso.TryGetValue(out _, out _))
                return false;
        }


        // In mock mode the check passes once a position sensor is found, without requiring
        // ComponenteTeorico1 to be assigned.
        if (Mock)
            return true;

        if (DispositivoControlando.ComponenteTeorico1.IdentidadeComponente == null) return false;

        return true;
    }

    public override async Task<bool> ConfigurarAutomaticamente(CancellationToken cancellationToken = default)
    {
        if (DispositivoControlando == null) return false;

        // The device's microcontroller is resolved from its electronic identity, and both sensor
        // queries below are scoped to that microcontroller.
        var identidadeMicrocontrolador = await ServicoSessaoDeTrabalho.ObterMicrocontrolador(Bus,
            Solicitante, DispositivoControlando.IdentidadeEletronica, cancellationToken).WithSync();

        var cstSensoresPosicao = await Bus.Send(
            new ObterTodosSensoresPosicao(
                Solicitante: Solicitante,
                IdentidadeMicrocontrolador: identidadeMicrocontrolador),
            cancellationToken).WithSync();
        // The first plain position sensor on the microcontroller is preferred. Failing that, its
        // first precise sensor is used. When neither exists, auto-configuration fails and nothing
        // is assigned.
        if (cstSensoresPosicao.TryGetValue(out var sensoresPosicao, out _) && sensoresPosicao.Length > 0)
        {
            DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = sensoresPosicao[0].Identidade;
        }
        else
        {
            var cstSensoresPosicaoPreciso = await Bus.Send(
                new ObterTodosSensoresPosicaoPreciso(Solicitante, identidadeMicrocontrolador),
                cancellationToken).WithSync();
            if (!cstSensoresPosicaoPreciso.TryGetValue(
                    out var sensoresPosicaoPreciso,
                    out _) || sensoresPosicaoPreciso.Length == 0)
            {
                return false;
            }

            DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente =
                sensoresPosicaoPreciso[0].Identidade;
        }


        // Both branches return true. Reaching this point means a sensor identity has been assigned
        // to the device.
        if (Mock)
        {
            return true;
        }

        return true;
    }

    protected override async Task ControladorInicializado(CancellationToken cancellationToken)
    {
        // Adds nothing to start-up beyond the base behaviour. It is kept as an override point.
        await base.ControladorInicializado(cancellationToken).WithSync();
    }

    protected override async Task ControladorFinalizado(CancellationToken cancellationToken)
    {
        await base.ControladorFinalizado(cancellationToken).WithSync();
    }

    protected override Task TrocouPosicao(CancellationToken cancellationToken)
    {
        // The base position handling is started but not awaited. The caller gets a completed task
        // at once and does not wait for that work to finish.
        _ = base.TrocouPosicao(cancellationToken).NoSync();
        return Task.CompletedTask;
    }

    #region ControlLinhas

    private Task FuncaoApagarArquivoLinhaImportado()
    {
        // Clears the picked lines, resets the prompt and drops the kept map. A later load then
        // skips the lines part and reports success for it.
        LinhasImported = false;
        LinhasImportadasInfo = StringsNavegacao.SelecioneArquivoShpComLinhas;
        shapeMapLinhas = null;
        return Task.CompletedTask;
    }

    private async Task FuncaoImportarLinhas()
    {
        // The imported flag drops at the start, so a cancelled or rejected pick leaves it false
        // even if an earlier file had been accepted.
        LinhasImported = false;

        (var dadosShapefile, var dadosDbf, var fileName) = await openShapeFileDialog.OpenShapeFileAsync().WithSync();
        // Reading starts only when the dialog returned both streams and a non-empty file name.
        // Otherwise the generic import error is shown below.
        if (dadosShapefile != null && dadosDbf != null && fileName.Length > 0)
        {
            // On Android the .shp/.dbf name comparison is skipped, and the streams go straight to
            // reading without being cast to FileStream.
            if (OperatingSystem.IsAndroid())
            {
                // do nothing
            }
            else
            {
                var filenameShp = ((FileStream) dadosShapefile).Name;
                var filenameDbf = ((FileStream) dadosDbf).Name;
                // Removing the extension lets the two paths be compared. For example,
                // /dados/talhao1.shp and /dados/talhao1.dbf both become /dados/talhao1 and are
                // accepted. Pairing talhao1.shp with talhao2.dbf shows ArquivoShpDbfDiferentes
                // instead.
                var filenameShpNaked = filenameShp.Replace(".shp", string.Empty, StringComparison.InvariantCulture);
                var filenameDbfNaked = filenameDbf.Replace(".dbf", string.Empty, StringComparison.InvariantCulture);
                if (!filenameShpNaked.Equals(filenameDbfNaked, StringComparison.InvariantCulture))
                {
                    ShowPopupErro?.Invoke(this, (StringsNavegacao.Erro, StringsNavegacao.ArquivoShpDbfDiferentes));
                    await dadosShapefile.DisposeAsync()
                        .WithSync();
                    await dadosDbf.DisposeAsync()
                        .WithSync();
                    return;
                }
            }

            // Reading happens before the streams are disposed. Every exit path below disposes both
            // streams, so any new return has to do the same; LerShapeMap disposes them on a failed read.
            var shapeMap = await LerShapeMap(dadosShapefile, dadosDbf).WithSync();
            // Only polyline shapes count. Points or polygons in the same file are ignored here,
            // and a file with none is rejected.
            var polylineShapes = shapeMap.Shapes.OfType<PolyLineShape>()
                .ToList();
            if (polylineShapes.Count == 0)
            {
                LinhasImportadasInfo = StringsNavegacao.SelecioneArquivoShpComLinhas;
                shapeMapLinhas = null;
                ShowPopupErro?.Invoke(this,
                    (StringsNavegacao.Erro, StringsNavegacao.ArquivoNaoContemLinhas));
                await dadosShapefile.DisposeAsync()
                    .WithSync();
                await dadosDbf.DisposeAsync()
                    .WithSync();
                return;
            }

            // The map is only kept at this stage. Conversion and the distance check wait until the
            // load command runs.
            shapeMapLinhas = shapeMap;
            LinhasImportadasInfo = fileName;
            LinhasImported = true;

            await dadosShapefile.DisposeAsync()
                .WithSync();
            await dadosDbf.DisposeAsync()
                .WithSync();
        }
        else
        {
            ShowPopupErro?.Invoke(this, (StringsNavegacao.Erro, StringsNavegacao.ErroImportandoShp));
        }
    }


    /// <summary>
    /// Loads lines and then the border, and afterwards resets both picks and their texts whatever
    /// the results were. A failed part therefore has to be picked again. The import popup closes
    /// only when both parts returned true.
    /// </summary>
    private async Task FuncaoComandoCarregarShapes()
    {
        // A UTM zone is required, because both load steps convert positions to UTM metres for the
        // distance check.
        if (ZonaUtm == null)
        {
            ShowPopupErro?.Invoke(this, (StringsNavegacao.Erro, "Zona UTM não definida"));
            return;
        }

        var linhasImportadas = await FuncaoCarregarLinhasImportadas().WithSync();
        var bordaduraImportada = await FuncaoCarregarBordaduraImportada().WithSync();

        BordaduraImported = false;
        LinhasImported = false;
        BordaduraImportadaInfo = StringsNavegacao.SelecioneArquivoShpComLinhas;
        LinhasImportadasInfo = StringsNavegacao.SelecioneArquivoShpComLinhas;
        shapeMapLinhas = null;
        shapeMapBordadura = null;

        if (linhasImportadas && bordaduraImportada)
        {
            ComandoCloseImportarPopup?.Execute(null);
        }
    }

    /// <summary>
    /// Returns true when no lines are kept, counting an empty pick as success. Otherwise it returns
    /// false after any error popup, and true once the lines have been handed to the background
    /// import.
    /// </summary>
    private async Task<bool> FuncaoCarregarLinhasImportadas()
    {
        if (shapeMapLinhas != null)
        {
            var polylineShapes = shapeMapLinhas.Shapes.OfType<PolyLineShape>()
                .ToList();
            if (polylineShapes.Count == 0)
            {
                ShowPopupErro?.Invoke(this,
                    (StringsNavegacao.Erro, $"{StringsNavegacao.ErroImportandoShp} {StringsNavegacao.Linhas}"));
                return false;
            }

            GeoPolyLine2D[]? linhasYX = null;
            GeoPolyLine2D[]? linhasXY = null;

            try
            {
                // Each polyline is built twice, once with Y as the first coordinate and once with
                // X. If one conversion throws, that array stays null and the other reading is used
                // alone.
                linhasYX = polylineShapes.SelectMany(x =>
                        x.PolyLines.Select(y => new GeoPolyLine2D(y.Points.Select(point =>
                            new Position2D(new ArcDegree(point.Y), new ArcDegree(point.X))).ToArray())))
                    .ToArray();
            }
            catch (Exception)
            {
            }

            try
            {
                linhasXY = polylineShapes.SelectMany(x =>
                        x.PolyLines.Select(y => new GeoPolyLine2D(y.Points.Select(point =>
                            new Position2D(new ArcDegree(point.X), new ArcDegree(point.Y))).ToArray())))
                    .ToArray();
            }
            catch (Exception)
            {
            }

            GeoPolyLine2D[]? linhasParaPerguntar;
            if (linhasYX != null && linhasXY != null)
            {
                // Only the first point of the first polyline decides the axis order for every line
                // in the file.
                var posicaoVeiculo = StatusControlador.SensorPosicao.Posicao;
                var primeiroPoint = polylineShapes.First()
                    .PolyLines.First()
                    .Points[0];
                var primeiroPointToYX =
                    new Position2D(new ArcDegree(primeiroPoint.Y), new ArcDegree(primeiroPoint.X));
                var primeiroPointToXY =
                    new Position2D(new ArcDegree(primeiroPoint.X), new ArcDegree(primeiroPoint.Y));

                var distYX = posicaoVeiculo.Distance(primeiroPointToYX);
                var distXY = posicaoVeiculo.Distance(primeiroPointToXY);
                // Shapefiles give no reliable axis order, so the first point of the first line is
                // read both as (Y, X) and as (X, Y) and the reading nearer the vehicle wins.
                // Example: a point stored as (X=-47.5, Y=-15.8) becomes latitude -15.8, longitude
                // -47.5 under Y/X. If the vehicle sits near there, Y/X is closer and linhasYX is
                // used for every line. On a tie linhasXY is chosen.
                linhasParaPerguntar = distYX < distXY ? linhasYX : linhasXY;
            }
            else
            {
                linhasParaPerguntar = linhasYX ?? linhasXY;
            }

            // Fails when neither reading could be built or when the chosen reading has no lines.
            if (linhasParaPerguntar == null || linhasParaPerguntar.Length == 0)
            {
                ShowPopupErro?.Invoke(this,
                    (StringsNavegacao.Erro, $"{StringsNavegacao.ErroImportandoShp} {StringsNavegacao.Linhas}"));
                return false;
            }

            //Distance check
            var positionMetreMachineCentre = UtmConversions.ToUtm(StatusControlador.SensorPosicao.Posicao, ZonaUtm).ToMetrePoint();
            // Keeps the smallest distance from the vehicle to any vertex of any line. The distance
            // is measured to vertices, not to the segments between them.
            var distanceToAbPoint = double.MaxValue;
            foreach (var polyLine in linhasParaPerguntar)
            {
                var abPointsMetre = UtmConversions.ToUtm(polyLine, ZonaUtm).ToMetrePolyLine();
                foreach (var abPoint in abPointsMetre)
                {
                    var distance = positionMetreMachineCentre.Distance(abPoint);
                    if (distance < distanceToAbPoint)
                    {
                        distanceToAbPoint = distance;
                    }
                }
            }

            // The UTM points are in metres, so 20000 means 20 km. For example, if the nearest
            // vertex is 25,000 m away the file is rejected. At 19,000 m the import goes ahead.
            if (distanceToAbPoint > 20000)
            {
                ShowPopupErro?.Invoke(this,
                    (StringsNavegacao.LinhaDistante, $"{StringsNavegacao.Linha} {StringsNavegacao.AveinteKmDistancia}"));
                return false;
            }

            // This returns as soon as the background import has started, not when it finishes, so
            // true here does not mean the lines have been fully imported.
            await FuncaoComandoImportarLinhas(linhasParaPerguntar).WithSync();

            shapeMapLinhas = null;
            return true;
        }

        return true;
    }

    #endregion

    #region BordaduraImportada

    private async Task FuncaoComandoImportarBordadura()
    {
        // As with lines, the imported flag drops before the dialog opens, so any failed pick
        // leaves it false.
        BordaduraImported = false;

        (var dadosShapefile, var dadosDbf, var fileName) = await openShapeFileDialog.OpenShapeFileAsync().WithSync();
        if (dadosShapefile != null && dadosDbf != null && fileName.Length > 0)
        {
            if (OperatingSystem.IsAndroid())
            {
                // do nothing
            }
            else
            {
                var filenameShp = ((FileStream) dadosShapefile).Name;
                var filenameDbf = ((FileStream) dadosDbf).Name;
                var filenameShpNaked = filenameShp.Replace(".shp", string.Empty, StringComparison.InvariantCulture);
                var filenameDbfNaked = filenameDbf.Replace(".dbf", string.Empty, StringComparison.InvariantCulture);
                if (!filenameShpNaked.Equals(filenameDbfNaked, StringComparison.InvariantCulture))
                {
                    ShowPopupErro?.Invoke(this, (StringsNavegacao.Erro, StringsNavegacao.ArquivoShpDbfDiferentes));
                    await dadosShapefile.DisposeAsync()
                        .WithSync();
                    await dadosDbf.DisposeAsync()
                        .WithSync();
                    return;
                }
            }

            // A read failure propagates out of this handler after LerShapeMap has disposed both
            // streams.
            var shapeMap = await LerShapeMap(dadosShapefile, dadosDbf).WithSync();

            var polygonShapes = shapeMap.Shapes.OfType<PolygonShape>()
                .ToList();
            // This condition is equivalent to a count other than exactly one. Zero polygons and
            // two or more are both rejected with ArquivoShpUmPoligono.
            if (!(polygonShapes.Count <= 1 && polygonShapes.Count != 0))
            {
                BordaduraImportadaInfo = StringsNavegacao.SelecioneArquivoShp;
                shapeMapBordadura = null;
                ShowPopupErro?.Invoke(this,
                    (StringsNavegacao.Erro, StringsNavegacao.ArquivoShpUmPoligono));
                await dadosShapefile.DisposeAsync()
                    .WithSync();
                await dadosDbf.DisposeAsync()
                    .WithSync();
                return;
            }

            // The single polygon map is kept for FuncaoCarregarBordaduraImportada, and the streams
            // are disposed because the parsed map no longer needs them.
            shapeMapBordadura = shapeMap;
            BordaduraImportadaInfo = fileName;
            BordaduraImported = true;

            await dadosShapefile.DisposeAsync()
                .WithSync();
            await dadosDbf.DisposeAsync()
                .WithSync();
        }
        else
        {
            ShowPopupErro?.Invoke(this, (StringsNavegacao.Erro, StringsNavegacao.ErroImportandoShp));
        }
    }

    /// <summary>
    /// Clears the picked border and resets its text to the same prompt used at construction.
    /// </summary>
    private Task FuncaoComandoApagarArquivoBordaduraImportado()
    {
        BordaduraImported = false;
        BordaduraImportadaInfo = StringsNavegacao.SelecioneArquivoShpComLinhas;
        shapeMapBordadura = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Follows the same steps as the lines load, but for one polygon. It returns true when nothing
    /// is kept, false after any error popup, and true once ImportarBordadura has completed.
    /// </summary>
    private async Task<bool> FuncaoCarregarBordaduraImportada()
    {
        if (shapeMapBordadura != null)
        {
            var polygonShapes = shapeMapBordadura.Shapes.OfType<PolygonShape>()
                .ToList();
            if (polygonShapes.Count != 1)
            {
                ShowPopupErro?.Invoke(this, (StringsNavegacao.Erro, StringsNavegacao.ErroImportandoShp + " " + StringsNavegacao.Bordadura));
                return false;
            }

            GeoPolygon2D? bordaduraYX = null;
            GeoPolygon2D? bordaduraXY = null;

            try
            {
                // Only the first ring of the single polygon is taken from each reading. Any
                // further rings are ignored.
                bordaduraYX = polygonShapes.SelectMany(p => p.Polygons.Select(x =>
                        new GeoPolygon2D(x.PolyLine2D.Points.Select(
                            point => new Position2D(new ArcDegree(point.Y), new ArcDegree(point.X)))
                            .ToArray())))
                    .FirstOrDefault();
            }
            catch (Exception)
            {
            }

            try
            {
                bordaduraXY = polygonShapes.SelectMany(p => p.Polygons.Select(x =>
                        new GeoPolygon2D(x.PolyLine2D.Points.Select(
                            point => new Position2D(new ArcDegree(point.X), new ArcDegree(point.Y)))
                            .ToArray())))
                    .FirstOrDefault();
            }
            catch (Exception)
            {
            }

            GeoPolygon2D? linhaBordaduraImportadaToPerguntar;
            if (bordaduraYX != null && bordaduraXY != null)
            {
                // The axis order is chosen by the polygon's first vertex, read both ways, against
                // the vehicle position. On equal distances the X-first reading wins.
                var posicaoVeiculo = StatusControlador.SensorPosicao.Posicao;
                var primeiroPoint = polygonShapes.First().Polygons.First().PolyLine2D.Points[0];
                var primeiroPointToYX =
                    new Position2D(new ArcDegree(primeiroPoint.Y), new ArcDegree(primeiroPoint.X));
                var primeiroPointToXY =
                    new Position2D(new ArcDegree(primeiroPoint.X), new ArcDegree(primeiroPoint.Y));

                var distYX = posicaoVeiculo.Distance(primeiroPointToYX);
                var distXY = posicaoVeiculo.Distance(primeiroPointToXY);
                linhaBordaduraImportadaToPerguntar = distYX < distXY ? bordaduraYX : bordaduraXY;
            }
            else
            {
                linhaBordaduraImportadaToPerguntar = bordaduraYX ?? bordaduraXY;
            }

            if (linhaBordaduraImportadaToPerguntar == null)
            {
                ShowPopupErro?.Invoke(this,
                    (StringsNavegacao.Erro,
                        $"{StringsNavegacao.ErroImportandoShp} {StringsNavegacao.Linhas} {StringsNavegacao.Bordadura}"));
                return false;
            }

            //Distance check
            var positionMetreMachineCentre = UtmConversions.ToUtm(StatusControlador.SensorPosicao.Posicao, ZonaUtm).ToMetrePoint();
            var distanceToAbPoint = double.MaxValue;
            // The polygon is converted to UTM metres, and its outline vertices are checked against
            // the vehicle position with the same 20000 m limit used for lines.
            var polylineMetre = UtmConversions.ToUtm(linhaBordaduraImportadaToPerguntar.Value, ZonaUtm).ToMetrePolygon().PolyLine2D;
            foreach (var abPoint in polylineMetre)
            {
                var distance = positionMetreMachineCentre.Distance(abPoint);
                if (distance < distanceToAbPoint)
                {
                    distanceToAbPoint = distance;
                }
            }

            if (distanceToAbPoint > 20000)
            {
                ShowPopupErro?.Invoke(this,
                    (StringsNavegacao.Bordadura,
                        $"{StringsNavegacao.Bordadura} {StringsNavegacao.AveinteKmDistancia}"));
                return false;
            }

            // Unlike the lines import, this call is awaited, so the border is imported before the
            // kept map is cleared and true is returned.
            await ImportarBordadura(linhaBordaduraImportadaToPerguntar.Value, true).WithSync();
            shapeMapBordadura = null;
            return true;
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Reads the shapefile; a failed read disposes both streams before the error goes on.
    /// </summary>
    private static async Task<ShapeMap> LerShapeMap(Stream dadosShapefile, Stream dadosDbf)
    {
        try
        {
            return dadosShapefile.ReadShapeFile(dadosDbf);
        }
        catch
        {
            await dadosShapefile.DisposeAsync().WithSync();
            await dadosDbf.DisposeAsync().WithSync();
            throw;
        }
    }

    /// <summary>
    /// Returns a completed task at once, so an await on it does not wait for ControlLinhas to
    /// finish the import.
    /// </summary>
    private Task FuncaoComandoImportarLinhas(GeoPolyLine2D [] lines)
    {
        ImportingLines = true;
        // The import runs off the calling thread so the UI stays responsive. ImportingLines is
        // reset through the SynchronizationContext so that property-change notifications are
        // raised on the UI context, also when the import throws. If ControlLinhas is null, the
        // flag stays true.
        _ = Task.Run(async () =>
        {
            // If ControlLinhas is null no import happens.
            if (ControlLinhas != null)
            {
                try
                {
                    await ControlLinhas.ImportarLinhas(lines).WithSync();
                }
                finally
                {
                    SynchronizationContext.Post(_ => ImportingLines = false, null);
                }
            }
        });
        return Task.CompletedTask;
    }
}
