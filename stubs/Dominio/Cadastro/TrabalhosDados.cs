// Stand-in for the application layer's planning content: named AB curves of a job.
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;

public class InformacaoCurvaAB(IEnumerable<ShapeCurva> curvas, string nome, bool fechada)
{
    public List<ShapeCurva> Curvas { get; } = curvas.ToList();

    public string Nome { get; } = nome;

    public bool Fechada { get; } = fechada;
}

public class ShapeCurva(GeoPolyLine2D geometria, string nome, bool isVisible)
{
    public GeoPolyLine2D Geometria { get; } = geometria;

    public string Nome { get; } = nome;

    public bool IsVisible { get; set; } = isVisible;
}
