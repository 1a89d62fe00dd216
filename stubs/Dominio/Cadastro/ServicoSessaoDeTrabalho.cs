// Stand-in for the application service that finds the microcontroller of a vehicle's electronics.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioOperacao.SessoesDeTrabalho;

public static class ServicoSessaoDeTrabalho
{
    /// <summary>The microcontroller id, or null when the electronics has none.</summary>
    public static async Task<IdentidadeMicrocontrolador?> ObterMicrocontrolador(Bus bus, IdentidadeDispositivo solicitante,
        IdentidadeEletronica identidadeEletronica, CancellationToken cancellationToken)
    {
        var resultado = await bus.Send(new ObterMicrocontroladorDaEletronica(solicitante, identidadeEletronica), cancellationToken).ConfigureAwait(false);
        return resultado.TryGetValue(out var identidade, out _) ? identidade : null;
    }
}
