// Stand-in for the record store's implement messages.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;

public sealed record ObterDispositivoAplicando(IdentidadeDispositivo Solicitante, IdentidadeDispositivo IdentidadeDispositivo)
    : IMessage<Result<DispositivoAplicando, AvisosDispositivoAplicando>>;

public sealed record AlterarDispositivoAplicando(IdentidadeDispositivo Solicitante, DispositivoAplicando DispositivoAplicando)
    : IMessage<AvisosDispositivoAplicando>;

public enum AvisosDispositivoAplicando { Sucesso, NaoEncontrado }
