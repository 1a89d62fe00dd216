// Stand-in for the record store's per-controller-type parameter messages (answered as copies).
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;

namespace Solribex.Maquina.Mensagens.ModuloControlador.ParametrosTipoAplicacao;

public sealed record ObterParametroTipoAplicacao<T>(IdentidadeDispositivo Solicitante, IdentidadeDispositivo IdentidadeDispositivo,
    IdentidadeTipoControlador IdentidadeTipoControlador) : IMessage<Result<T, AvisosParametroTipoAplicacao>> where T : class;

public sealed record AlterarParametroTipoAplicacao<T>(IdentidadeDispositivo Solicitante, IdentidadeDispositivo IdentidadeDispositivo,
    IdentidadeTipoControlador IdentidadeTipoControlador, T Parametro) : IMessage<AvisosParametroTipoAplicacao> where T : class;

public enum AvisosParametroTipoAplicacao { Sucesso, NaoEncontrado }
