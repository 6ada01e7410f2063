/*
 * Bug-report window. The user picks a category, may give an e-mail and phone, and writes a
 * message. Wyślij sends it with the client's nip through WyslijSugestie, tagged "Błąd".
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace erpLinker
{
	/// <summary>
	/// Interaction logic for ZglosBladWindow.xaml
	/// </summary>
	public partial class ZglosBladWindow : Window
	{
		string nip;
		string www = "";

		public ZglosBladWindow(string nip, string kategoria = "")
		{
			InitializeComponent();
			this.nip = nip;

			// kategoria must be the x:Name of one ComboBoxItem: for example, "Dostawcy" selects
			// the Dostawcy item. An unknown name or a lookup failure leaves nothing selected.
			if (kategoria != null && kategoria != "")
			{
				try
				{
					var foundItem = comboBoxKategoria.FindName(kategoria);
					if (foundItem != null)
					{
						comboBoxKategoria.SelectedItem = foundItem;
					}
				}
				catch
				{
					// błąd
				}
			}
		}

		private void buttonAnuluj_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void buttonWyslij_Click(object sender, RoutedEventArgs e)
		{
			// Only an exactly empty message is rejected; text made only of whitespace is still
			// sent.
			if (textBoxWiadomosc.Text != "")
			{
				try
				{
					// The category sent is the item's displayed Content, such as "Wygląd", not its
					// x:Name. With no category chosen, SelectedValue is null and the cast throws,
					// and the catch below reports it.
					if (ApiZenrilor.WyslijSugestie(textBoxWiadomosc.Text, "STD", "Błąd", "GT (klient)", "erpLinker", nip, textBoxEmail.Text, textBoxTelefon.Text, ((ComboBoxItem)comboBoxKategoria.SelectedValue).Content.ToString()))
					{
						MessageBox.Show("Wygląda na to, że wiadomość została wysłana poprawnie.\n\nDziękujemy za zgłoszenie!", "Wysłano", MessageBoxButton.OK, MessageBoxImage.Information);
						Close();
					}
					else
					{
						// On a false result the window stays open with the text intact, so the
						// user can retry.
						MessageBox.Show("Niestety nie udało się wysłać zgłoszenia :(\n\nSpróbuj ponownie, a jeżeli nadal będzie pojawiał się błąd, to prosimy o wysłanie bezpośrednio na nasz adres mailowy: info@vendor.example.", "Nie wysłano", MessageBoxButton.OK, MessageBoxImage.Warning);
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show("Wystąpił błąd przy wysyłaniu:\n" + ex.Message + "\n\nSpróbuj ponownie, a jeżeli nadal będzie pojawiał się błąd, to prosimy o wysłanie bezpośrednio na nasz adres mailowy: info@vendor.example.", "Nie wysłano", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			else
			{
				MessageBox.Show("Chyba zapomniałeś wpisać treść :)", "Nie wysłano", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}
	}
}
