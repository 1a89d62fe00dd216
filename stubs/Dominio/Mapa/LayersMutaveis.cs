// Stand-in for the map renderer's mutable-layer messages: layers, lines, images and points.
// A geometry answer is null when the layer is unknown.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mapa.Mensagens.LayersMutaveis;

public sealed record CadastrarLayerMutavel(IdentidadeMapa IdentidadeMapa, LayerType TipoLayer) : IMessage<IdentidadeMapaLayerMutavel>;

public sealed record DescadastrarLayerMutavel(IdentidadeMapaLayerMutavel Layer) : IMessage<AvisosMapa>;

public sealed record AlterarLegendaMutavel(IdentidadeMapaLayerMutavel Layer, LegendWithPaint Legenda) : IMessage<AvisosMapa>;

public sealed record CadastrarLinhaMutavel(IdentidadeMapaLayerMutavel Layer, PolyLine2D Linha, float Espessura, float Valor) : IMessage<IdentidadeMapaLayerMutavelGeometria?>;

public sealed record AlterarLinhaMutavel(IdentidadeMapaLayerMutavelGeometria Geometria, PolyLine2D Linha, float Espessura, float Valor) : IMessage<AvisosMapa>;

public sealed record CadastrarImagemMutavel(IdentidadeMapaLayerMutavel Layer, ImageType TipoImagem, Point2D Posicao, float Escala = 1f) : IMessage<IdentidadeMapaLayerMutavelGeometria?>;

public sealed record AlterarImagemMutavel(IdentidadeMapaLayerMutavelGeometria Geometria, ImageType TipoImagem, Point2D Posicao, float Escala = 0f) : IMessage<AvisosMapa>;

public sealed record CadastrarPontoMutavel(IdentidadeMapaLayerMutavel Layer, Point2D Ponto, float Tamanho, float Valor) : IMessage<IdentidadeMapaLayerMutavelGeometria?>;
