// Stand-in for the record store's job-per-application messages.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;

public sealed record ObterTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao)
    : IMessage<Result<TrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>>;

public sealed record AlterarTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, TrabalhoPorAplicacao TrabalhoPorAplicacao)
    : IMessage<AvisosTrabalhoPorAplicacao>;
