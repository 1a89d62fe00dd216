/*
 * Keeps an AB guidance line and a band of parallel lines on a map, and tracks which line a moving
 * vehicle is nearest to. Points A and B, or a stored or imported geographic line, are converted to
 * UTM metres. The AB line is simplified and extended, then translated sideways by multiples of
 * DistanciaEntreLinhas. Each translated line is cut into 5 m pieces whose start points go into a
 * KD-tree keyed by line index and segment index. Every position update looks up nearby segments,
 * publishes a signed distance, adds lines on the side the vehicle crossed toward, and redraws a
 * window of lines around LineNumber. InicializarControlLinhas must run first, because the other
 * methods send bus messages with identities it registers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Legendas;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision;
using Solribex.Mathematics.Model.Algebra.DoublePrecision;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.Legends;
using Solribex.Mathematics.Model.TimeDate;
using Solribex.Threading;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;

/// <summary>
/// Gerencia múltiplas linhas paralelas para navegação de veículos
/// </summary>
public partial class ControlLinhasVeiculo : IDisposable, INotifyPropertyChanged
{

    /// <summary>
    /// Raised by CriarLinhaAbGuardada with a title and a message when the stored line is too far
    /// from the reference position.
    /// </summary>
    public EventHandler<(string, string)>? ShowPopupErro;
    #region Fields

    private readonly Bus bus;
    private readonly SynchronizationContext synchronizationContext;

    /// <summary>
    /// Angular tolerance of 1 degree passed with distanciaSimplifyMeter to SimplifyPolyLine2D when
    /// the AB line is reduced.
    /// </summary>
    private readonly ArcDegree _deltaAngulo = new(1);
    /// <summary>
    /// Length used to slice every registered line before its points go into the KD-tree; a shorter
    /// length gives more tree points per line.
    /// </summary>
    private const float SegmentDistance = 5.0f; // metros
    /// <summary>
    /// Distance tolerance of 0.1 m used when the AB line is simplified.
    /// </summary>
    private readonly double distanciaSimplifyMeter = 0.1;
    private readonly UtmZoneRelative zonaUtm0;
    private readonly UtmZoneRelative zonaUtm1;
    #endregion

    #region Constructor

    public ControlLinhasVeiculo(Bus bus, SynchronizationContext synchronizationContext)
    {
        // Two relative UTM zones are built here, one from the origin and one from the 1°,1°
        // position, and kept in the readonly fields.
        var origem = Position2D.Zero;
        zonaUtm0 = new UtmZoneRelative(ref origem);
        var posicaoReferencia = new Position2D(new ArcDegree(1), new ArcDegree(1));
        zonaUtm1 = new UtmZoneRelative(ref posicaoReferencia);
        this.bus = bus;
        this.synchronizationContext = synchronizationContext;
    }

    #endregion
    #region Properties
    
 
    /// <summary>
    /// Drives most branches: Nula stops MarcarPontoA and MarcarPontoB, and CurvaLivre keeps
    /// parallel lines on clear, narrows search radii and changes when DistanceToSelectedLine is
    /// reset.
    /// </summary>
    public TipoLinha MenuTipoLinhaSelecionado
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Set to false at the start of every rebuild and to true only after the parallel lines are
    /// registered; FindSelectedLine does no search while it is false.
    /// </summary>
    public bool LinhaAbCriada
    {
        get;

        private set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }
    #region Config Propertys
    public double DistanciaCriacaoAb
    {
        get;

        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }
    #endregion
    /// <summary>
    /// Zone used for every conversion between geographic and UTM coordinates; MarcarPontoA,
    /// MarcarPontoB and CriarLinhaAb(GeoPolyLine2D) do nothing while it is null.
    /// </summary>
    public UtmZone ZonaUtm
    {
        get;

        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }
    #region Config Propertys

    /// <summary>
    /// Spacing in metres between neighbouring lines. Line number N is the extended AB line
    /// translated by N times this value. It also scales the KD-tree search radius and the
    /// thresholds in CreateMissingLines. The setter only notifies, so lines that already exist keep
    /// the old spacing until they are rebuilt.
    /// </summary>
    public float DistanciaEntreLinhas
    {
        get;

        set
        {
            
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    #endregion
    
    /// <summary>
    /// Number of the selected line relative to the AB line, which is 0. Negative numbers are
    /// translated by a negative distance and positive numbers by a positive one.
    /// </summary>
    public int LineNumber
    {
        get;
        private set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    } = 0;
    /// <summary>
    /// Signed offset from the nearest segment, computed by DistancePointSegment; it is forced to 0
    /// while a non-CurvaLivre line is being created.
    /// </summary>
    public float DistanceToSelectedLine
    {
        get;
        private set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    } = 0;


    /// <summary>
    /// Compared ordinally. A name containing "Livre" makes CriarLinhaAbGuardada build 3 lines
    /// instead of 7.
    /// </summary>
    public string NomeDaLinha
    {

        get;

        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    } = string.Empty;

    /// <summary>
    /// Called with each new AB line and its generated name so the line can be stored.
    /// </summary>
    public Func<GeoPolyLine2D, string, Task>? GuardarNovaLinhaNoPlanejamentoAction
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True while CreateMissingLines adds lines; position updates skip the search meanwhile. It is
    /// set through synchronizationContext.Send so the change is made on that context.
    /// </summary>
    public bool LoadingLines
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True from MarcarPontoA until MarcarPontoB or CancelarCriacaoLinhas.
    /// </summary>
    public bool CriandoLinha
    {
        get;
        private set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    } = false;


    public bool LinhaCurvaPausada
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    } = false;

    /// <summary>
    /// The setter passes the new value to MostrarLinhaPerpendicularCurvaLivre. While true, the flag
    /// also lets position updates search without an AB line and stops CriarLinhaAb(PolyLine2D) from
    /// saving the line.
    /// </summary>
    public bool CriacaoCurvaLivreAutomatica
    {
        get => criacaoCurvaLivreAutomatica;
        set
        {
            if (criacaoCurvaLivreAutomatica == value)
                return;
            criacaoCurvaLivreAutomatica = value;
            OnPropertyChanged();
            MostrarLinhaPerpendicularCurvaLivre(value).WithSync();
        }
    }
    public KilometrePerHour VelocidadeMinima
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    } = new(1f);

    /// <summary>
    /// Executed with the current geographic AB line, or with GeoPolyLine2D.Zero when the line is
    /// cleared.
    /// </summary>
    public ICommand? ComandoAlterarLinha 
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }
    public ICommand? GravarCurvaLivre 
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Segmented copy of the selected line, or PolyLine2D.Zero when selectedIndex is past the list,
    /// for example after ClearParallelLines empties it.
    /// </summary>
    public PolyLine2D SelectedLine =>
        selectedIndex < allSegmentedLines.Count ? allSegmentedLines[selectedIndex] : PolyLine2D.Zero;

    public bool ControlLinhasInicializado
    {
        get;
        private set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    #endregion
    #region Fields

    // Layers e identidades
    private IdentidadeMapaLayerMutavel? layerMutavelLinha;
    /// <summary>
    /// The AB line itself, drawn in the orange layer.
    /// </summary>
    private IdentidadeMapaLayerMutavelGeometria? identidadeLinhaAb;

    private IdentidadeMapaLayerMutavel? layerMutavelLinhasParalelas;
    /// <summary>
    /// Seven drawing slots. DrawLines writes the line for slot i to entry i, and the array stays at
    /// 7 even when parallelLinesCount is 3.
    /// </summary>
    private IdentidadeMapaLayerMutavelGeometria[]? identidadeLinhasParalelas = new IdentidadeMapaLayerMutavelGeometria[7];

    private IdentidadeMapaLayerMutavel? layerMutavelPontosAeB;
    private IdentidadeMapaLayerMutavelGeometria? identidadePointA;
    private IdentidadeMapaLayerMutavelGeometria? identidadePointB;
    private IdentidadeMapaLayerMutavel? layerMutavelLinhaCriacao;
    private IdentidadeMapaLayerMutavelGeometria? identidadeLinhaCriacao;

    /// <summary>
    /// Shares layerMutavelLinhaCriacao with the creation line.
    /// </summary>
    private IdentidadeMapaLayerMutavelGeometria? identidadeLinhaPerpendicularCurvaLivre;

    // Dados da linha/pontos
    private Position2D positionA = Position2D.Zero;
    /// <summary>
    /// Geographic positions of A and B; pointA and pointB hold the same points in UTM metres.
    /// </summary>
    private Position2D positionB = Position2D.Zero;

    //pontos utm
    private Point2D pointA = Point2D.Zero;
    private Point2D pointB = Point2D.Zero;

    // Linhas UTM

    private PolyLine2D linhaAbPolyline = new();
    /// <summary>
    /// Geographic form of the AB line, returned by MarcarPontoB once the parallel lines exist.
    /// </summary>
    private GeoPolyLine2D linhaAbGeopolyline = new();


    /// <summary>
    /// The AB line extended by 2500; every parallel line is a translation of it.
    /// </summary>
    private PolyLine2D linhaAbExtended = new(); //Essa linha é a maior possivel, e ajuda a calcular as menores linhas

    // Linhas Gerada para calculos e desenho
    private int parallelLinesCount = 7;
    /// <summary>
    /// Window of lines sent to the map when more lines exist than slots.
    /// </summary>
    private PolyLine2D[] displayedLines = new PolyLine2D[7]; // Só guarda a série de linhas desenhadas
    /// <summary>
    /// Unsegmented lines, in the same order and with the same index as allSegmentedLines.
    /// </summary>
    private List<PolyLine2D> allCreatedLinesForDrawing = new(); //Guarda todas as linhas criadas para desenho
    /// <summary>
    /// The index of a line in this list is the line ID stored in the KD-tree element IDs.
    /// </summary>
    private List<PolyLine2D> allSegmentedLines = new(); // Para calculo de perto longe, por isso é a maior quantidade de linhas que é calculada e segmentada
    /// <summary>
    /// Both maps are filled together in CreateAndRegisterTranslatedLine, with TryAdd, so a repeated
    /// line number keeps its first index.
    /// </summary>
    private Dictionary<int, int> lineIndexToNumber = new(); // Índice -> N
    private Dictionary<int, int> lineNumberToLineIndex = new(); // N -> linha

    // KD-Tree para busca dos segmentos mais próximos
    private TreeNode2D<KdTreePonitElement> nodes = new(24);

    // Seleção de linha
    private int selectedIndex = 0;

    // Criação curva
    private PolyLine2D linhaCriacao = PolyLine2D.Zero;

    /// <summary>
    /// Reset to 0 whenever A or B is marked on a curve type.
    /// </summary>
    private int contPontosGravacao = 0;


    /// <summary>
    /// Timestamp used in generated line names.
    /// </summary>
    private SolribexEpochDateTime gpsTime;

    private bool criacaoCurvaLivreAutomatica;
    /// <summary>
    /// Reset to Polygon2D.Zero when A is marked and when automatic free-curve creation restarts.
    /// </summary>
    private Polygon2D polygonCurvaLivreAutomatica = Polygon2D.Zero;



    #endregion
    #region Public Methods


    #region Metodos Publicos

    

  
    /// <summary>
    /// Método principal de atualização da posição
    /// </summary>
    public async Task TrocouPosicaoControlador(StatusSensorPosicao statusPosicao)

    {
        // The point is recorded first. The search then runs only when nothing is loading and at
        // least one holds: the AB line exists, the type is CurvaLivre, or automatic free-curve
        // creation is on. Otherwise a completed task is awaited.
        await GravarPontoCriacao(statusPosicao).WithSync();
        await (LoadingLines || !LinhaAbCriada && MenuTipoLinhaSelecionado != TipoLinha.CurvaLivre &&
            !criacaoCurvaLivreAutomatica
            ? Task.CompletedTask
            : FindSelectedLine(statusPosicao));
    }

    /// <summary>
    /// Cria todos os layers e identidades necessárias
    /// </summary>
    public async Task InicializarControlLinhas(IdentidadeMapa identidadeMapa, CancellationToken cancellationToken = default)
    {
        // Moves onto the stored synchronization context before any bus message or property
        // notification.
        await synchronizationContext.SwitchTo();

        // Each layer is registered only while its field is null, so a repeat call keeps the
        // existing layers. The line and image identities further down are registered again on
        // every call.
        if (layerMutavelLinha == null)
        {
            layerMutavelLinha = await bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.MutableLine),
                cancellationToken);
            // Checks that the bus returned a layer and passes the error message otherwise.
            Verify.Operation(layerMutavelLinha != null, "Erro ao cadastrar layer Linhas Ab");

            await bus.Send(new AlterarLegendaMutavel(layerMutavelLinha, new LegendaFixa(Colors.Orange)),
                cancellationToken);
            identidadeLinhaAb = await bus.Send(new CadastrarLinhaMutavel(layerMutavelLinha, PolyLine2D.Zero, 2, 0),
                cancellationToken);
        }

        if (layerMutavelLinhasParalelas == null)
        {
            layerMutavelLinhasParalelas = await bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.MutableLine),
                cancellationToken);
            Verify.Operation(layerMutavelLinhasParalelas != null, "Erro ao cadastrar layer linhas paralelas");

            // The parallel lines are yellow by default, value 0 is white and value 1 is red.
            // DrawLines sends 1 only for the middle slot, so the selected line shows in red.
            await bus.Send(
                new AlterarLegendaMutavel(layerMutavelLinhasParalelas,
                    new LegendaCustomColorCustomValuesStrategy(Colors.Yellow,
                        [(0, Colors.White), (1, Colors.Red)])), cancellationToken);
        }

        // Registers one empty line for each of the seven slots.
        for (int i = 0; i < identidadeLinhasParalelas.Length; i++)
        {
            identidadeLinhasParalelas[i] = await bus.Send(
                new CadastrarLinhaMutavel(layerMutavelLinhasParalelas, PolyLine2D.Zero, 1, 0), cancellationToken);
        }

        if (layerMutavelLinhaCriacao == null)
        {
            layerMutavelLinhaCriacao = await bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.MutableLine),
                cancellationToken);
            Verify.Operation(layerMutavelLinhaCriacao != null, "Erro ao cadastrar layer linha criação curvas");

            await bus.Send(new AlterarLegendaMutavel(layerMutavelLinhaCriacao,
                new LegendaFixa(Colors.Yellow, new Paint(0.5f, Colors.Yellow))), cancellationToken);
        }

        identidadeLinhaCriacao =
            await bus.Send(new CadastrarLinhaMutavel(layerMutavelLinhaCriacao, new PolyLine2D(), 0, 0), cancellationToken);
        identidadeLinhaPerpendicularCurvaLivre =
            await bus.Send(new CadastrarLinhaMutavel(layerMutavelLinhaCriacao, new PolyLine2D(), 0, 0), cancellationToken);

        if (layerMutavelPontosAeB == null)
        {
            layerMutavelPontosAeB = await bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.MutableImage),
                cancellationToken);
            Verify.Operation(layerMutavelPontosAeB != null, "Erro ao cadastrar layer de Mutavel de pontos A e B");
        }

        // The marker images are registered with CancellationToken.None, not with the caller's
        // token.
        identidadePointA = await bus.Send(
            new CadastrarImagemMutavel(layerMutavelPontosAeB, ImageType.MarkerIndexA, Point2D.Zero), CancellationToken.None);
        identidadePointB = await bus.Send(
            new CadastrarImagemMutavel(layerMutavelPontosAeB, ImageType.MarkerIndexB, Point2D.Zero), CancellationToken.None);

        // A fresh tree replaces the previous one so that no segments from earlier lines remain.
        nodes?.Dispose();
        nodes = new TreeNode2D<KdTreePonitElement>(24);

        ControlLinhasInicializado = true;
    }

    public async Task FinalizarControlLinhas()
    {
        // Each layer present is unregistered and its identities are cleared. After that the tree
        // is disposed and the flags drop to false.
        await synchronizationContext.SwitchTo();

        if (layerMutavelPontosAeB != null)
        {
            AvisosMapa aviso = await bus.Send(new DescadastrarLayerMutavel(layerMutavelPontosAeB));
            // The result must be AvisosMapa.Ok for the check to pass.
            Verify.Operation(aviso == AvisosMapa.Ok, "Erro ao cadastre layer Pontos A B");
            layerMutavelPontosAeB = null;
            identidadePointA = null;
            identidadePointB = null;
        }

        if (layerMutavelLinha != null)
        {
            AvisosMapa aviso = await bus.Send(new DescadastrarLayerMutavel(layerMutavelLinha));
            Verify.Operation(aviso == AvisosMapa.Ok, "Erro ao descadastrar layer Linhas Ab");
            layerMutavelLinha = null;
            identidadeLinhaAb = null;
        }

        if (layerMutavelLinhasParalelas != null)
        {
            AvisosMapa aviso = await bus.Send(new DescadastrarLayerMutavel(layerMutavelLinhasParalelas));
            Verify.Operation(aviso == AvisosMapa.Ok, "Erro ao descadastrar layer Linhas Paralelas");
            layerMutavelLinhasParalelas = null;
            // The identity array is replaced so that later draws skip the identities of the layer
            // that was removed. It keeps all 7 slots, whatever line is loaded now.
            identidadeLinhasParalelas = new IdentidadeMapaLayerMutavelGeometria[7];
        }

        if (layerMutavelLinhaCriacao != null)
        {
            AvisosMapa aviso = await bus.Send(new DescadastrarLayerMutavel(layerMutavelLinhaCriacao));
            Verify.Operation(aviso == AvisosMapa.Ok, "Erro ao descadastrar layer linha criação curva");
            layerMutavelLinhaCriacao = null;
        }

        // Cleared before the tree is disposed, so position updates stop searching it.
        LinhaAbCriada = false;
        Dispose();
        ControlLinhasInicializado = false;
    }

    /// <summary>
    /// Marca primeiro ponto (A)
    /// </summary>
    public async Task MarcarPontoA(Position2D posA)
    {
        // Needs a line type other than Nula and a UTM zone.
        if (MenuTipoLinhaSelecionado == TipoLinha.Nula || ZonaUtm == null)
            return;

        // Any earlier line and markers are cleared. With CurvaLivre selected the parallel lines
        // survive, because ClearLinesAndPoints is called without forceClear.
        await ClearLinesAndPoints().WithSync();


        positionA = posA;
        // Converted to UTM and then to a metre point, which is the form the map markers and the
        // line building use.
        pointA = UtmConversions.ToUtm(ref positionA, ZonaUtm).ToMetrePoint();

        await bus.Send(new AlterarImagemMutavel(identidadePointA!, ImageType.MarkerIndexA, pointA, 1.5f));

        CriandoLinha = true;
        // For curve types the creation polyline starts at A and the counters are reset.
        if (MenuTipoLinhaSelecionado is TipoLinha.CurvaLivre or TipoLinha.CurvaLivreAutomatica)
        {
            polygonCurvaLivreAutomatica = Polygon2D.Zero;
            linhaCriacao = new PolyLine2D([pointA]);
            contPontosGravacao = 0;
        }
    }

    /// <summary>
    /// Marca segundo ponto (B) e completa a linha
    /// </summary>
    public async Task<GeoPolyLine2D> MarcarPontoB(Position2D posB)
    {
        if (MenuTipoLinhaSelecionado == TipoLinha.Nula || ZonaUtm == null)
            return GeoPolyLine2D.Zero;

        positionB = posB;
        // B goes through the same conversion as A, so both points share the zone.
        pointB = UtmConversions.ToUtm(ref positionB, ZonaUtm).ToMetrePoint();

        await bus.Send(new AlterarImagemMutavel(identidadePointB!, ImageType.MarkerIndexB, pointB, 1.5f));

        // Builds the line from A and B; CriandoLinha is cleared only after this completes.
        await CriarLinha();
        CriandoLinha = false;

        // Limpa layer de criação
        await bus.Send(new AlterarLinhaMutavel(identidadeLinhaCriacao!, PolyLine2D.Zero, 0, 0));
        linhaCriacao = PolyLine2D.Zero;


        if (MenuTipoLinhaSelecionado is TipoLinha.CurvaLivre or TipoLinha.CurvaLivreAutomatica)
        {
            contPontosGravacao = 0;
            LinhaCurvaPausada = false;

            // The perpendicular guide is shown again only for CurvaLivre with the automatic flag,
            // and only when the AB line's Length is above 1.
            if (MenuTipoLinhaSelecionado == TipoLinha.CurvaLivre &&  CriacaoCurvaLivreAutomatica && linhaAbPolyline.Length > 1)
            {
                polygonCurvaLivreAutomatica = Polygon2D.Zero;
                await MostrarLinhaPerpendicularCurvaLivre(true).WithSync();
            }
        }

        // Returns Zero when building the parallel lines did not finish with LinhaAbCriada set.
        return LinhaAbCriada ? linhaAbGeopolyline : GeoPolyLine2D.Zero;
    }

    /// <summary>
    /// Cria linhas a partir de linha AB guardada
    /// </summary>
    /// <param name="position">Posição de referência</param>
    /// <param name="line">Linha AB guardada</param>
    /// <param name="novoNomeDaLinha"></param>
    /// <returns></returns>
    public async Task CriarLinhaAbGuardada(Position2D position, GeoPolyLine2D line, string novoNomeDaLinha)
    {
        // An empty line is ignored and leaves the current state unchanged.
        if (line.Length == 0 )
            return;
        LinhaAbCriada = false;

        var point = UtmConversions.ToUtm(ref position, ZonaUtm).ToMetrePoint();

        var linhaUtm = UtmConversions.ToUtm(ref line, ZonaUtm).ToMetrePolyLine();
        // Nearest vertex of the stored line to the reference position, measured in UTM metres to
        // vertices rather than to segments.
        double distMinima = double.MaxValue;
        foreach (var ponto in linhaUtm)
        {
            var distFromPoint = point.Distance(ponto);
            if (distFromPoint < distMinima)

                distMinima = distFromPoint;
        }

        // More than 20000 m, which is 20 km, away: the error popup is raised and nothing is built.
        if (distMinima > 20000)
        {
            ShowPopupErro?.Invoke(this, new(StringsNavegacao.LinhaDistante,
                $"{StringsNavegacao.Linha} {StringsNavegacao.AveinteKmDistancia}"));
            return;
        }
        
        NomeDaLinha = novoNomeDaLinha;
        // The match is case-sensitive: "CurvaLivre 1" gives 3 lines and "curva livre" gives 7.
        parallelLinesCount = novoNomeDaLinha.Contains("Livre", StringComparison.InvariantCulture) ? 3 : 7;

        linhaAbGeopolyline = line;
        linhaAbPolyline = linhaUtm;

        // Simplifies and extends; CriarLinhasParalelas then repeats both steps and registers the
        // lines without drawing them.
        await SimplifyAndExtendAbLine().NoSync();

        await CriarLinhasParalelas(false).NoSync();

        // The background task runs only after the lines were registered. CreateMissingLines adds
        // lines out to the reference position and draws them; then the AB line is drawn and the
        // command gets the original geographic line.
        await Task.Run(async () =>
        {
            if (!LinhaAbCriada)
                return;

            await CreateMissingLines(point).NoSync();
            await bus.Send(new AlterarLinhaMutavel(identidadeLinhaAb!, linhaAbPolyline, 1.5f, 0)).WithSync();
            ComandoAlterarLinha?.Execute(line);
        }).NoSync();

    }


    /// <summary>
    /// Cancela criação de linhas
    /// </summary>
    public async Task CancelarCriacaoLinhas()
    {
        // Only a creation still in progress is undone: the AB line, both markers and the creation
        // line are blanked. LinhaAbCriada is set to false in every case.
        if (CriandoLinha)
        {
            CriandoLinha = false;

            await bus.Send(new AlterarLinhaMutavel(identidadeLinhaAb!, PolyLine2D.Zero, 0, 0))
                .NoSync(); // Limpa a layer
            await bus.Send(new AlterarImagemMutavel(identidadePointA!, ImageType.MarkerIndexA, Point2D.Zero))
                .NoSync(); // Limpa a layer
            await bus.Send(new AlterarImagemMutavel(identidadePointB!, ImageType.MarkerIndexB, Point2D.Zero))
                .NoSync(); // Limpa a layer

            // Limpa layer de criação
            await bus.Send(new AlterarLinhaMutavel(identidadeLinhaCriacao!, PolyLine2D.Zero, 0, 0)).NoSync();
            linhaCriacao = PolyLine2D.Zero;

            await ClearLinesAndPoints().NoSync();
        }

        LinhaAbCriada = false;
    }

    /// <summary>
    /// Limpa linhas paralelas e pontos
    /// </summary>
    public async Task ClearLinesAndPoints(bool forceClear = false)
    {
        // Markers are moved to Point2D.Zero instead of being removed, and the name and the AB line
        // are blanked.
        positionA = Position2D.Zero;
        positionB = Position2D.Zero;

        pointA = Point2D.Zero;
        pointB = Point2D.Zero;
        await bus.Send(new AlterarImagemMutavel(identidadePointA!, ImageType.MarkerIndexA, pointA)).WithSync();
        await bus.Send(new AlterarImagemMutavel(identidadePointB!, ImageType.MarkerIndexB, pointB)).WithSync();

        NomeDaLinha = string.Empty;

        await bus.Send(new AlterarLinhaMutavel(identidadeLinhaAb!, PolyLine2D.Zero, 1.5f, 0)).WithSync();
        ComandoAlterarLinha?.Execute(GeoPolyLine2D.Zero);

        // With CurvaLivre the parallel lines, LineNumber and LinhaAbCriada stay as they are unless
        // forceClear is true.
        if (MenuTipoLinhaSelecionado != TipoLinha.CurvaLivre || forceClear)
        {
            LineNumber = 0;
            LinhaAbCriada = false;
            await ClearParallelLines().WithSync();
        }
    }
    /// <summary>
    /// Only the KD-tree is released; InicializarControlLinhas creates a new one, so the instance
    /// can be initialised again.
    /// </summary>
    public void Dispose()
    {
        nodes?.Dispose();
    }

    /// <summary>
    /// Importa linhas geográficas e converte para UTM
    /// </summary>
    public async Task ImportarLinhas(GeoPolyLine2D[] linhas)
    {
        // Called without forceClear, so with CurvaLivre the imported lines are appended after the
        // existing ones.
        await ClearLinesAndPoints(false).WithSync();

        // Each imported line is registered with its array position as its line number, so numbers
        // run 0..n-1 and are not centred on 0.
        for (int i = 0; i < linhas.Length; i++)
        {
            // Converte de geográfico para UTM
            var linha = UtmConversions.ToUtm(ref linhas[i], ZonaUtm).ToMetrePolyLine();
            CreateAndRegisterTranslatedLine(linha, i);
        }

        // Ajusta o selectedIndex e LineNumber baseado nas linhas paralelas
        selectedIndex = Math.Min(parallelLinesCount / 2, lineIndexToNumber.Count - 1);
        LineNumber = lineIndexToNumber[selectedIndex];

        await DrawLines().WithSync();
        LinhaAbCriada = true;
    }

    #endregion

    #region Metodos Privados

    private async Task SimplifyAndExtendAbLine()
    {
        // Uses the 0.1 m and 1° tolerances from the fields.
        linhaAbPolyline = linhaAbPolyline.SimplifyPolyLine2D(distanciaSimplifyMeter, _deltaAngulo);

        //Cria a linha extendida que vai ser base de calculo de todas as outras linhas
        linhaAbExtended = VeiculoExtensions.ExtendPolyline(linhaAbPolyline, 2500);

        // Leaves the line marked as not created; CriarLinhasParalelas sets the flag once the lines
        // exist.
        LinhaAbCriada = false;
    }

    /// <summary>
    /// Limpa as linhas paralelas, a KD-tree e os desenhos das linhas paralelas
    /// </summary>
    private async Task ClearParallelLines()
    {
        // Every list, map and the tree are emptied together so that line indices, tree IDs and
        // line numbers stay consistent. displayedLines is resized to the current
        // parallelLinesCount.
        linhaAbExtended = PolyLine2D.Zero;
        allCreatedLinesForDrawing.Clear();
        allSegmentedLines.Clear();
        lineIndexToNumber.Clear();
        lineNumberToLineIndex.Clear();
        displayedLines = new PolyLine2D[parallelLinesCount];

        nodes?.Dispose();
        nodes = new TreeNode2D<KdTreePonitElement>(24);

        // Each registered slot is blanked on the map; null slots, such as after
        // FinalizarControlLinhas, are skipped.
        foreach (var identidadeLinhaParalela in identidadeLinhasParalelas)
        {
            if (identidadeLinhaParalela != null)
            {
                await bus.Send(new AlterarLinhaMutavel(identidadeLinhaParalela, PolyLine2D.Zero, 0, 0)).WithSync();
            }
        }
    }

    /// <summary>
    /// Cria linhas paralelas a partir da linha AB:
    /// 1. Cria linha extendida (máxima possível)
    /// 2. Translada a linha extendida para criar as paralelas
    /// 3. Fatia cada linha translada em segmentos pequenos (5m) para cálculo ao vivo
    /// </summary>
    private async Task CriarLinhasParalelas(bool drawLines = true)
    {
        // The flag stays false while the lines are rebuilt, so concurrent position updates do not
        // search half-built structures.
        LinhaAbCriada = false;
        await ClearParallelLines();

        linhaAbPolyline = VeiculoExtensions.SimplifyPolyLine2D(linhaAbPolyline, distanciaSimplifyMeter, _deltaAngulo);

        linhaAbExtended = VeiculoExtensions.ExtendPolyline(linhaAbPolyline, 2500);

        // With 7 lines: 3 on the left, the AB line and 3 on the right, numbered -3..3. With 3
        // lines: -1..1. An even count such as 6 gives 3 left and 2 right.
        var leftCount = parallelLinesCount / 2;
        var rightCount = parallelLinesCount - 1 - leftCount; // -1 para excluir a linha do meio

        // The left lines are created from the farthest inward, so indices 0..6 map to numbers
        // -3..3 in order.
        for (int i = leftCount; i >= 1; i--)
        {
            var distance = -DistanciaEntreLinhas * i;
            var translatedLine = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
            CreateAndRegisterTranslatedLine(translatedLine, -i);
        }

        CreateAndRegisterTranslatedLine(this.linhaAbExtended, 0);

        for (int i = 1; i <= rightCount; i++)
        {
            var distance = DistanciaEntreLinhas * i;
            var translatedLine = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
            CreateAndRegisterTranslatedLine(translatedLine, i);
        }


        // Define a linha do meio como selecionada
        selectedIndex = parallelLinesCount / 2;
        LineNumber = 0;

        if (drawLines)
        {
            await DrawLines().WithSync();
        }

        LinhaAbCriada = true;
        DistanceToSelectedLine = 0;
        Console.WriteLine("Linhas paralelas criadas");
    }

    /// <summary>
    /// Encontra a linha mais próxima e verifica se precisa pular (apenas uma linha)
    /// </summary>
    private async Task FindSelectedLine(StatusSensorPosicao statusPosicao)
    {
        // Skipped while CreateMissingLines is adding lines.
        if (LoadingLines)
            return;

        if (!LinhaAbCriada)
        {
            // With CurvaLivre the last distance is kept; otherwise it is reset to 0.
            if (MenuTipoLinhaSelecionado != TipoLinha.CurvaLivre)
                DistanceToSelectedLine = 0;
            return;
        }

        //Faz conversão da coordenada para posição utm e retorna o ponto
        var posicao = statusPosicao.Posicao;
        var pontoVeiculo = UtmConversions.ToUtm(ref posicao, ZonaUtm).ToMetrePoint();

        // Busca KD-Tree
        var results = nodes.NearestNeighbours(pontoVeiculo, 10,
            DistanciaEntreLinhas * (1.1f + (MenuTipoLinhaSelecionado == TipoLinha.CurvaLivre ? 3 : 7)));
        if (!results.Any())
        {
            return; // Sem resultados
        }

        // Encontra segmento mais próximo
        double minDiff = double.MaxValue;
        int closest = 0;

        foreach (var result in results)
        {
            // The upper bits of the ID are the line index and the low 17 bits the segment index,
            // as packed by AddSegmentsToTree. The tree holds only segment start points, so
            // indexPoint + 1 is always a valid end point.
            uint pointID = result.Value.ID;

            ushort lineID = (ushort)(pointID >> 17);
            ushort indexPoint = (ushort)(pointID & 0x1FFFF);
            var edge = new Edge2D(allSegmentedLines[lineID][indexPoint], allSegmentedLines[lineID][indexPoint + 1]);
            double diff = VeiculoExtensions.MinDistancePointEdgeAbsolute(pontoVeiculo, edge);

            // Candidates are compared by absolute distance, while the stored minimum is the signed
            // value from DistancePointSegment.
            if (Math.Abs(minDiff) > Math.Abs(diff))
            {
                // Distância assinada (com sinal) usando Heading
                minDiff = DistancePointSegment(pontoVeiculo, edge, statusPosicao.Heading.AbsAngle());
                closest = lineID;
            }
        }

        // Armazena distância assinada
        DistanceToSelectedLine = CriandoLinha && (MenuTipoLinhaSelecionado != TipoLinha.CurvaLivre) ? 0 : (float)minDiff;

        // Determina se houve mudança de linha
        if (lineIndexToNumber.TryGetValue(closest, out var newLineNumber) &&
            lineIndexToNumber.TryGetValue(selectedIndex, out var oldLineNumber))
        {
            // A negative difference means the vehicle moved to a higher line number. Example: old
            // 0, new 2 gives -2, so two lines are added beyond the current maximum, one per pass.
            var diffLines = oldLineNumber - newLineNumber;

            if (diffLines != 0)
            {
                for (int i = 0; i < Math.Abs(diffLines); i++)
                {
                    if (diffLines < 0)
                    {
                        // Pulo para direita - cria uma linha à direita
                        var maxLineNumber = lineIndexToNumber.Max(x => x.Value);
                        var distance = DistanciaEntreLinhas * (maxLineNumber + 1);
                        var translatedLine = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
                        CreateAndRegisterTranslatedLine(translatedLine, maxLineNumber + 1);
                    }
                    else
                    {
                        // Pulo para esquerda - cria uma linha à esquerda
                        var minLineNumber = lineIndexToNumber.Min(x => x.Value);
                        var distance = DistanciaEntreLinhas * (minLineNumber - 1);
                        var translatedLine = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
                        CreateAndRegisterTranslatedLine(translatedLine, minLineNumber - 1);
                    }
                }

                // Selection follows the nearest line and the window is redrawn around its number.
                selectedIndex = closest;
                LineNumber = lineIndexToNumber[selectedIndex];
                await DrawLines().WithSync();
            }
        }
    }

    /// <summary>
    /// Cria linhas faltantes nos limites usando extensões
    /// </summary>
    private async Task CreateMissingLines(Point2D point)
    {
        var minDistMain = double.MaxValue;
        //Calcula a distancia da linha principal para evitar calcular as linhas paralelas que esta muito longe e não é preciso mapear novas linhas 
        foreach (var vertex in allSegmentedLines[lineNumberToLineIndex[0]])
        {
            var distancePointVertex = point.Distance(vertex);
            if (distancePointVertex < minDistMain)
            {
                minDistMain = distancePointVertex;
            }
        }

        // Close enough that the existing lines already cover the point: the threshold is spacing
        // times 4, or 2 for CurvaLivre, which is 12 m at 3 m spacing. The lines are drawn and
        // nothing is added.
        if (minDistMain < DistanciaEntreLinhas * (MenuTipoLinhaSelecionado == TipoLinha.CurvaLivre ? 2 : 4))
        {
           await DrawLines().NoSync();
           return;
        }
      
        // Set synchronously on the synchronization context, so position updates stop searching
        // before lines are added.
        synchronizationContext.Send(_ => LoadingLines = true, null);

        var maxLineNumber = lineIndexToNumber.Max(x => x.Value);
        var minDistMax = double.MaxValue;
        //Calcula a distancia da linha de maior número
        foreach (var vertex in allSegmentedLines[lineNumberToLineIndex[maxLineNumber]])
        {
            var distancePointVertex = point.Distance(vertex);
            if (distancePointVertex < minDistMax)
            {
                minDistMax = distancePointVertex;
            }
        }
        var minLineNumber = lineIndexToNumber.Min(x => x.Value);
        var minDistMin = double.MaxValue;
        foreach (var vertex in allSegmentedLines[lineNumberToLineIndex[minLineNumber]])
        {
            var distancePointVertex = point.Distance(vertex);
            if (distancePointVertex < minDistMin)
            {
                minDistMin = distancePointVertex;
            }
        }

        // Lines are added on the side whose outermost line is nearer the point.
        bool useMax = minDistMax < minDistMin;
        double currentMinDist = Math.Min(minDistMax, minDistMin);
        bool creatingNewLine = false;

        // Loop enquanto a distância mínima for maior que o raio coberto pelas linhas
        while (currentMinDist > DistanciaEntreLinhas * parallelLinesCount / 2f)
        {
            var oldDist = currentMinDist;
            if (useMax)
            {
                float distance = DistanciaEntreLinhas * (maxLineNumber + 1);
                var nextLineUtm = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
                CreateAndRegisterTranslatedLine(nextLineUtm, maxLineNumber + 1);
                var segmentedLine = nextLineUtm.SegmentPolyline(SegmentDistance);
                // The selection moves to each new outer line as it is created.
                selectedIndex = lineNumberToLineIndex[maxLineNumber + 1];
                //Verifica se a nova linha criada ficou mais próxima do ponto
                foreach (var edge in VeiculoExtensions.GetEdgesFromPolyline(segmentedLine))
                {
                    var distanceToEdge = Math.Sqrt(VeiculoExtensions.SquaredDistanceToSegment(point, edge));
                    if (distanceToEdge < currentMinDist)
                    {
                        currentMinDist = distanceToEdge;
                        creatingNewLine = true;
                    }
                }

                maxLineNumber++;
            }
            else
            {
                var distance = DistanciaEntreLinhas * (minLineNumber - 1);
                var nextLineUtm = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
                CreateAndRegisterTranslatedLine(nextLineUtm, minLineNumber - 1);
                var segmentedLine = nextLineUtm.SegmentPolyline(SegmentDistance);
                selectedIndex = lineNumberToLineIndex[minLineNumber - 1];
                //Verifica se a nova linha criada ficou mais próxima do ponto
                foreach (var edge in VeiculoExtensions.GetEdgesFromPolyline(segmentedLine))
                {
                    var distanceToEdge = Math.Sqrt(VeiculoExtensions.SquaredDistanceToSegment(point, edge));
                    if (distanceToEdge < currentMinDist)
                    {
                        currentMinDist = distanceToEdge;
                        creatingNewLine = true;
                    }
                }

                minLineNumber--;
            }

            // Stops when no line in this run has brought the point closer, or when the last line
            // improved the distance by less than 0.01 m.
            if (!creatingNewLine || Math.Abs(oldDist - currentMinDist) < 0.01)
                break;
        }

        // Se criou algumas linhas, cria também as linhas vizinhas do mesmo lado
        if (creatingNewLine)
        {
            // After a successful run, count/2 + 1 extra lines are added on the same side (4 for 7
            // lines), so the selected line has neighbours on both sides of the window.
            for (int i = 0; i < parallelLinesCount / 2 + 1; i++)
            {
                if (useMax)
                {
                    float distance = DistanciaEntreLinhas * (maxLineNumber + 1);
                    var nextLineUtm = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
                    CreateAndRegisterTranslatedLine(nextLineUtm, maxLineNumber + 1);
                    maxLineNumber++;
                }
                else
                {
                    var distance = DistanciaEntreLinhas * (minLineNumber - 1);
                    var nextLineUtm = VeiculoExtensions.TranslatePolyline(this.linhaAbExtended, distance);
                    CreateAndRegisterTranslatedLine(nextLineUtm, minLineNumber - 1);
                    minLineNumber--;
                }
            }
        }

        LineNumber = lineIndexToNumber[selectedIndex];
        await DrawLines().NoSync();

        synchronizationContext.Send(_ => LoadingLines = false, null);
    }

    /// <summary>
    /// Desenha as linhas visíveis no mapa
    /// </summary>
    private async Task DrawLines()
    {
        // When more lines exist than slots, the window spans LineNumber ± count/2. Example:
        // LineNumber 5 with 7 slots takes numbers 2..8 into slots 0..6. If any number in the range
        // is missing, nothing is sent.
        if (lineNumberToLineIndex.Count > parallelLinesCount)
        {
            for (int i = LineNumber - parallelLinesCount / 2; i <= LineNumber + parallelLinesCount / 2; i++)
            {
                if (lineNumberToLineIndex.TryGetValue(i, out var lineIndex))
                {
                    displayedLines[i - (LineNumber - parallelLinesCount / 2)] = allCreatedLinesForDrawing[lineIndex];
                }
                else
                {
                    // Caso algum índice não exista
                    return;
                }
            }
        }
        else
        {
            for (int i = 0; i < allCreatedLinesForDrawing.Count; i++)
            {
                if (identidadeLinhasParalelas[i] != null)
                {
                    await bus.Send(new AlterarLinhaMutavel(
                        identidadeLinhasParalelas[i]!,
                        allCreatedLinesForDrawing[i],
                        0.3f,
                        i == allCreatedLinesForDrawing.Count / 2 ? 1 : 0)).WithSync();
                }
            }

            return;
       
        }

        // Each registered slot receives its window line, and slot count/2 is drawn as the selected
        // one.
        for (int i = 0; i < displayedLines.Length; i++)
        {
            var identidadeLinhaParalela = identidadeLinhasParalelas[i];
            if (identidadeLinhaParalela != null)
            {
                await bus.Send(new AlterarLinhaMutavel(
                    identidadeLinhaParalela,
                    displayedLines[i],
                    0.3f,
                    i == parallelLinesCount / 2 ? 1 : 0)).WithSync();
            }
        }
    }
    /// <summary>
    /// Adiciona segmentos da linha à KD-tree
    /// </summary>
    private void AddSegmentsToTree(PolyLine2D p, int lineID)
    {
        // Only the start point of each segment is inserted, so a point ID always has a following
        // point in its line.
        for (int i = 0; i < p.Points.Count - 1; i++)
        {
            // Example: line index 2 and segment 5 give 2 << 17 | 5 = 262149.
            uint index = (uint)((ushort)lineID << 17 | (ushort)i);
            nodes.AddPoint(new KdTreePonitElement(p.Points[i], index));
        }
    }

    /// <summary>
    /// Cria linha transladada e registra em todas as estruturas
    /// </summary>
    private void CreateAndRegisterTranslatedLine(PolyLine2D line, int lineNumber, bool segmentLine = true)
    {
        // The unsegmented and segmented lists grow together, so a single index addresses both and
        // matches the tree IDs.
        allCreatedLinesForDrawing.Add(line);

        // With segmentLine false the line is stored as given.
        var segmentedLine = segmentLine ? line.SegmentPolyline(SegmentDistance) : line;

        allSegmentedLines.Add(segmentedLine);

        AddSegmentsToTree(segmentedLine, allSegmentedLines.Count - 1 );

        // If the line number is already mapped, the maps keep the earlier line while the lists and
        // the tree still grow.
        lineIndexToNumber.TryAdd(allSegmentedLines.Count -1, lineNumber); 
        lineNumberToLineIndex.TryAdd(lineNumber, allSegmentedLines.Count-1);
    }
    /// <summary>
    /// Calcula a distância perpendicular assinada do ponto para o segmento
    /// O sinal indica o lado: negativo = esquerda da linha, positivo = direita da linha ( usando o heading do veiculo)
    /// </summary>
    private double DistancePointSegment(Point2D point, Edge2D edge, ArcDegree heading)
    {
        // The unit direction of the edge decides which axis dominates, and that picks the sign.
        var direction = new Vector2D(ref edge.StartPoint, ref edge.EndPoint);
        direction = direction.Normalize();

        // Calcula a distância perpendicular: distância do ponto à reta (linha infinita)
         var dist = edge.SegmentOf().DistanceFromPointNormal(ref point);

        // Determina o lado (esquerda/direita) pelo quadrante do heading
        if (heading >= 0)
        {
            // In each 90° quadrant of the heading the factor is ±1 from the sign of the dominant
            // direction component; when |X| equals |Y| the Y component is used. Example: heading
            // 45 and direction (1, 0) give a factor of -1, and the final negation returns the
            // distance with its original sign.
            if (heading < 90)
            {
                // Primeiro quadrante
                dist = (Math.Abs(direction.X) > Math.Abs(direction.Y) ? -1 * Math.Sign(direction.X) : -1 * Math.Sign(direction.Y)) * dist;
            }
            else if (heading < 180)
            {
                // Segundo quadrante
                dist = (Math.Abs(direction.X) > Math.Abs(direction.Y) ? -1 * Math.Sign(direction.X) : Math.Sign(direction.Y)) * dist;

            }
            else if (heading < 270)
            {
                // Terceiro quadrante
                dist = (Math.Abs(direction.X) > Math.Abs(direction.Y) ? Math.Sign(direction.X) : Math.Sign(direction.Y)) * dist;
            }
            else
            {
                // Quarto quadrante
                dist = (Math.Abs(direction.X) > Math.Abs(direction.Y) ? Math.Sign(direction.X) : -1 *  Math.Sign(direction.Y)) * dist;
            }
        }

        // For a negative heading no quadrant factor is applied and the value is only negated.
        return -dist;
    }

    #endregion

    #endregion
    #region Private Methods

 
    /// <summary>
    /// Cria linha AB a partir de uma linha geográfica
    /// </summary>
    private async Task CriarLinhaAb(GeoPolyLine2D line)
    {
        // The flag is cleared first. Without a zone nothing else happens and the flag stays false.
        LinhaAbCriada = false;
        if (ZonaUtm != null)
        {
            linhaAbGeopolyline = line;
            linhaAbPolyline = UtmConversions.ToUtm(ref line, ZonaUtm).ToMetrePolyLine();

            await bus.Send(new AlterarLinhaMutavel(identidadeLinhaAb!, linhaAbPolyline, 1.5f, 0)).WithSync();
            ComandoAlterarLinha?.Execute(line);
            if (MenuTipoLinhaSelecionado != TipoLinha.Nula)
            {
                // The name is the line type followed by the GPS time as day-month-year and 24-hour
                // time, formatted with the invariant culture.
                NomeDaLinha = $"{MenuTipoLinhaSelecionado} {gpsTime.ToLocalDateTime().ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture)}";
                GuardarNovaLinhaNoPlanejamentoAction?.Invoke(line, NomeDaLinha);
            }

            // Rebuilds and draws the parallel lines, which sets LinhaAbCriada again.
            await CriarLinhasParalelas(true).WithSync();
        }
    }

    /// <summary>
    /// Cria linha AB a partir de uma linha UTM
    /// </summary>
    private async Task CriarLinhaAb(PolyLine2D line)
    {
        LinhaAbCriada = false;
        linhaAbPolyline = line;
        // The geographic copy used for linhaAbGeopolyline and the command comes from
        // ConvertUtmToGeographic, while the saved copy below comes from
        // ConvertCompleteUtmToGeographic.
        var geoPolyline = new GeoPolyLine2D(line.Points.Select(ConvertUtmToGeographic).ToArray());
        linhaAbGeopolyline = geoPolyline;

        await bus.Send(new AlterarLinhaMutavel(identidadeLinhaAb!, linhaAbPolyline, 1.5f, 0)).WithSync();
        ComandoAlterarLinha?.Execute(geoPolyline);
        // Lines from automatic free-curve creation are not named or saved.
        if (MenuTipoLinhaSelecionado != TipoLinha.Nula && !CriacaoCurvaLivreAutomatica)
        {
            NomeDaLinha = $"{MenuTipoLinhaSelecionado} {gpsTime.ToLocalDateTime().ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture)}";
            var linhaAb = new GeoPolyLine2D(line.Points.Select(ConvertCompleteUtmToGeographic).ToArray());
            GuardarNovaLinhaNoPlanejamentoAction?.Invoke(linhaAb, NomeDaLinha);
        }

        await CriarLinhasParalelas(true).WithSync();
    }

    /// <summary>
    /// Converte ponto UTM para geográfico
    /// </summary>
    private Position2D ConvertUtmToGeographic(Point2D ponto)
    {
        // Uses UtmConversions.ToGcs with the current zone.
        var posicaoUtm = new PositionUtm2D(new Metre(ponto.X), new Metre(ponto.Y));
        return UtmConversions.ToGcs(ref posicaoUtm, ZonaUtm);
    }
    private Position2D ConvertCompleteUtmToGeographic(Point2D ponto)
    {
        // Uses the zone's own ConvertUtmToGeo.
        var posicaoUtm = new PositionUtm2D(new Metre(ponto.X), new Metre(ponto.Y));
        return ZonaUtm.ConvertUtmToGeo(ref posicaoUtm);
    }

    #endregion

    #region Events

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The compiler fills in the calling property's name, so each setter raises the event for
    /// itself.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    #endregion
}
