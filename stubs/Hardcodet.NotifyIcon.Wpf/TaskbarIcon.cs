// Replacement of the tray-icon library's TaskbarIcon: a WPF element over the Windows Forms NotifyIcon
// (icon in the tray, context menu on right click, balloon tip, removal on Dispose).
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Ikona w zasobniku systemowym; jej ContextMenu otwiera się po kliknięciu prawym przyciskiem.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();

        public TaskbarIcon()
        {
            notifyIcon.MouseUp += NotifyIcon_MouseUp;
        }

        /// <summary>
        /// Obraz ikony; ustawienie go pokazuje ikonę w zasobniku.
        /// </summary>
        public System.Drawing.Icon Icon
        {
            get { return notifyIcon.Icon; }
            set
            {
                notifyIcon.Icon = value;
                notifyIcon.Visible = value != null;
            }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            notifyIcon.ShowBalloonTip(0, title, message, (System.Windows.Forms.ToolTipIcon)symbol);
        }

        public void Dispose()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }

        private void NotifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
            {
                ContextMenu.IsOpen = true;
            }
        }
    }
}
