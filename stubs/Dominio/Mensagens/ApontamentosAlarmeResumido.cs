// Stand-in for the record store's summary alarm messages.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;

public sealed record CadastrarApontamentoAlarmeResumido(IdentidadeDispositivo Solicitante, ApontamentoAlarmeResumido ApontamentoAlarmeResumido)
    : IMessage<AvisosApontamentoAlarmeResumido>;

public sealed record AlterarApontamentoAlarmeResumido(IdentidadeDispositivo Solicitante, ApontamentoAlarmeResumido ApontamentoAlarmeResumido)
    : IMessage<AvisosApontamentoAlarmeResumido>;

/// <summary>The records of every work session of the job; IncluirFinalizados = also those of finished sessions.</summary>
public sealed record ObterTodosApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante,
    IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao, bool IncluirFinalizados)
    : IMessage<Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>>;
