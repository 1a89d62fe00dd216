// Stand-in for the map renderer's immutable-layer messages: the continuous layer painting a sensor.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Mapa.Mensagens.LayersImutaveis;

public sealed record CadastrarLayerImutavel(IdentidadeMapa IdentidadeMapa, IdentidadeSensor IdentidadeSensor) : IMessage<IdentidadeMapaLayerImutavel>;

public sealed record AlterarLegendaImutavel(IdentidadeMapaLayerImutavel Layer, LegendWithPaint Legenda) : IMessage<AvisosMapa>;
