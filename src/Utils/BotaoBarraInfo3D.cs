/*
 * Describes one button of a bar as a set of display values (icon geometry, text, margins, sizes,
 * visibility) plus a command that runs the supplied asynchronous action. Every value is fixed by
 * the constructor except IsEnabled, which callers can change afterwards.
 */
using PropertyChanged;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils
{
    /// <summary>
    /// Because IsEnabled is the only property with a setter, it is the one whose later changes can
    /// raise change notifications.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class BotaoBarraInfo3D
    {
        /// <summary>
        /// Only the name and the action are required; omitted values give an empty icon and text,
        /// font size 30 and a 50 by 50 icon.
        /// </summary>
        public BotaoBarraInfo3D(string nomeBotao, Func<Task> commandAction, string iconSvgGeometry = "",
            string text = "", string textMargin = "", double textFontSize = 30, string iconMargin = "", double iconWidth = 50,
            double iconHeight = 50, bool isVisible = true, bool isEnabled = true)
        {
            NomeBotao = nomeBotao;

            IconSvgGeometry = iconSvgGeometry;
            Text = text;
            // Reentrant clicks while the action is still running are ignored, so the action never
            // runs twice at once.
            Command = new SynchronizedCommand(commandAction, SynchronizationBehavior.Ignore, true);
            TextMargin = textMargin;
            TextFontSize = textFontSize;
            IconMargin = iconMargin;
            IconWidth = iconWidth;
            IconHeight = iconHeight;
            IsVisible = isVisible;
            IsEnabled = isEnabled;
        }

        public string NomeBotao { get; }
        public string IconSvgGeometry { get; }
        public string Text { get; }
        public ICommand Command { get; }
        public string TextMargin { get; }
        public double TextFontSize { get; }
        public string IconMargin { get; }
        public double IconWidth { get; }
        public double IconHeight { get; }
        public bool IsVisible { get; }
        /// <summary>
        /// Settable so a button can be disabled or re-enabled after it is built.
        /// </summary>
        public bool IsEnabled { get; set; }
    }
}
