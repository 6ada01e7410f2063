/*
 * About page whose clickable labels open the suggestion and error-report windows modally. Each
 * window gets the tax number from ERPHelper.NipPodmiotu and the source tag "OProgramie". The
 * hyperlinks pass their mail and web targets to the shell through Process.Start.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using static UstawieniaGlobalne;

namespace erpLinker.OProgramie
{
    public partial class OProgramie : UserControl
    {
        public OProgramie()
        {
            InitializeComponent();
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy);
        }
        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The tax number is read again on every click, and ShowDialog blocks this page until
            // the window closes.
            var window = new ZglosSugestieWindow(ERPHelper.NipPodmiotu(), "OProgramie");
            window.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var window = new ZglosBladWindow(ERPHelper.NipPodmiotu(), "OProgramie");
            window.ShowDialog();
        }
        private void Email_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Builds its own mailto target with a preset subject instead of using e.Uri, so the
            // hyperlink's NavigateUri is ignored here.
            Process.Start("mailto:info@software-vendor.example?subject=W sprawie erpLinkera dla Subiekt GT");
        }
        private void Strona_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start("https://www.software-vendor.example");
        }

        /// <summary>
        /// Opens the same site as Strona_RequestNavigate.
        /// </summary>
        private void eLinker_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start("https://www.software-vendor.example");
        }
    }
}
