using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace erpLinker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private SqlConnection sqlConn = new SqlConnection();
        private SqlConnectionStringBuilder serverConnBuilder;
        private List<SGTHelper.InsUzytkownik> userzy = new List<SGTHelper.InsUzytkownik>();

        bool WylaczFull = false;

        private int countNajechania = 0;

        private Hardcodet.Wpf.TaskbarNotification.TaskbarIcon taskBarIcon;

        // Pola do kontroli inicjalizacji
        public bool UI_Zaladowane { get; private set; }

        private List<String> PomijajBledyLista = new List<string>();

        public MainWindow()
        {
            // The constructor pauses for 1.5 s on the UI thread before the window is built.
            System.Threading.Thread.Sleep(1500);
            InitializeComponent();
            // The list must be loaded before UI_Zaladuj, which may start the automation layer
            // right away.
            PomijajBledyLista = ListaDostosowywacza.PobierzListePomijajBlad();

            UI_Zaladuj();
            UI_Zaladowane = true;

            try
            {
                PobierzInfoONowejWersji();
            }
            catch (Exception)
            {
            }

            WskazowkiPomoc.PobierzPomoc(textBlockPomocy);

            // The partner list is given references to the three synchronisation views, so it can
            // reach their queues.
            Partnerzy_Lista.SynchroTowaryWindow = Towary_Synchronizacja;
            Partnerzy_Lista.SynchroKontrahentowWindow = Kontrahenci_Synchronizacja;
            Partnerzy_Lista.SynchroDokumentowWindow = Dokumenty_Synchronizacja;
            Ustawienia_Ustawienia.SynchroZamowieniaWindow = new Zamowienia.Synchronizacja();
            Ustawienia_Ustawienia.SynchroTowaryWindow = Towary_Synchronizacja;

            taskBarIcon = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)FindResource("NotifyIcon");
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
           
        }

        private void UI_Zaladuj()
        {
            try
            {
                UIManager.Wczytaj();

                if (UIManager.Ustawienia.Window_StateMaxim)
                {
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }

                // A stored size of 0 or less counts as "not saved yet", and the XAML default of
                // 900x600 is kept.
                if (UIManager.Ustawienia.Window_height > 0)
                    this.Height = UIManager.Ustawienia.Window_height;

                if (UIManager.Ustawienia.Window_width > 0)
                    this.Width = UIManager.Ustawienia.Window_width;

                if (UIManager.Ustawienia.Window_posX >= 0)
                {
                    // The saved position is applied only if it lies within the bounds of all
                    // screens together. This keeps the window from opening off-screen after a
                    // monitor is removed or rearranged.
                    if (UIManager.Ustawienia.Window_posX <= System.Windows.Forms.SystemInformation.VirtualScreen.Right)
                        this.Left = UIManager.Ustawienia.Window_posX;
                }

                if (UIManager.Ustawienia.Window_posY >= 0)
                {
                    if (UIManager.Ustawienia.Window_posY <= System.Windows.Forms.SystemInformation.VirtualScreen.Bottom)
                        this.Top = UIManager.Ustawienia.Window_posY;
                }

                // A saved position of 0,0 counts as "never placed", so the window is centred
                // instead. A window placed exactly at the top-left corner is centred on the next
                // start as well.
                if((this.Top == 0) && (this.Left == 0))
                {
                    this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }

                textBoxSqlSerwer.Text = UIManager.Ustawienia.SQL_Server;
                textBoxSqlUser.Text = UIManager.Ustawienia.SQL_User;
                // Settings are copied into the fields before any connection attempt, so the SQL
                // test below builds its connection string from the saved server, login and
                // authentication mode.
                passwordBoxSqlPassword.Password = UIManager.Ustawienia.SQL_Pass;
                checkBoxAutentykacja.IsChecked = UIManager.Ustawienia.SQL_Authentication;

                // Reconnection on startup happens only if the previous session reached
                // "Połączono". It passes null senders, so neither handler calls UI_Zapisz while
                // the settings are still being loaded.
                if (UIManager.Ustawienia.SQL_ConfiguredOk)
                {
                    buttonTestujSQL_Click(null, null);
                    comboBoxPodmiotErp.Text = UIManager.Ustawienia.SQL_Database;
                    // This runs after buttonTestujSQL_Click has filled userzy for the selected
                    // database. If no entry matches the saved operator, FirstOrDefault gives null
                    // and the selection is cleared.
                    comboBoxOperatorErp.SelectedItem = userzy.Where(x => x.Operator == UIManager.Ustawienia.SGT_Operator).FirstOrDefault();
                    passwordBoxHasloErp.Password = UIManager.Ustawienia.SGT_OperatorPass;
                    buttonUruchomSfere_Click(null, null);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Błąd podczas wczytywania ustawień użytkownika:\n\n" + exc.Message);
            }
        }

        private void UI_Zapisz()
        {
            // Przypisanie ustawień lokalnych
            try
            {
                UIManager.Ustawienia.SQL_Server = textBoxSqlSerwer.Text;
                UIManager.Ustawienia.SQL_User = textBoxSqlUser.Text;
                UIManager.Ustawienia.SQL_Pass = passwordBoxSqlPassword.Password;
                UIManager.Ustawienia.SQL_Authentication = (bool)checkBoxAutentykacja.IsChecked;
                // SQL_ConfiguredOk depends on the exact label text "Połączono". If that text
                // changes here, it must change everywhere it is set, or auto-reconnect on startup
                // stops working.
                if (labelSqlStatus.Content.ToString() == "Połączono")
                {
                    UIManager.Ustawienia.SQL_ConfiguredOk = true;
                }
                else
                {
                    UIManager.Ustawienia.SQL_ConfiguredOk = false;
                }

                UIManager.Ustawienia.SQL_Database = comboBoxPodmiotErp.Text;

                // SelectedValuePath is "Operator", so this stores the Operator value of the chosen
                // entry. With nothing selected, the previous value is kept.
                if(comboBoxOperatorErp.SelectedValue != null)
                    UIManager.Ustawienia.SGT_Operator = comboBoxOperatorErp.SelectedValue.ToString();

                if (WindowState == WindowState.Maximized)
                {
                    UIManager.Ustawienia.Window_StateMaxim = true;
                }
                else
                {
                    UIManager.Ustawienia.Window_StateMaxim = false;
                }
                UIManager.Ustawienia.Window_posX = Left;
                UIManager.Ustawienia.Window_posY = Top;
                UIManager.Ustawienia.Window_height = Height;
                UIManager.Ustawienia.Window_width = Width;

                UIManager.Zapisz();
            }
            catch (Exception exc)
            {
                MessageBox.Show("Błąd podczas zapisywania ustawień użytkownika:\n\n" + exc.Message);
            }
        }

        #region Metody

        private async void PobierzInfoONowejWersji()
        {
            labelWersjaZainstalowana.Content = UstawieniaGlobalne.Wersja;

            try
            {
                // The version query runs on a worker thread so the window stays responsive. The
                // code after the await goes back to the UI thread to update the controls.
                string[] wyniki = await Task.Run( () =>
                {
                    return ApiZenrilor.PobierzInfoWersji("GT_C", "erpLinker");
                });

                // wyniki is expected to hold at least two entries: index 0 is the latest version
                // and index 1 is an optional notice. A shorter array throws, and the outer catch
                // hides the error.
                if (wyniki[0] != null)
                {
                    textBoxWersjaNajnowszaWartosc.Text = wyniki[0];

                    try
                    {
                        // Versions are compared part by part, missing parts counting as 0, so
                        // "1.0" equals "1.0.0" and "1.10.0" is newer than "1.9.0".
                        Func<string, Version> wersja = w => new Version(string.Join(".", (w + ".0.0.0").Split('.').Take(4)));
                        Version wersjaZainstalowana = wersja(UstawieniaGlobalne.Wersja);
                        // Any parse failure is swallowed by the inner catch. The latest version
                        // text is still shown, just without a colour.
                        Version wersjaNajnowsza = wersja(wyniki[0]);

                        // A akwualna wersja jest najnowsza, to ok
                        if (wersjaNajnowsza == wersjaZainstalowana)
                        {
                            textBoxWersjaNajnowszaWartosc.Foreground = UstawieniaGlobalne.KolorSukces;
                        }
                        // Inne przypadki, czyli zajeżdżanie z przyszłości lub coś podobnego
                        else
                        {
                            // Jeżeli zainstalowana wersja jest starsza
                            if (wersjaZainstalowana < wersjaNajnowsza)
                            {
                                labelWersjaZainstalowana.Foreground = UstawieniaGlobalne.KolorBledu;
                                textBoxWersjaNajnowszaWartosc.Foreground = UstawieniaGlobalne.KolorOstrzezenia;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (wyniki[1] != null )
                {
                    textBoxWersjaInfo.Visibility = Visibility.Visible;
                    textBoxWersjaInfo.Text = wyniki[1];
                }
            }
            catch(Exception)
            {
            }
        }

        // Połączenie z serwerem MS SQL
        private void PobierzDanePolaczeniaDB()
        {
            // A new connection object is created on every call, because buttonTestujSQL_Click
            // disposes the previous one in its finally block.
            sqlConn = new SqlConnection();
            serverConnBuilder = new SqlConnectionStringBuilder();

            serverConnBuilder.DataSource = textBoxSqlSerwer.Text;

            // Autentykacja Windows lub SQL
            if (checkBoxAutentykacja.IsChecked == true)
            {
                // With integrated security the user and password fields are left unset. The values
                // from the text boxes are used only for SQL authentication.
                serverConnBuilder.IntegratedSecurity = true;
            }
            else
            {
                serverConnBuilder.IntegratedSecurity = false;
                serverConnBuilder.UserID = textBoxSqlUser.Text;
                serverConnBuilder.Password = passwordBoxSqlPassword.Password;
            }
            sqlConn.ConnectionString = serverConnBuilder.ConnectionString;
        }
        #endregion

        #region Eventy

        #region Zakładka Start

        #region Połączenie SQL
        // TESTUJ Połączenie z bazami danymi
        private void buttonTestujSQL_Click(object sender, RoutedEventArgs e)
        {
            // Pobrane dane logowania do serwera i ustawienie je w obiekcie
            PobierzDanePolaczeniaDB();

            // Połączenie testowe z serwerem
            // Powodzenie to połączenie, niepowodzenie to pokazanie informacji błędu
            try
            {
                sqlConn.Open();

                // Połączono, można zmienić wartość na Labelu oraz odblokować Przyciski i pokazać Expander (informacyjnie)

                labelSqlStatus.Content = "Połączono";

                List<String> nazwyBaz = new List<string>(); 

                if (comboBoxPodmiotErp.Items != null)
                    comboBoxPodmiotErp.Items.Clear();

                // Załadowanie baz danych podmiotów
                DataTable dtBazy = sqlConn.GetSchema("Databases");

                //Wyrzuć wszystko to są nazwy baz danych systemowych i tempdb'ja, czyli nie są Subiektem
                foreach (DataRow dbRow in dtBazy.Rows)
                {
                    string nazwa = dbRow.Field<string>("database_name");
                    // System databases, the launcher database and anything with the "eLinker_"
                    // prefix are skipped, so only company databases appear in the list.
                    if (
                        !nazwa.Equals("master") &&
                        !nazwa.Equals("tempdb") &&
                        !nazwa.Equals("model") &&
                        !nazwa.Equals("msdb") &&
                        !nazwa.Equals("InsERT_Launcher") &&
                        !nazwa.StartsWith("eLinker_")//Baza, która zacznie się od eLinker_ jest zarezerwowana na pamiętanie miejsc zacieniowywania
                    )
                    {
                        nazwyBaz.Add(nazwa);
                    }
                }

                dtBazy.Dispose();

                nazwyBaz.Sort();

                for (int i = 0; i < nazwyBaz.Count; i++)
                    comboBoxPodmiotErp.Items.Add(nazwyBaz[i]);

                // The previously saved database takes priority. Otherwise the first database is
                // selected, but only when nothing has been typed into the combo box.
                if (comboBoxPodmiotErp.Items.Contains(UIManager.Ustawienia.SQL_Database))
                {
                    comboBoxPodmiotErp.SelectedIndex = comboBoxPodmiotErp.Items.IndexOf(UIManager.Ustawienia.SQL_Database);
                    // ZaladujLoginyPodmiotu reopens the connection from serverConnBuilder if it is
                    // closed. That is why it has to run before the finally block disposes sqlConn.
                    ZaladujLoginyPodmiotu(comboBoxPodmiotErp.Text);
                }
                else if ((comboBoxPodmiotErp.Items.Count > 0) && (comboBoxPodmiotErp.Text == ""))
                {
                    comboBoxPodmiotErp.SelectedIndex = 0;
                    ZaladujLoginyPodmiotu(comboBoxPodmiotErp.Text);
                }
                ZmienExpanderNaZielono(groupBoxPolaczenieZBaza);
            }
            catch (Exception exc)
            {
                labelSqlStatus.Content = "Niepołączony";
                ZmienExpanderNaCzerwono(groupBoxPolaczenieZBaza);
                // Clearing the builder means that a later call to ZaladujLoginyPodmiotu, before
                // the next successful test, throws inside its own try. The error is shown there
                // and the operator list is emptied.
                serverConnBuilder = null;
                MessageBox.Show(exc.Message, "Nie można połączyć", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // The connection is used only to test the server and list databases, and it is
                // always closed and disposed here. Later queries reopen it from the builder.
                if (sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }
                    
                sqlConn.Dispose();
            }

            // A null sender marks a call made from code, at startup or on Enter, where the
            // settings are not written back.
            if(sender != null)
                UI_Zapisz();
        }
        #endregion

        #region Połączenie SGT
        // TESTUJ Połączenie z Subiektem
        private void buttonUruchomSfere_Click(object sender, RoutedEventArgs e)
        {
            // The flag is cleared first, so if a failure happens before UruchomERP finishes, the
            // Partnerzy and Kontrahenci tabs see the automation layer as not started.
            UstawieniaGlobalne.ERPUruchomione = false;

            labelUruchamianieNexo.Visibility = Visibility.Visible;
            // The "Uruchamianie..." label has to be drawn now, because everything after this
            // blocks the UI thread until startup finishes.
            FunkcjeUI.Refresh(labelUruchamianieNexo);

            try
            {
                UIManager.Ustawienia.SQL_Server = textBoxSqlSerwer.Text;
                UIManager.Ustawienia.SQL_Database = comboBoxPodmiotErp.Text;
                UIManager.Ustawienia.SQL_User = textBoxSqlUser.Text;
                UIManager.Ustawienia.SQL_Pass = passwordBoxSqlPassword.Password;
                UIManager.Ustawienia.SQL_Authentication = (bool)checkBoxAutentykacja.IsChecked;

                // This throws NullReferenceException when no operator is selected. The outer catch
                // then shows the startup error dialogs.
                UIManager.Ustawienia.SGT_Operator = comboBoxOperatorErp.SelectedValue.ToString();
                UIManager.Ustawienia.SGT_OperatorPass = passwordBoxHasloErp.Password;

                try
                {
                    // The settings are saved before startup, so the entered connection data is
                    // kept even if starting the automation layer fails.
                    UIManager.Zapisz();

                }
                catch (Exception)
                {
                }

                UruchomERP(); 

                labelStatusErp.Content = "Połączono";
                ZmienExpanderNaZielono(groupBoxPolaczenieErp);

                // The label was set to "Połączono" just above, so at this point this branch is
                // always taken.
                if (!labelStatusErp.Content.ToString().Contains("Błąd"))
                {
                    try
                    {
                        UIManager.Ustawienia.SQL_ConfiguredOk = true;

                        LadujDaneZERP();
                    }
                    catch (Exception exc)
                    {
                        labelStatusErp.Content = "Błąd";
                        MessageBox.Show("Błąd ładowania danych z Subiekta:\n" + exc.Message);
                    }
                }
                else
                {
                    UIManager.Ustawienia.SQL_ConfiguredOk = false;
                }

                if (sender != null)
                    UI_Zapisz();
            }
            catch (Exception exc)
            {
                UstawERPNieuruchomione();
                MessageBox.Show(exc.Message);

                if (UstawieniaGlobalne.ERPUruchomione == false)
                    MessageBox.Show("Pamiętaj, że aby móc poprawnie uruchomić Sferę, musisz:\n\n1. Posiadać aktywną Sferę dla Subiekta GT.\n2. Wybrany podmiot musi poprawnie uruchamiać się na TYM stanowisku. Nie wystarczy tylko wskazanie bazy danych. Dlatego sprawdź, czy aplikacja Subiekt GT na wybranej bazie danych uruchamia się poprawnie na TYM stanowisku.\n3. Upewnić się, że żadne dodatkowe programy typu antywirusy i firewalle nie blokują połączenia erpLinkera z Subiektem.", "Błąd uruchomienia Sfery", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                labelUruchamianieNexo.Visibility = Visibility.Hidden;
            }
        }

        private void UstawERPNieuruchomione(bool CzyBylBladUruchamiania = true)
        {
            UstawieniaGlobalne.ERPUruchomione = false;

            UstawieniaGlobalne.ERPHelper.Zakoncz();

            if (CzyBylBladUruchamiania)
            {
                labelStatusErp.Content = "Błąd";
                ZmienExpanderNaCzerwono(groupBoxPolaczenieErp);
            }
            else
            {
                labelStatusErp.Content = "Niepołączony";
                ZmienExpanderNaCzerwono(groupBoxPolaczenieErp);
            }
        }

        private void UruchomERP()
        {
            try
            {
                // Any previous instance is shut down before a new one replaces it. The error is
                // ignored, because on the first run the helper may not be ready to shut down.
                UstawieniaGlobalne.ERPHelper.Zakoncz();
            }
            catch (Exception)
            {
            }

            UstawieniaGlobalne.ERPHelper = new SGTHelper.SGTHelperCore();

            UstawieniaGlobalne.ERPHelper.Uruchom(
                false,
                UIManager.Ustawienia.SQL_Server,
                UIManager.Ustawienia.SQL_Database,
                UIManager.Ustawienia.SQL_Authentication,
                UIManager.Ustawienia.SQL_User,
                UIManager.Ustawienia.SQL_Pass,
                UIManager.Ustawienia.SGT_Operator,
                UIManager.Ustawienia.SGT_OperatorPass
             );

            // The flag is set only after Uruchom returns without throwing.
            UstawieniaGlobalne.ERPUruchomione = true;
        }

        // Ładowanie danych z Subiekta
        private void LadujDaneZERP()
        {
            try
            {
                Partnerzy_Lista.LadujUstawienia(true);
                Kontrahenci_Synchronizacja.AktualizujKolejke();
                Towary_Synchronizacja.AktualizujKolejke();
                Dokumenty_Synchronizacja.AktualizujKolejke();
            }
            catch (Exception exc)
            {

                // The original exception is wrapped with a message naming the stage that failed.
                // The caller shows the message and sets the status to "Błąd".
                throw new Exception("Błąd podczas ładowania kolejek synchronizacji: " + exc.Message);
            }

            try
            {
                // MozeFlagi starts as true and is cleared only when neither check succeeds, or
                // when either check throws.
                UstawieniaGlobalne.MozeFlagi = true;
                if (UstawieniaGlobalne.ERPHelper.CzyMaCzerwony())
                {
                    labelCzyJestPlus.Content = "TAK";
                }
                else if (UstawieniaGlobalne.ERPHelper.CzyMaZielony())
                {
                    labelCzyJestPlus.Content = "TAK";
                }
                else
                {
                    UstawieniaGlobalne.MozeFlagi = false;
                    labelCzyJestPlus.Content = "NIE";
                }

                labelWersjaSgt.Content = UstawieniaGlobalne.ERPHelper.WersjaPodmiotu;
            }
            catch (Exception exc)
            {
                UstawieniaGlobalne.MozeFlagi = false;
                throw new Exception("Błąd podczas pobierania informacji o licencjach podmiotu Subiekta: " + exc.Message);
            }
        }
        #endregion

        #endregion

        #region Pozostałe eventy
        
        // Załaduj logowania proczas przełączania bazy danych
        private void ZaladujLoginyPodmiotu(string podmiot)
        {
            if (podmiot != "")
            {
                // The database name goes inside square brackets, and every "]" is doubled, so a
                // name containing "]" cannot end the identifier early.
                string zapytanie = @"select uz_Id, uz_Identyfikator, uz_Nazwisko, uz_Imie from [" + podmiot.Replace("]", "]]") + "].[dbo].[pd_Uzytkownik]";
                try
                {
                    if (sqlConn.State == ConnectionState.Closed)
                    {
                        sqlConn.ConnectionString = serverConnBuilder.ConnectionString;
                        sqlConn.Open();
                    }

                    using (SqlCommand cmd = new SqlCommand(zapytanie, sqlConn))
                    {
                        using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                        {
                            DataTable dt = new DataTable();
                            adapter.Fill(dt);

                            // The list is rebuilt from scratch for each database, and ItemsSource
                            // is set to null first so the combo box picks up the new list
                            // instance.
                            userzy = new List<SGTHelper.InsUzytkownik>();

                            for (int wiersze = 0; wiersze < dt.Rows.Count; wiersze++)
                            {
                                SGTHelper.InsUzytkownik dodawany = new SGTHelper.InsUzytkownik();
                                dodawany.Id = (int)dt.Rows[wiersze]["uz_Id"];
                                dodawany.Login = dt.Rows[wiersze]["uz_Identyfikator"].ToString();
                                dodawany.Nazwisko = dt.Rows[wiersze]["uz_Nazwisko"].ToString();
                                dodawany.Imie = dt.Rows[wiersze]["uz_Imie"].ToString();

                                userzy.Add(dodawany);
                            }

                            comboBoxOperatorErp.ItemsSource = null;
                            comboBoxOperatorErp.ItemsSource = userzy;

                            comboBoxOperatorErp.DisplayMemberPath = "Operator";
                            comboBoxOperatorErp.SelectedValuePath = "Operator";

                            if (comboBoxOperatorErp.Items.Count > 0)
                                comboBoxOperatorErp.SelectedIndex = 0;

                            // When a saved operator is found, it replaces the default first entry.
                            // Matching here uses Login, while startup and saving use Operator.
                            SGTHelper.InsUzytkownik znaleziony = userzy.Where(u => u.Login == UIManager.Ustawienia.SGT_Operator).FirstOrDefault();

                            if(znaleziony != null)
                                comboBoxOperatorErp.SelectedItem = znaleziony;
                        }
                    }
                }
                catch (Exception exc)
                {
                    userzy = new List<SGTHelper.InsUzytkownik>();
                    comboBoxOperatorErp.ItemsSource = userzy;
                    MessageBox.Show("Błąd podczas wczytywania operatorów podmiotu " + podmiot + ":\n\n" + exc.Message);
                }
                finally
                {
                    // The connection is only closed, not disposed, so it can be reopened later
                    // with the same connection string.
                    if (sqlConn.State == ConnectionState.Open)
                    {
                        sqlConn.Close();
                    }
                }
            }
        }

        public void ZmienExpanderNaZielono(GroupBox expander)
        {
            // The alpha value of 20 out of 255 keeps the tint faint over the group box.
            expander.Background = new SolidColorBrush(Color.FromArgb(20, 6, 122, 27)); //06 7A 1B
        }

        public void ZmienExpanderNaCzerwono(GroupBox expander)
        {
            expander.Background = new SolidColorBrush(Color.FromArgb(20, 211, 5, 5)); //#7A0B0B lub gdy tło głównego okna to białe #D30505
        }

        private void comboBoxPodmiotErp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when the items are cleared while the list is refilled, so no
            // login query runs in that case.
            if (comboBoxPodmiotErp.SelectedValue != null)
            {
                ZaladujLoginyPodmiotu(comboBoxPodmiotErp.SelectedValue.ToString());
            }
            
        }

        private void textBoxSql_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                buttonTestujSQL_Click(null, null);
            }
        }

        private void textBoxErp_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                buttonUruchomSfere_Click(null, null);
            }
        }

        private void checkBoxAutentykacja_Checked(object sender, RoutedEventArgs e)
        {
            textBoxSqlUser.IsEnabled = false;
            passwordBoxSqlPassword.IsEnabled = false;
        }

        private void checkBoxAutentykacja_Unchecked(object sender, RoutedEventArgs e)
        {
            textBoxSqlUser.IsEnabled = true;
            passwordBoxSqlPassword.IsEnabled = true;
        }
        #endregion

        #endregion

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            // The first MouseEnter after startup is ignored, so the help text loaded in the
            // constructor is not replaced straight away.
            if (countNajechania > 0)
                WskazowkiPomoc.PobierzPomoc(textBlockPomocy, sender as Control);
            else
                countNajechania++;
        }

        private void control_MouseLeave(object sender, MouseEventArgs e)
        {

        }
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, sender as Control);
        }

        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // NipPodmiotu is read from the current ERPHelper, which must already exist when the
            // label is clicked.
            var sugestieWindow = new ZglosSugestieWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "");
            sugestieWindow.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var bladWindow = new ZglosBladWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "");
            bladWindow.ShowDialog();
        }

        private void tabItemStart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PobierzInfoONowejWersji();
        }

        private void tabItemPartnerzy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!UstawieniaGlobalne.ERPUruchomione)
            {
                System.Windows.MessageBox.Show("Uwaga!\n\nSfera Subiekta GT nie jest uruchomiona, więc moduł można traktować jedynie poglądowo.", "Brak sfery", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The first tab is selected only on the first visit while the automation layer is
            // running. Later visits keep the user's selection.
            if (!Partnerzy_Lista.Showed)
            {
                if (Partnerzy_Lista.listBoxPartnerzy.Items.Count > 0)
                {
                    Partnerzy_Lista.listBoxPartnerzy.SelectedIndex = 0;
                    Partnerzy_Lista.listBoxPartnerzy_SelectionChanged(null, null);
                }
                else
                {
                    Partnerzy_Lista.groupBoxDokumenty.IsEnabled = false;
                    Partnerzy_Lista.groupBoxKontrahenci.IsEnabled = false;
                    Partnerzy_Lista.groupBoxProdukty.IsEnabled = false;
                }

                Partnerzy_Lista.Showed = true;
            }
        }

        private void tabItemKontrahenci_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!UstawieniaGlobalne.ERPUruchomione)
                System.Windows.MessageBox.Show("Uwaga!\n\nSfera Subiekta GT nie jest uruchomiona, więc moduł można traktować jedynie poglądowo.", "Brak sfery", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void tabItemZamowienia_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!UstawieniaGlobalne.ERPUruchomione)
                System.Windows.MessageBox.Show("Uwaga!\n\nSfera Subiekta GT nie jest uruchomiona, więc moduł można traktować jedynie poglądowo.", "Brak sfery", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing the window hides it to the tray instead of exiting. Only WylaczApke sets
            // WylaczFull, which allows a real shutdown.
            if (WylaczFull == false)
            {
                e.Cancel = true;
                this.Hide();

                taskBarIcon.ShowBalloonTip("Aplikacja działa w tle", "erpLinker będzie teraz działał w tle", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
            }
        }

        public void WylaczApke()
        {
            // The settings are saved before the timers and the automation layer are stopped, so a
            // failure during shutdown cannot lose them.
            this.UI_Zapisz();
            WylaczFull = true;

            Towary_Synchronizacja.timer.Stop();
            Towary_Synchronizacja.timer.Dispose();

            Kontrahenci_Synchronizacja.timer.Stop();
            Kontrahenci_Synchronizacja.timer.Dispose();

            Dokumenty_Synchronizacja.timer.Stop();
            Dokumenty_Synchronizacja.timer.Dispose();

            UstawieniaGlobalne.ERPHelper.Zakoncz();
            taskBarIcon.Dispose(); //the icon would clean up automatically, but this is cleaner
            System.Windows.Application.Current.Shutdown();
        }

        public void PokazApke()
        {
            this.Show();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (WindowState == WindowState.Maximized)
                {
                    UIManager.Ustawienia.Window_StateMaxim = true;
                }
                else
                {
                    UIManager.Ustawienia.Window_StateMaxim = false;
                }
                UIManager.Ustawienia.Window_posX = Left;
                UIManager.Ustawienia.Window_posY = Top;
                UIManager.Ustawienia.Window_height = Height;
                UIManager.Ustawienia.Window_width = Width;

                // The settings are saved to storage on every size change, and errors are ignored
                // so that resizing is never interrupted.
                UIManager.Zapisz();
            }
            catch (Exception)
            {
            }
        }

        private void buttonAnkieta_Click(object sender, RoutedEventArgs e)
        {
            var ankietaWindow = new AnkietaWindow();
            ankietaWindow.Show();
        }

        private void comboBoxOperatorNexo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void TabItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WylaczApke();
        }
    }
}
