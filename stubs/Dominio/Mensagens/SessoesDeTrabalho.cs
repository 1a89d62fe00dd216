// Stand-in for the record store's work session messages.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;

public sealed record ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao,
    int Pagina, int TamanhoPagina, bool IncluirFinalizadas) : IMessage<Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>>;

public sealed record ObterSessaoDeTrabalhoAtual(IdentidadeDispositivo Solicitante, IdentidadeSessaoDoDispositivo IdentidadeSessaoDoDispositivo)
    : IMessage<Result<SessaoDeTrabalho, AvisosSessaoDeTrabalho>>;

public sealed record AlterarSessaoDeTrabalho(IdentidadeDispositivo Solicitante, SessaoDeTrabalho SessaoDeTrabalho) : IMessage<AvisosSessaoDeTrabalho>;
