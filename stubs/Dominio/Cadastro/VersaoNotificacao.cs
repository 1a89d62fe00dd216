// Stand-in for the application layer's version notification: a pending change that
// UpgradeNotificationAsync carries out.
using Solribex.Framework.Aplicacao;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.VersaoNotificacaoConsultaAos;

public class VersaoNotificacao(Action aplicar)
{
    public Task<OperationResult<VersaoNotificacao>> UpgradeNotificationAsync(OperationContext contexto)
    {
        aplicar();
        return Task.FromResult(OperationResult<VersaoNotificacao>.Success(this));
    }
}
