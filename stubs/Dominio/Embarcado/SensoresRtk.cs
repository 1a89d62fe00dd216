// Stand-in for the embedded RTK sensor's perpendicular deviation from a reference point.
namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresRtk.Dados;

public class DesvioPerpendicularReferencia(float valor)
{
    public float Valor { get; } = valor;
}
