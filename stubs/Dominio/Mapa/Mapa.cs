// Stand-in for the map renderer's shared message data: layer and image kinds, answer codes.
namespace Solribex.Mapa.Mensagens;

public enum LayerType { Image, Mutable, MutableImage, MutableLine, Pontos }

public enum ImageType { USV, MarkerIndexA, MarkerIndexB }

public enum AvisosMapa { Sucesso, Ok = Sucesso, OperationOK = Sucesso, NaoEncontrado }
