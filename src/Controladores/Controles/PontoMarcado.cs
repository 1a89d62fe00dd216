using System.Collections.Generic;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;

/// <summary>
/// Ponto A ou B marcado pelo operador. Pontos tem o próprio ponto, ou nenhum enquanto a posição é
/// a origem (não marcado).
/// </summary>
public class PontoMarcado
{
    public PontoMarcado(Position2D ponto)
    {
        Ponto = ponto;
        Pontos = new ColecaoPontosMarcados(ponto == Position2D.Zero ? [] : [this]);
    }

    public Position2D Ponto { get; }

    public ColecaoPontosMarcados Pontos { get; }
}

/// <summary>
/// Pontos marcados de um tipo (A ou B)
/// </summary>
public class ColecaoPontosMarcados(IReadOnlyList<PontoMarcado> data)
{
    public int Count => data.Count;

    public IEnumerable<PontoMarcado> Data => data;
}
