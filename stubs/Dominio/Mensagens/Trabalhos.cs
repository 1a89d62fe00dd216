// Stand-in for the record store's job messages: the job and (de)serialization of its planning.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;

public sealed record ObterTrabalho(IdentidadeDispositivo Solicitante, IdentidadeTrabalho IdentidadeTrabalho) : IMessage<Result<Trabalho, AvisosTrabalho>>;

public sealed record AlterarTrabalho(IdentidadeDispositivo Solicitante, Trabalho Trabalho) : IMessage<AvisosTrabalho>;

public sealed record ObterInformacaoTrabalho<T>(IdentidadeDispositivo Solicitante, InformacaoSerializada Informacao) : IMessage<Result<T, AvisosTrabalho>>;

public sealed record ObterInformacaoSerializada<T>(IdentidadeDispositivo Solicitante, T Informacao) : IMessage<Result<InformacaoSerializada, AvisosTrabalho>>;

public enum AvisosTrabalho { Sucesso, NaoEncontrado }
