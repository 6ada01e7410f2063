/*
 * Starts the tray client: gives the tray icon its image, shows a splash screen while MainWindow is
 * created, then shows the main window modally. The tray menu items Uruchom and Wyłącz forward to
 * that window.
 */
using erpLinker.WskazowkiPomocNs;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace erpLinker
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			Hardcodet.Wpf.TaskbarNotification.TaskbarIcon tbi = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)this.FindResource("NotifyIcon");
			// The icon is read beside the program, whatever folder it was started from.
			tbi.Icon = new System.Drawing.Icon(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources/taskbar_client.ico"));

			// Ekran powitalny.
			LoadingWindow splash = new LoadingWindow();
			splash.textBlockWersja.Text = "Wersja: " + UstawieniaGlobalne.Wersja;
			splash.Show();

			// Uruchomienie programu
			mainW = new MainWindow();

			// Poczekaj na wczytanie okna.
			while (mainW.UI_Zaladowane == false) { }

			// Schowaj ekran powitalny.
			splash.Close();

			// ShowDialog blocks here until the main window closes.
			mainW.ShowDialog();
		}

		public MainWindow mainW;

		private void TaskBarIcon_Wylacz_Click(object sender, RoutedEventArgs e)
		{
			mainW.WylaczApke();
		}

		private void TaskBarIcon_Uruchom_Click(object sender, RoutedEventArgs e)
		{
			mainW.PokazApke();
		}
	}
}
