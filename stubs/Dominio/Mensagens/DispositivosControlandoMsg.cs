// Stand-in for the record store's vehicle messages.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;

public sealed record ObterDispositivoControlando(IdentidadeDispositivo Solicitante, IdentidadeDispositivo IdentidadeDispositivo)
    : IMessage<Result<DispositivoControlando, AvisosDispositivoControlando>>;

public sealed record AlterarDispositivoControlando(IdentidadeDispositivo Solicitante, DispositivoControlando DispositivoControlando)
    : IMessage<AvisosDispositivoControlando>;

public enum AvisosDispositivoControlando { Sucesso, NaoEncontrado }
