/*
 * Collects a partner code and a token, with the tax-number box prefilled from
 * ERPHelper.NipPodmiotu. Save checks that both fields are filled, sets ResultOk and closes the
 * window. Cancel clears ResultOk and closes. After the window closes, callers read ResultOk and
 * the text box values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using static UstawieniaGlobalne;

namespace erpLinker.Partnerzy
{
    /// <summary>
    /// Interaction logic for PartnerForm.xaml
    /// </summary>
    public partial class PartnerForm : Window
    {
        /// <summary>
        /// Stays false unless Save passes validation, so closing from the title bar also reads as
        /// cancelled.
        /// </summary>
        public bool ResultOk = false;

        public PartnerForm()
        {
            InitializeComponent();
            textBoxNip.Text = ERPHelper.NipPodmiotu();
            textBoxKodPartnera.Focus();
        }

        private void buttonAnuluj_Click(object sender, RoutedEventArgs e)
        {
            ResultOk = false;
            Close();
        }

        private void buttonZapisz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only plain spaces are stripped: "  " becomes "" with length 0 and throws, but a
                // tab-only entry passes.
                if (textBoxKodPartnera.Text.Replace(" ", "").Length == 0)
                    throw new Exception("Należy podać kod partnera");
                if (textBoxToken.Text.Replace(" ", "").Length == 0)
                    throw new Exception("Wpisz token otrzymany od partnera");
                ResultOk = true;
                Close();
            }
            catch (Exception ex)
            {
                // Each failed check arrives here as its exception message, and the window stays
                // open for correction.
                MessageBox.Show(ex.Message, "Błąd",MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
