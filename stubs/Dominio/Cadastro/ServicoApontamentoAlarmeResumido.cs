// Stand-in for the application service over summary alarm records.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioOperacao.ApontamentosAlarmeResumido;

public static class ServicoApontamentoAlarmeResumido
{
    public static Task<AvisosApontamentoAlarmeResumido> Cadastrar(Bus bus, IdentidadeDispositivo solicitante, ApontamentoAlarmeResumido apontamento)
        => bus.Send(new CadastrarApontamentoAlarmeResumido(solicitante, apontamento));

    public static Task<AvisosApontamentoAlarmeResumido> Alterar(Bus bus, IdentidadeDispositivo solicitante, ApontamentoAlarmeResumido apontamento)
        => bus.Send(new AlterarApontamentoAlarmeResumido(solicitante, apontamento));

    public static Task<Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>> ObterTodosPorTrabalhoPorAplicacao(
        Bus bus, IdentidadeDispositivo solicitante, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao, bool incluirFinalizados)
        => bus.Send(new ObterTodosApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(solicitante, identidadeTrabalhoPorAplicacao, incluirFinalizados));
}
