// Stand-in for the record store's query of the current device session.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;

public sealed record ObterSessaoDoDispositivo() : IMessage<Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo>>;
