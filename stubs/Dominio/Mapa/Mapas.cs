// Stand-in for the map renderer's view messages (aerial view, perspective).
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.Mapas.Dados;

namespace Solribex.Mapa.Mensagens.Mapas;

public sealed record LigarVistaAerea(IdentidadeMapa IdentidadeMapa, bool Ligar) : IMessage<AvisosMapa>;

public sealed record LigarPerspectiva(IdentidadeMapa IdentidadeMapa, bool Ligar) : IMessage<AvisosMapa>;
