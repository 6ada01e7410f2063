/*
 * Suggestion window that works like ZglosBladWindow, except the request carries "Sugestia" as its
 * type. It sends the nip, the optional contact fields, the message and the chosen category's
 * displayed text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace erpLinker
{
	/// <summary>
	/// Interaction logic for ZglosSugestieWindow.xaml
	/// </summary>
	public partial class ZglosSugestieWindow : Window
	{
		string nip;
		string www = "";

		public ZglosSugestieWindow(string nip, string kategoria = "")
		{
			InitializeComponent();
			this.nip = nip;

			// FindName searches the window's x:Name values, so "Inne" preselects the Inne item. A
			// miss or an exception leaves the combo box empty.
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
			if (textBoxWiadomosc.Text != "")
			{
				try
				{
					// WyslijSugestie reports success as a bool. Only true closes the window; false
					// or an exception keeps it open with the typed text for another try.
					if (ApiZenrilor.WyslijSugestie(textBoxWiadomosc.Text, "STD", "Sugestia", "GT (klient)", "erpLinker", nip, textBoxEmail.Text, textBoxTelefon.Text, ((ComboBoxItem)comboBoxKategoria.SelectedValue).Content.ToString()))
					{
						MessageBox.Show("Wygląda na to, że wiadomość została wysłana poprawnie.\n\nDziękujemy za zgłoszenie!", "Wysłano", MessageBoxButton.OK, MessageBoxImage.Information);
						Close();
					}
					else
					{
						MessageBox.Show("Niestety nie udało się wysłać zgłoszenia :(\n\nSpróbuj ponownie, a jeżeli nadal będzie pojawiał się błąd, to prosimy o wysłanie sugestii na nasz adres mailowy: info@vendor.example.", "Nie wysłano", MessageBoxButton.OK, MessageBoxImage.Warning);
					}
				}
				catch (Exception ex)
				{
					// This also catches the exception raised when no category is selected, because
					// SelectedValue is then null.
					MessageBox.Show("Wystąpił błąd przy wysyłaniu:\n" + ex.Message + "\n\nSpróbuj ponownie, a jeżeli nadal będzie pojawiał się błąd, to prosimy o wysłanie sugestii na nasz adres mailowy: info@vendor.example.", "Nie wysłano", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			else
			{
				MessageBox.Show("Chyba zapomniałeś wpisać treść :)", "Nie wysłano", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}
	}
}
