namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;

/// <summary>
/// Desvios perpendiculares dos pontos A e B medidos pelo RTK a cada posição; nulo quando o sensor
/// não leu o desvio.
/// </summary>
public class RealinhamentoAB
{
    public float? DesvioPontoA { get; private set; }

    public float? DesvioPontoB { get; private set; }

    public void UpdateAbValues(float? desvioPontoA, float? desvioPontoB)
    {
        DesvioPontoA = desvioPontoA;
        DesvioPontoB = desvioPontoB;
    }
}
