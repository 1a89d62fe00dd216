namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils {
  /// <summary>
  /// Nenhum is the default value, so an unset line type reads as no guidance line.
  /// </summary>
  public enum TipoLinha { Nenhum, Reta, Curva, CurvaLivre }
}
