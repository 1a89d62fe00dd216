// Stand-in for the application service that saves an implement.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.DispositivosAplicando;

public static class ServicoDispositivoAplicando
{
    public static Task<AvisosDispositivoAplicando> Alterar(Bus bus, IdentidadeDispositivo solicitante, DispositivoAplicando dispositivoAplicando)
        => bus.Send(new AlterarDispositivoAplicando(solicitante, dispositivoAplicando));
}
