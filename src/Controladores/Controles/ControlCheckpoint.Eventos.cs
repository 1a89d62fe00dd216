/*
 * Declares the checkpoint control's PropertyChanged event and the overridable method that raises
 * it.
 */
using System.ComponentModel;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles
{
    public partial class ControlCheckpoint
    {
        #region Eventos

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// When nothing is subscribed, nothing is raised; derived classes can override this to act
        /// around raising the event.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        #endregion
    }
}
