// Stand-in for the application service that saves a job-per-application.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.TrabalhosPorAplicacao;

public static class ServicoTrabalhoPorAplicacao
{
    public static Task<AvisosTrabalhoPorAplicacao> Alterar(Bus bus, IdentidadeDispositivo solicitante, TrabalhoPorAplicacao trabalhoPorAplicacao)
        => bus.Send(new AlterarTrabalhoPorAplicacao(solicitante, trabalhoPorAplicacao));
}
