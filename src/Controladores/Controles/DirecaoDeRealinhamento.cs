/*
 * Names the directions a realignment can take.
 */
namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles {
  /// <summary>
  /// Zero is the default value, so an unset direction reads as Zero.
  /// </summary>
  public enum DirecaoDeRealinhamento { Zero, Esquerda, Direita, Centro, Frente, Traz }
}
