namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils {
  /// <summary>
  /// Nenhum is the default value, so an unset line type reads as no guidance line. Nula is the
  /// same value under the name the line control tests.
  /// </summary>
  public enum TipoLinha { Nenhum, Reta, Curva, CurvaLivre, CurvaLivreAutomatica, Nula = Nenhum }
}
