// Replacement of the tray-icon library's BalloonIcon: the symbol of a balloon tip, valued as ToolTipIcon's.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        Info = (int)System.Windows.Forms.ToolTipIcon.Info
    }
}
