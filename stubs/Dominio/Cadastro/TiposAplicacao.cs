// Stand-in for the application layer's navigation parameters (per controller type).
namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposAplicacao;

public class ParametroTipoAplicacaoNavegacao
{
    public float? BufferDeSobreAplicacao { get; set; }

    public float? DistanciaEntrePontosBarraDeLuz { get; set; }

    public float? DistanciaRealinhamentoLateral { get; set; }
}
