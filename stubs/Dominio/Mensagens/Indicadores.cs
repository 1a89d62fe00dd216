// Stand-in for the record store's indicator values (one value per indicator identity).
namespace Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;

public sealed record IdentidadeIndicador(int Valor);

public class ValorIndicador(IdentidadeIndicador identidade, float valor)
{
    public IdentidadeIndicador Identidade { get; } = identidade;

    public float Valor { get; } = valor;
}

public class ColecaoValorIndicador(IEnumerable<ValorIndicador> listaIndicadores)
{
    public IEnumerable<ValorIndicador> ListaIndicadores { get; } = listaIndicadores.ToArray();
}
