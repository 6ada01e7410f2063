/*
 * Loads the automatic sync intervals from application settings into the text boxes, runs one
 * static one-second timer per sync direction, and on save writes the boxes back to settings and
 * restarts the timers. ZaladujTimery must run after every settings change, because it resets each
 * seconds counter and enables only timers whose interval is above zero. Each order and product
 * tick handler counts seconds off the UI thread and, through the Dispatcher, starts a sync on
 * SynchroZamowieniaWindow or SynchroTowaryWindow, shows a waiting message, or updates a countdown label.
 */
using System;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace erpLinker.Ustawienia
{
    /// <summary>
    /// Interaction logic for Ustawienia.xaml
    /// </summary>

    public partial class Ustawienia : UserControl
    {
        /// <summary>
        /// These timers and counters are static, so every instance of this control shares them.
        /// Each counter holds seconds since its last reset, and System.Timers.Timer raises Elapsed
        /// every 1000 ms on a thread-pool thread.
        /// </summary>
        static Timer timerSyncZamowieniaSklepNexo = new Timer(1000);
        static int timerSyncZamowieniaSklepNexo_Sekund = 0;
        static Timer timerSyncZamowieniaNexoSklep = new Timer(1000);
        static int timerSyncZamowieniaNexoSklep_Sekund = 0;
        static Timer timerSyncStanyNexoSklep = new Timer(1000);
        static int timerSyncStanyNexoSklep_Sekund = 0;
		static Timer timerSyncTowaryNexoSklep = new Timer(1000);
		static int timerSyncTowaryNexoSklep_Sekund = 0;
		static Timer timerSyncTowarySklepNexo = new Timer(1000);
		static int timerSyncTowarySklepNexo_Sekund = 0;

		/// <summary>
		/// Assigned from outside. The order tick handlers start syncs only while it is not null,
		/// and zapiszButton_Click reads its radio button, so it must be set before saving.
		/// </summary>
		public Zamowienia.Synchronizacja SynchroZamowieniaWindow { get; set; }
        public Towary.Synchronizacja SynchroTowaryWindow { get; set; }

        public Ustawienia()
        {
            InitializeComponent();
            // Handlers are attached before LadujUstawienia enables any timer.
            timerSyncZamowieniaSklepNexo.Elapsed += timerSyncZamowieniaSklepNexo_Elapsed;
            timerSyncZamowieniaNexoSklep.Elapsed += timerSyncZamowieniaNexoSklep_Elapsed;
            timerSyncStanyNexoSklep.Elapsed += timerSyncStanyNexoSklep_Elapsed;
            timerSyncTowarySklepNexo.Elapsed += timerSyncTowarySklepNexo_Elapsed;

            LadujUstawienia();
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy);
        }

        public void LadujUstawienia()
        {
            // Copies each interval in minutes into its text box. An exception here is swallowed,
            // and the timers are still reloaded below.
            try
            {
				textBox_SyncTwNexoSklep.Text = Properties.Settings.Default.auto_sync_tw_nexoSklep.ToString();
				textBox_SyncStanyNexoSklep.Text = Properties.Settings.Default.auto_sync_stany_nexoSklep.ToString();
                textBox_SyncZamSklepNexo.Text = Properties.Settings.Default.auto_sync_zam_sklepNexo.ToString();
                textBox_SyncZamNexoSklep.Text = Properties.Settings.Default.auto_sync_zam_nexoSklep.ToString();
                textBox_SyncTwSklepNexo.Text = Properties.Settings.Default.auto_sync_tw_sklepNexo.ToString();
            }
            catch(Exception) { }

            ZaladujTimery();
        }

        /// <summary>
        /// Stops each timer, zeroes its counter and re-enables it only when its saved interval is
        /// above zero, so a changed interval always counts from the start. AutoReset true keeps the
        /// timer firing every second instead of once.
        /// </summary>
        void ZaladujTimery()
        {
            timerSyncZamowieniaSklepNexo.Enabled = false;
            timerSyncZamowieniaSklepNexo_Sekund = 0;

            timerSyncZamowieniaSklepNexo.AutoReset = true;
            if (Properties.Settings.Default.auto_sync_zam_sklepNexo > 0)
                timerSyncZamowieniaSklepNexo.Enabled = true;

            timerSyncZamowieniaNexoSklep.Enabled = false;
            timerSyncZamowieniaNexoSklep_Sekund = 0;

            timerSyncZamowieniaNexoSklep.AutoReset = true;
            if (Properties.Settings.Default.auto_sync_zam_nexoSklep > 0)
                timerSyncZamowieniaNexoSklep.Enabled = true;

            timerSyncStanyNexoSklep.Enabled = false;
            timerSyncStanyNexoSklep_Sekund = 0;

            timerSyncStanyNexoSklep.AutoReset = true;
            if (Properties.Settings.Default.auto_sync_stany_nexoSklep > 0)
                timerSyncStanyNexoSklep.Enabled = true;
			
			timerSyncTowaryNexoSklep.Enabled = false;
			timerSyncTowaryNexoSklep_Sekund = 0;
			
			timerSyncTowaryNexoSklep.AutoReset = true;
			if (Properties.Settings.Default.auto_sync_tw_nexoSklep > 0)
				timerSyncTowaryNexoSklep.Enabled = true;

            timerSyncTowarySklepNexo.Enabled = false;
            timerSyncTowarySklepNexo_Sekund = 0;

            timerSyncTowarySklepNexo.AutoReset = true;
            if (Properties.Settings.Default.auto_sync_tw_sklepNexo > 0)
                timerSyncTowarySklepNexo.Enabled = true;

        }

        /// <summary>
        /// With an interval of 5 minutes, czasAutoSek is 300. The counter rises by one per tick,
        /// and once it reaches 300 while apiToErpWorker is idle, it is zeroed and the order
        /// download handler runs.
        /// </summary>
        private void timerSyncZamowieniaSklepNexo_Elapsed(object sender, ElapsedEventArgs e)
        {
            int czasAutoSek = Properties.Settings.Default.auto_sync_zam_sklepNexo * 60;
            if (SynchroZamowieniaWindow != null && czasAutoSek <= timerSyncZamowieniaSklepNexo_Sekund && czasAutoSek != 0 && !SynchroZamowieniaWindow.apiToErpWorker.IsBusy)
            {
                timerSyncZamowieniaSklepNexo_Sekund = 0;
				// BeginInvoke is needed because Elapsed runs off the UI thread, while the click
				// handler and labels belong to the dispatcher thread.
				this.Dispatcher.BeginInvoke(new Action(() => SynchroZamowieniaWindow.buttonPobierzZamowienia_Click(null, null)));
			}
            else if (SynchroZamowieniaWindow != null && SynchroZamowieniaWindow.apiToErpWorker != null && SynchroZamowieniaWindow.apiToErpWorker.IsBusy)
            {
                // While the worker is busy the counter is not increased, so the countdown pauses
                // until the running sync ends.
                this.Dispatcher.BeginInvoke(new Action(() => labelPozostaloZamSklepNexo.Content = "(oczekiwanie na zakończenie operacji)"));
            }
            else
            {
                timerSyncZamowieniaSklepNexo_Sekund++;

                // With czasAutoSek 300 and the counter just raised to 1, 299 seconds remain and
                // the label reads 0d 00g 04m 59s.
                TimeSpan time = TimeSpan.FromSeconds(czasAutoSek - timerSyncZamowieniaSklepNexo_Sekund);
                string str = string.Format("{0:D1}d {1:D2}g {2:D2}m {3:D2}s", time.Days, time.Hours, time.Minutes, time.Seconds);

                this.Dispatcher.BeginInvoke(new Action(() => labelPozostaloZamSklepNexo.Content = "(do następnej pozostało: " + str + ")"));
            }
        }

        /// <summary>
        /// Same countdown as the shop-to-program order handler, but it waits on erpToApiWorker and
        /// triggers the order status sync.
        /// </summary>
        private void timerSyncZamowieniaNexoSklep_Elapsed(object sender, ElapsedEventArgs e)
        {
            int czasAutoSek = Properties.Settings.Default.auto_sync_zam_nexoSklep * 60;
            if (SynchroZamowieniaWindow != null && czasAutoSek <= timerSyncZamowieniaNexoSklep_Sekund && czasAutoSek != 0 && !SynchroZamowieniaWindow.erpToApiWorker.IsBusy)
            {
                timerSyncZamowieniaNexoSklep_Sekund = 0;
                this.Dispatcher.BeginInvoke(new Action(() => SynchroZamowieniaWindow.buttonSyncStatusyZamowien_Click(null, null)));
            }
            else if (SynchroZamowieniaWindow != null && SynchroZamowieniaWindow.erpToApiWorker != null && SynchroZamowieniaWindow.erpToApiWorker.IsBusy)
            {
                this.Dispatcher.BeginInvoke(new Action(() => labelPozostaloZamNexoSklep.Content = "(oczekiwanie na zakończenie operacji)"));
            }
            else
            {
                timerSyncZamowieniaNexoSklep_Sekund++;

                TimeSpan time = TimeSpan.FromSeconds(czasAutoSek - timerSyncZamowieniaNexoSklep_Sekund);
                string str = string.Format("{0:D1}d {1:D2}g {2:D2}m {3:D2}s", time.Days, time.Hours, time.Minutes, time.Seconds);

                this.Dispatcher.BeginInvoke(new Action(() => labelPozostaloZamNexoSklep.Content = "(do następnej pozostało: " + str + ")"));
            }
        }

        private void timerSyncStanyNexoSklep_Elapsed(object sender, ElapsedEventArgs e)
        {
			int czasAutoSek = Properties.Settings.Default.auto_sync_stany_nexoSklep * 60;

		}
		
		private void timerSyncTowarySklepNexo_Elapsed(object sender, ElapsedEventArgs e)
        {
            int czasAutoSek = Properties.Settings.Default.auto_sync_tw_sklepNexo * 60;
            if (SynchroTowaryWindow != null && czasAutoSek <= timerSyncTowarySklepNexo_Sekund && czasAutoSek != 0 && !SynchroTowaryWindow.prodSyncBgWorker.IsBusy)
            {
                timerSyncTowarySklepNexo_Sekund = 0;
                this.Dispatcher.BeginInvoke(new Action(() => SynchroTowaryWindow.AktualizujKolejke()));
            }
            else if (SynchroTowaryWindow != null && SynchroTowaryWindow.prodSyncBgWorker.IsBusy)
            {
                this.Dispatcher.BeginInvoke(new Action(() => labelPozostaloTwSklepNexo.Content = "(oczekiwanie na zakończenie operacji)"));
            }
            else
            {
                timerSyncTowarySklepNexo_Sekund++;

                TimeSpan time = TimeSpan.FromSeconds(czasAutoSek - timerSyncTowarySklepNexo_Sekund);
                string str = string.Format("{0:D1}d {1:D2}g {2:D2}m {3:D2}s", time.Days, time.Hours, time.Minutes, time.Seconds);

                this.Dispatcher.BeginInvoke(new Action(() => labelPozostaloTwSklepNexo.Content = "(do następnej pozostało: " + str + ")"));
            }
        }

        /// <summary>
        /// Bound to PreviewTextInput on every interval box. Setting Handled rejects any typed text
        /// containing a character other than 0-9, so minus signs and decimal separators cannot be
        /// typed.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal form, passing the NipPodmiotu result from the shared ERP helper and
            // the name of this panel.
            ZglosSugestieWindow w = new ZglosSugestieWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Ustawienia");
            w.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
			ZglosBladWindow w = new ZglosBladWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Ustawienia");
			w.ShowDialog();
		}

		private void zapiszButton_Click(object sender, RoutedEventArgs e)
        {
            // Defaults to Yes, so the save goes ahead when no warning dialog is shown. Answering
            // No skips both saving and the timer restart.
            MessageBoxResult button = MessageBoxResult.Yes;
            bool synListaTowarowWszystkie = false;
            bool zamNaJednoID = false;
            // A checked wszystkieOdRadioButton on the order sync window triggers the warning below
            // before saving.
            zamNaJednoID = SynchroZamowieniaWindow.wszystkieOdRadioButton.IsChecked.Value;

            if(synListaTowarowWszystkie || zamNaJednoID)
            {
                string tresc = "";
                if (synListaTowarowWszystkie)
                    tresc += "Synchronizacja Towarów - wszystkie od nowa.\n";
				if (zamNaJednoID)
					tresc += "Synchronizacja Zamówień - wszystkie od zadanego ID.\n";

                button = MessageBox.Show("Poniższe ustawienia sprawią, że za każdym razem będzie synchronizowane wszystko od nowa:\n\n" + tresc + "\nByć może o nich zapomniałeś, ale dopuszczamy możliwość, że ustawiłeś je świadomie.\n\nCzy na pewno uruchomić odliczanie do atomatycznych synchronizacji z takimi ustawieniami?",
                            "Czy na pewno synchronizocwać za każdym razem od nowa?", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            }

            if(button == MessageBoxResult.Yes)
            {
                try
                {
                    // Product sync may run in only one direction. If both boxes are above zero,
                    // both are reset to 0 and then saved as 0. An empty box makes Int32.Parse
                    // throw a FormatException, which the catch reports.
                    if(Int32.Parse(textBox_SyncTwNexoSklep.Text) > 0
                        && Int32.Parse(textBox_SyncTwSklepNexo.Text) > 0)
                    {
                        MessageBox.Show("Nie można ustawić jednocześnie synchronizacji towarów ze sklepu do Subiekta i z Subiekta do sklepu.",
                            "Nie można zapisać ustawienia", MessageBoxButton.OK, MessageBoxImage.Warning);
                        textBox_SyncTwSklepNexo.Text = "0";
                        textBox_SyncTwNexoSklep.Text = "0";
                    }

                    Properties.Settings.Default.auto_sync_tw_nexoSklep = Int32.Parse(textBox_SyncTwNexoSklep.Text);
                    Properties.Settings.Default.auto_sync_stany_nexoSklep = Int32.Parse(textBox_SyncStanyNexoSklep.Text);
                    Properties.Settings.Default.auto_sync_zam_sklepNexo = Int32.Parse(textBox_SyncZamSklepNexo.Text);
                    Properties.Settings.Default.auto_sync_tw_sklepNexo = Int32.Parse(textBox_SyncTwSklepNexo.Text);
                    Properties.Settings.Default.auto_sync_zam_nexoSklep = Int32.Parse(textBox_SyncZamNexoSklep.Text);
                    // Save persists the values, and Reload reads them back from storage into the
                    // settings object.
                    Properties.Settings.Default.Save();
                    Properties.Settings.Default.Reload();

                    MessageBox.Show("Zapisano ustawienia", "Zapisano", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Błąd podczas zapisu:\n\n" + ex.Message, "Błąd zapisu", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Runs even after a failed save, so the timers restart from whatever values the
                // settings object now holds.
                ZaladujTimery();
            }

        }

    }
}
