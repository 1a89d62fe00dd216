// Plain stand-in for the terminal's map renderer: keeps, per identity, the layers, their legends and
// geometries, the continuous layers, the view flags and the last vehicle-origin change; draws nothing.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Cmds;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.BackEnd;

/// <summary>
/// Maps belong to the host: any map id is accepted (NovoMapa just makes one). Layer and geometry ids
/// are the ones this map issued; an unknown or removed one answers NaoEncontrado (or a null id).
/// </summary>
public class MapaSimulado
{
    public sealed record Layer(IdentidadeMapa Mapa, LayerType Tipo, LegendWithPaint? Legenda = null);

    public sealed record LayerContinua(IdentidadeMapa Mapa, IdentidadeSensor Sensor, LegendWithPaint? Legenda = null);

    public sealed record Vistas(bool VistaAerea, bool Perspectiva);

    private readonly Bus bus;
    private readonly object trava = new();
    private readonly Dictionary<IdentidadeMapa, Vistas> mapas = new();
    private readonly Dictionary<IdentidadeMapaLayerMutavel, Layer> layers = new();
    private readonly Dictionary<IdentidadeMapaLayerMutavelGeometria, object> geometrias = new();
    private readonly Dictionary<IdentidadeMapaLayerImutavel, LayerContinua> layersImutaveis = new();
    private AlterarPosicaoOrigemCarroComSensorPosicao? ultimaOrigemCarro;

    public MapaSimulado(Bus bus)
    {
        this.bus = bus;

        Responder((CadastrarLayerMutavel m) => Novo(layers, new IdentidadeMapaLayerMutavel(), new Layer(m.IdentidadeMapa, m.TipoLayer)));
        Responder((DescadastrarLayerMutavel m) =>
        {
            if (!layers.Remove(m.Layer))
                return AvisosMapa.NaoEncontrado;
            foreach (var id in geometrias.Where(g => LayerDe(g.Value) == m.Layer).Select(g => g.Key).ToList())
                geometrias.Remove(id);
            return AvisosMapa.Sucesso;
        });
        Responder((AlterarLegendaMutavel m) => Alterar(layers, m.Layer, (Layer l) => l with { Legenda = m.Legenda }));
        Responder((CadastrarLinhaMutavel m) => Cadastrar(m.Layer, m));
        Responder((CadastrarImagemMutavel m) => Cadastrar(m.Layer, m));
        Responder((CadastrarPontoMutavel m) => Cadastrar(m.Layer, m));
        Responder((AlterarLinhaMutavel m) => Alterar(geometrias, m.Geometria, (CadastrarLinhaMutavel g) => g with { Linha = m.Linha, Espessura = m.Espessura, Valor = m.Valor }));
        Responder((AlterarImagemMutavel m) => Alterar(geometrias, m.Geometria, (CadastrarImagemMutavel g) => g with { TipoImagem = m.TipoImagem, Posicao = m.Posicao, Escala = m.Escala }));

        Responder((CadastrarLayerImutavel m) => Novo(layersImutaveis, new IdentidadeMapaLayerImutavel(), new LayerContinua(m.IdentidadeMapa, m.IdentidadeSensor)));
        Responder((AlterarLegendaImutavel m) => Alterar(layersImutaveis, m.Layer, (LayerContinua l) => l with { Legenda = m.Legenda }));

        Responder((LigarVistaAerea m) => MudarVistas(m.IdentidadeMapa, v => v with { VistaAerea = m.Ligar }));
        Responder((LigarPerspectiva m) => MudarVistas(m.IdentidadeMapa, v => v with { Perspectiva = m.Ligar }));
        Responder((AlterarPosicaoOrigemCarroComSensorPosicao m) =>
        {
            ultimaOrigemCarro = m;
            return AvisosMapa.Sucesso;
        });
    }

    public IdentidadeMapa NovoMapa()
    {
        lock (trava) return Novo(mapas, new IdentidadeMapa(), new Vistas(false, false));
    }

    // Read-only snapshots.

    public IReadOnlyDictionary<IdentidadeMapa, Vistas> Mapas => Instantaneo(() => mapas.ToDictionary());

    public IReadOnlyDictionary<IdentidadeMapaLayerMutavel, Layer> Layers => Instantaneo(() => layers.ToDictionary());

    /// <summary>Each geometry as a CadastrarLinhaMutavel, CadastrarImagemMutavel or CadastrarPontoMutavel
    /// record holding its current values.</summary>
    public IReadOnlyDictionary<IdentidadeMapaLayerMutavelGeometria, object> Geometrias => Instantaneo(() => geometrias.ToDictionary());

    public IReadOnlyDictionary<IdentidadeMapaLayerImutavel, LayerContinua> LayersImutaveis => Instantaneo(() => layersImutaveis.ToDictionary());

    public AlterarPosicaoOrigemCarroComSensorPosicao? UltimaOrigemCarro => Instantaneo(() => ultimaOrigemCarro);

    private T Instantaneo<T>(Func<T> ler)
    {
        lock (trava) return ler();
    }

    private void Responder<TMessage, TResult>(Func<TMessage, TResult> responder) where TMessage : IMessage<TResult>
        => bus.Registrar<TMessage, TResult>((m, _) =>
        {
            lock (trava) return Task.FromResult(responder(m));
        });

    private AvisosMapa MudarVistas(IdentidadeMapa mapa, Func<Vistas, Vistas> mudar)
    {
        mapas[mapa] = mudar(mapas.GetValueOrDefault(mapa) ?? new Vistas(false, false));
        return AvisosMapa.Sucesso;
    }

    private static TChave Novo<TChave, T>(Dictionary<TChave, T> tabela, TChave chave, T valor) where TChave : notnull
    {
        tabela[chave] = valor;
        return chave;
    }

    private IdentidadeMapaLayerMutavelGeometria? Cadastrar(IdentidadeMapaLayerMutavel layer, object geometria)
        => layers.ContainsKey(layer) ? Novo(geometrias, new IdentidadeMapaLayerMutavelGeometria(), geometria) : null;

    private static AvisosMapa Alterar<TChave, TValor, T>(Dictionary<TChave, TValor> tabela, TChave chave, Func<T, T> alterar) where TChave : notnull where T : TValor
    {
        if (!tabela.TryGetValue(chave, out var atual) || atual is not T valor)
            return AvisosMapa.NaoEncontrado;
        tabela[chave] = alterar(valor);
        return AvisosMapa.Sucesso;
    }

    private static IdentidadeMapaLayerMutavel? LayerDe(object geometria) => geometria switch
    {
        CadastrarLinhaMutavel l => l.Layer,
        CadastrarImagemMutavel i => i.Layer,
        CadastrarPontoMutavel p => p.Layer,
        _ => null,
    };
}
