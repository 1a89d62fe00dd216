// Stand-in for the application layer's controller types and their identities.
namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;

public enum IdentidadeTipoControladorNavegacao { NavegacaoGuia, NavegacaoPilotoEletrico, NavegacaoPilotoHidraulico, MaquinaAgricolaHibridaGuia }

public sealed record IdentidadeTipoControlador(int Valor);

public static class ServicoTipoControladorNavegacao
{
    /// <summary>The identity whose Valor casts back to the same enum member.</summary>
    public static IdentidadeTipoControlador TipoControlador(IdentidadeTipoControladorNavegacao identidade) => new((int)identidade);
}
