/*
 * Keeps a flag image on a map by sending messages on the bus. Initialization registers an image
 * layer and a flag image in it. Marking converts a geographic position to metres in the current
 * UTM zone and moves the image there. Show and hide resend the image at its last point with scale
 * 1.5 or 0. Marking and show/hide do nothing until initialization has run, and finalization
 * removes the layer and resets the state.
 */
using Solribex.Framework.Aplicacao.Messaging;
using System.Runtime.CompilerServices;
using PropertyChanged;
using Solribex.Threading;
using System.Threading;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

using System;
using System.Threading.Tasks;
using Solribex.Maquina.Mensagens;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;

[AddINotifyPropertyChangedInterface]
public class ControlBandeira
{
    private Bus Bus { get; }
    private SynchronizationContext SynchronizationContext { get; }
    /// <summary>
    /// MarcarBandeira will not move the flag while ZonaUtm equals this zone at (0°, 0°) or the next
    /// one at (1°, 1°).
    /// </summary>
    private readonly UtmZoneRelative zonaUtm0;
    private readonly UtmZoneRelative zonaUtm1;
    private IdentidadeMapaLayerMutavel layerMutavelBandeira;
    private IdentidadeMapaLayerMutavelGeometria identidadeBandeira;
    private Point2D bandeira;
    public UtmZone ZonaUtm { get;  set; }
    public double DistanciaAteBandeira { get; set; }
    public double AngleAteBandeira { get; set;}
    public bool ExibirImagemBandeira { get; private set; }

    public ControlBandeira(Bus bus, SynchronizationContext synchronizationContext)
    {
        Bus = bus;
        SynchronizationContext = synchronizationContext;
        zonaUtm0 = new UtmZoneRelative(Position2D.Zero);
        zonaUtm1 = new UtmZoneRelative(new Position2D(new ArcDegree(1), new ArcDegree(1)));
        bandeira = Point2D.Zero;
    }

    public bool ControlBandeiraInicializado { get;  private set; }
    
    public async Task InicializarControlBandeira(IdentidadeMapa identidadeMapa)
    {
        // The layer is registered only once, but every call registers a new flag image in it.
        if (layerMutavelBandeira == null)
        {
            layerMutavelBandeira = await Bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.Image)).WithSync();
        }
        identidadeBandeira = await Bus.Send(new CadastrarImagemMutavel(layerMutavelBandeira, ImageType.USV, Point2D.Zero, 0f)).WithSync();
        ControlBandeiraInicializado = true;
    }

    public async Task FinalizarControlBandeira()
    {
        // The rest of the method, including the unregister message, runs on the stored
        // synchronization context.
        await ContextSwitcher.SwitchTo(SynchronizationContext);
        if (layerMutavelBandeira != null)
        {
            await Bus.Send(new DescadastrarLayerMutavel(layerMutavelBandeira)).WithSync();
            layerMutavelBandeira = null;
            identidadeBandeira = null;
            // After a reset, a later ShowHideBandeira on a new image draws at the origin until the
            // flag is marked again.
            bandeira = Point2D.Zero;
        }

        ControlBandeiraInicializado = false;
    }

    public async Task MarcarBandeira(Position2D position)
    {
        if (identidadeBandeira != null && ZonaUtm != null && ZonaUtm != zonaUtm1 && ZonaUtm != zonaUtm0)
        {
            //Mover Bandeira
            bandeira = ZonaUtm.ConvertGeoToUtm(position).ToMetrePoint();
            await Bus.Send(new AlterarImagemMutavel(identidadeBandeira, ImageType.USV, bandeira, 1.5f)).WithSync();
            ExibirImagemBandeira = true;
        }
    }

    public async Task ShowHideBandeira(bool mostrar)
    {
        if (identidadeBandeira == null)
            return;

        // Hiding keeps the last point, so showing again redraws the flag in the same place.
        await Bus.Send(new AlterarImagemMutavel(identidadeBandeira, ImageType.USV, bandeira, mostrar ? 1.5f : 0)).WithSync();
        ExibirImagemBandeira = mostrar;
    }

    private double GetVectorAngle(double x, double y)
    {
        var value = Math.Atan2(y, x);
        // Atan2 gives radians in (-π, π]; negative angles are moved into 0–360, e.g. x=0, y=-1
        // gives -90°, which becomes 270°.
        var angle = value * 180/Math.PI;

        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }
}
