// Stand-in for the application layer's navigation alarms: their identities and (empty) limit/mean data.
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Alarmes;

public class MetasAlarmeNavegacao;

public class MediaAlarmeNavegacao;

public static class FabricaIdentidadeAlarmeNavegacao
{
    public static IdentidadeAlarme PilotoSemComunicacao { get; } = new(1);

    public static IdentidadeAlarme ErroPiloto { get; } = new(2);

    /// <summary>Flags (Valor 0) and checkpoints (Valor 1).</summary>
    public static IdentidadeAlarme Bandeira { get; } = new(3);

    public static IdentidadeAlarme PerdaSinalGps { get; } = new(4);

    public static IdentidadeAlarme VelocidadeMaxima { get; } = new(5);

    public static IdentidadeAlarme VelocidadeMinima { get; } = new(6);

    public static IdentidadeAlarme DesvioLinhaForaMeta { get; } = new(7);
}
