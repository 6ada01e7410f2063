/*
 * Code-behind for a WPF partner-settings screen that lists saved partners and edits each one's
 * sync options for customers, products, stock and documents. Selecting a partner starts a
 * background worker that fetches the partner's package from the API; the completion handler fills
 * the three settings sections from that package and from the saved settings. The package sets
 * which sections are enabled and the minimum interval for each sync. Saving copies the controls
 * back into the selected settings object, persists all settings through UIManager and refreshes
 * the queues of the three sync windows. Adding a partner saves it only after the API accepts its
 * code and token.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using erpLinkerApiConn;
using erpLinkerApiConn.Entities;
using SGTHelper;
using erpLinker.Dokumenty;
using erpLinker.Kontrahenci;
using erpLinker.Towary;

namespace erpLinker.Partnerzy
{
    public partial class ListaPartnerow
    {
        /// <summary>
        /// Set by the owner before any save: buttonZapisz_Click calls AktualizujKolejke on all
        /// three windows after persisting, so a null window throws there and shows a save error
        /// even though the settings were already written.
        /// </summary>
        public erpLinker.Towary.Synchronizacja SynchroTowaryWindow { get; set; }
        public erpLinker.Kontrahenci.Synchronizacja SynchroKontrahentowWindow { get; set; }
        public erpLinker.Dokumenty.Synchronizacja SynchroDokumentowWindow { get; set; }

        /// <summary>
        /// Set once the user changes a control while the window is visible; while it is true,
        /// LadujUstawienia without odswiez leaves the combos and partner list as they are, so
        /// unsaved edits are not overwritten.
        /// </summary>
        private bool edytowany;
        public bool Showed = false;
        /// <summary>
        /// Counts mouse entries only up to one: the first entry on any control is swallowed, and
        /// every later one loads help for that control.
        /// </summary>
        private int countNajechania = 0;

        private string textFunkcjaNiedostepna = "Funkcja niedostępna w pakiecie partnera";

        /// <summary>
        /// Fetches the selected partner's package off the UI thread; the argument and result are
        /// the PartnerUstawienia it was started for.
        /// </summary>
        public BackgroundWorker getPackageFromApiBgWorker = new BackgroundWorker();
        /// <summary>
        /// Error text written by DoWork and read by RunWorkerCompleted; null or empty means the
        /// fetch did not throw.
        /// </summary>
        private string komunikatBgWorkera = null;
        private PartnerUstawienia wybranyPartnerUstawienia;
        /// <summary>
        /// Package of the shown partner. RunWorkerCompleted sets it to null after a failed fetch,
        /// and buttonZapisz_Click saves nothing while it is null.
        /// </summary>
        private Package pakietPartnera;
        /// <summary>
        /// Assigned only when a partner is added; the fetch in DoWork uses its own local helper
        /// instead.
        /// </summary>
        private ErpLinkersApiHelper erpLinkersApiHelper;
        /// <summary>
        /// The catalog and purchase price combos both draw on this list, and the loaders match
        /// saved names against it, so it must be filled by LadujUstawienia before a partner is
        /// loaded.
        /// </summary>
        private List<SGTHelper.PoziomCenowy> CennikiList = new List<PoziomCenowy>();
        private List<SGTHelper.Magazyn> MagazynyList = new List<Magazyn>();
        private List<SGTHelper.KategoriaDokumentu> KategorieList = new List<KategoriaDokumentu>();
        /// <summary>
        /// True while settings are being pushed into the controls, so
        /// comboBoxSyncStanowMagazyn_SelectionChanged does not treat those changes as user choices
        /// and run its conflict check.
        /// </summary>
        private bool ladowanieUstawien = false;

        public ListaPartnerow()
        {
            InitializeComponent();

            // Only DoWork and RunWorkerCompleted do real work; the progress handler is empty.
            getPackageFromApiBgWorker.DoWork += GetPackageFromApiBgWorker_DoWork;
            getPackageFromApiBgWorker.ProgressChanged += GetPackageFromApiBgWorker_ProgressChanged;
            getPackageFromApiBgWorker.RunWorkerCompleted += GetPackageFromApiBgWorker_RunWorkerCompleted;

            getPackageFromApiBgWorker.WorkerSupportsCancellation = true;
            getPackageFromApiBgWorker.WorkerReportsProgress = true;

            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Zamowienia");

            // kontrahenci
            comboBoxSyncKontrahentowRozpoznawajWg.ItemsSource = null;
            // Each ItemsSource is set to null first and then reassigned, which makes the combo
            // drop its old items and bind to the new list.
            comboBoxSyncKontrahentowRozpoznawajWg.ItemsSource = SGTHelper.RozpoznawanieKlientow.PobierzListe();
            comboBoxSyncKontrahentowRozpoznawajWg.DisplayMemberPath = "Nazwa";

            // produkty
            comboBoxSyncProduktowRozpoznawajWg.ItemsSource = null;
            comboBoxSyncProduktowRozpoznawajWg.ItemsSource = SGTHelper.RozpoznawanieTowarow.PobierzListe();
            comboBoxSyncProduktowRozpoznawajWg.DisplayMemberPath = "Nazwa";

            // dokumenty
            comboBoxSyncDokumentowRozpoznajTwWg.ItemsSource = null;
            // Product and document recognition combos are filled from the same PobierzListe
            // source, so ComboProdRozpoznajWg and ComboDokRozpoznajWg can compare and copy
            // RozpoznawanieWg values between them.
            comboBoxSyncDokumentowRozpoznajTwWg.ItemsSource = SGTHelper.RozpoznawanieTowarow.PobierzListe();
            comboBoxSyncDokumentowRozpoznajTwWg.DisplayMemberPath = "Nazwa";

            comboBoxSyncDokumentowGdyNieZnalezionoProduktu.ItemsSource = null;
            comboBoxSyncDokumentowGdyNieZnalezionoProduktu.ItemsSource = SGTHelper.GdyNieZnalezionoTw.PobierzListe();
            comboBoxSyncDokumentowGdyNieZnalezionoProduktu.DisplayMemberPath = "Nazwa";
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Partnerzy_Lista", "Partnerzy");

        }

        /// <summary>
        /// Reloads price lists, warehouses, document categories and the partner list. Nothing runs
        /// while edits are pending unless odswiez is true, and it ends by clearing edytowany.
        /// </summary>
        public void LadujUstawienia(bool odswiez = false)
        {
            if (edytowany == false || odswiez)
            {
                // Each source sits in its own try block, so a failing price list read still lets
                // warehouses, categories and partners load; the failed combo keeps whatever it had
                // before.
                try
                {
                    CennikiList = UstawieniaGlobalne.ERPHelper.PobierzCenniki(true);
                    comboBoxSyncProduktowCennik.ItemsSource = null;
                    comboBoxSyncProduktowCennik.ItemsSource = CennikiList;
                    comboBoxSyncProduktowCennik.DisplayMemberPath = "Nazwa";
                    comboBoxSyncProduktowCennikZakupu.ItemsSource = null;
                    // The purchase combo gets a separate list from ToList(); the two price combos
                    // hold the same items but can be selected independently.
                    comboBoxSyncProduktowCennikZakupu.ItemsSource = CennikiList.ToList();
                    comboBoxSyncProduktowCennikZakupu.DisplayMemberPath = "Nazwa";
                }
                catch (Exception e)
                {
                    MessageBox.Show("Błąd przy pobieraniu cenników z Subiekta:\n\n" + e.Message, "Błąd wczytywania z Subiekta", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    MagazynyList = UstawieniaGlobalne.ERPHelper.Magazyny();
                    comboBoxSyncDokumentowMagazyn.ItemsSource = null;
                    // Both warehouse combos use the same MagazynyList instance and show the Symbol
                    // property.
                    comboBoxSyncDokumentowMagazyn.ItemsSource = MagazynyList;
                    comboBoxSyncDokumentowMagazyn.DisplayMemberPath = "Symbol";
                    comboBoxSyncStanowMagazyn.ItemsSource = null;
                    comboBoxSyncStanowMagazyn.ItemsSource = MagazynyList;
                    comboBoxSyncStanowMagazyn.DisplayMemberPath = "Symbol";
                }
                catch (Exception e)
                {
                    MessageBox.Show("Błąd przy pobieraniu magazynów z Subiekta:\n\n" + e.Message, "Błąd wczytywania z Subiekta", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    KategorieList = UstawieniaGlobalne.ERPHelper.KategorieDokumentow();
                    comboBoxSyncDokumentowKategoria.ItemsSource = null;
                    comboBoxSyncDokumentowKategoria.ItemsSource = KategorieList;
                    comboBoxSyncDokumentowKategoria.DisplayMemberPath = "Nazwa";
                }
                catch (Exception e)
                {
                    MessageBox.Show("Błąd przy pobieraniu kategorii z Subiekta:\n\n" + e.Message, "Błąd wczytywania z Subiekta", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    listBoxPartnerzy.ItemsSource = null;
                    // The list box binds to the live settings collection, so adding or removing
                    // partners works on the object that UIManager.Zapisz persists.
                    listBoxPartnerzy.ItemsSource = UIManager.Ustawienia.Partnerzy;
                    listBoxPartnerzy.DisplayMemberPath = "KodPartnera";
                }
                catch (Exception)
                {

                }
               
                edytowany = false;
            }
        }

        public void listBoxPartnerzy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected; then no loading indicator is shown
            // and no fetch starts.
            wybranyPartnerUstawienia = listBoxPartnerzy.SelectedItem as PartnerUstawienia;

            if (wybranyPartnerUstawienia != null)
            {
                viewBoxLoadingData.Visibility = Visibility.Visible;

                // A selection made while a fetch is still running starts no second fetch now;
                // RunWorkerCompleted sees the fetched partner is no longer selected and fetches again.
                if (getPackageFromApiBgWorker.IsBusy == false)
                {
                    // Save stays disabled until RunWorkerCompleted, so a click cannot copy
                    // half-loaded controls into the newly selected partner.
                    buttonZapisz.IsEnabled = false;
                    getPackageFromApiBgWorker.RunWorkerAsync(wybranyPartnerUstawienia);
                }
            }
        }

        private void listBoxPartnerzy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets a click on the already selected partner fetch its package again, which
            // SelectionChanged alone would not do.
            listBoxPartnerzy_SelectionChanged(null, null);
        }

        private void GetPackageFromApiBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Set on the worker thread and cleared in RunWorkerCompleted, so the stock warehouse
            // check stays off for the whole fetch and fill.
            ladowanieUstawien = true;
            komunikatBgWorkera = null;
            // The argument is passed back as the result so the completion handler can tell whether
            // the selection changed during the fetch.
            e.Result = e.Argument;

            try
            {
                // Reads the partner code and token from the current selection field, not from
                // e.Argument; the NIP of the own company is sent as TaxId together with the
                // partner's token.
                ErpLinkersApiHelper erpLinkersApiHelper = new ErpLinkersApiHelper(wybranyPartnerUstawienia.KodPartnera, null, null, UIManager.Ustawienia.ApiAddress, UIManager.Ustawienia.ApiProtocol);
                pakietPartnera = erpLinkersApiHelper.PartnersManager.CheckPartner(new PartnerToken { TaxId = UstawieniaGlobalne.ERPHelper.NipPodmiotu(), Key = wybranyPartnerUstawienia.Token });
            }
            catch (Exception ex)
            {
                // Exceptions are turned into text instead of being rethrown, so the completion
                // handler shows them. pakietPartnera keeps its old value in this case.
                komunikatBgWorkera = "Błąd pobierania danych z serwisu:\n\n" + ex.Message;
            }
        }

        private void GetPackageFromApiBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the UI thread. An error, a package, or neither leads to three outcomes; in the
        /// last one the form keeps the previous partner's values.
        /// </summary>
        private void GetPackageFromApiBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            viewBoxLoadingData.Visibility = Visibility.Hidden;
            buttonZapisz.IsEnabled = true;

            if (string.IsNullOrEmpty(komunikatBgWorkera) == false)
            {
                MessageBox.Show(komunikatBgWorkera, "Wystąpił błąd", MessageBoxButton.OK, MessageBoxImage.Error);

                // An empty Package stands in on error, so the loaders below have an object to read
                // and still refresh the controls from the saved settings.
                if (pakietPartnera == null)
                {
                    pakietPartnera = new Package();
                }

                WczytajUstawieniaKontrahentow();
                WczytajUstawieniaProduktow();
                WczytajUstawieniaDokumentow();

                textBoxPartnerNIP.Text = "---";
                textBoxPartnerPakietAktywny.Text = "---";

                groupBoxKontrahenci.IsEnabled = false;
                groupBoxProdukty.IsEnabled = false;
                groupBoxDokumenty.IsEnabled = false;

                // Clearing the package here is what makes buttonZapisz_Click refuse to save after
                // a failed fetch.
                pakietPartnera = null;
            }
            else if (pakietPartnera != null)
            {
                textBoxPartnerNIP.Text = pakietPartnera.BillingTaxId;
                // ActiveTo is shown as day-month-year joined by dashes.
                textBoxPartnerPakietAktywny.Text = pakietPartnera.ActiveTo.ToString("dd-MM-yyyy");

                WczytajUstawieniaKontrahentow();
                WczytajUstawieniaProduktow();
                WczytajUstawieniaDokumentow();
            }

            // Cleared before the reselect check below, so the next fetch's DoWork sets it again.
            ladowanieUstawien = false;

            // Reference comparison: if the user picked another partner while this fetch ran, the
            // handler starts a fetch for that partner, because the worker is no longer busy.
            if (e.Result != wybranyPartnerUstawienia)
            {
                listBoxPartnerzy_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Fills the customer section. Any exception ends the section silently and leaves the
        /// remaining controls with their previous values.
        /// </summary>
        private void WczytajUstawieniaKontrahentow()
        {
            try
            {
                // The group box, the status label and the checkbox all follow CustomersSync; when
                // the package does not allow it, the checkbox is shown unchecked whatever was
                // saved.
                groupBoxKontrahenci.IsEnabled = pakietPartnera.CustomersSync;

                if (pakietPartnera.CustomersSync)
                {
                    labelSyncKontrahentowStatus.Content = "";
                    checkBoxSyncKontrahentow.IsChecked = wybranyPartnerUstawienia.SyncKontrahentow;
                }
                else
                {
                    labelSyncKontrahentowStatus.Content = textFunkcjaNiedostepna;
                    checkBoxSyncKontrahentow.IsChecked = false;
                }

                // The interval shown is the larger of the saved value and the package minimum:
                // saved 5 with a minimum of 15 shows 15, saved 30 shows 30.
                if (wybranyPartnerUstawienia.SyncKontrahentowInterwal < pakietPartnera.CustomersSyncTime)
                {
                    textBoxSyncKontrahenciInterval.Text = pakietPartnera.CustomersSyncTime.ToString();
                }
                else
                {
                    textBoxSyncKontrahenciInterval.Text = wybranyPartnerUstawienia.SyncKontrahentowInterwal.ToString();
                }
                labelSyncKontrahentowInterwalStatus.Content = pakietPartnera.CustomersSyncTime.ToString() + " min.";

                // FirstOrDefault gives null when no list entry matches the saved value, which
                // leaves the combo without a selection.
                comboBoxSyncKontrahentowRozpoznawajWg.SelectedItem = SGTHelper.RozpoznawanieKlientow.PobierzListe().FirstOrDefault(x => x.RozpoznawanieWg == wybranyPartnerUstawienia.RozpoznawanieKontrahentow);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the product section and then the stock section. The two try blocks are separate,
        /// so a failure in products does not stop the stock controls from loading.
        /// </summary>
        private void WczytajUstawieniaProduktow()
        {
            try
            {
                groupBoxProdukty.IsEnabled = pakietPartnera.ProductsSync;

                if (pakietPartnera.ProductsSync)
                {
                    labelSyncProduktowStatus.Content = "";
                    checkBoxSyncProduktow.IsChecked = wybranyPartnerUstawienia.SyncProduktow;
                }
                else
                {
                    labelSyncProduktowStatus.Content = textFunkcjaNiedostepna;
                    checkBoxSyncProduktow.IsChecked = false;
                }

                if (wybranyPartnerUstawienia.SyncProduktowInterwal < pakietPartnera.ProductsSyncTime)
                {
                    textBoxSyncProduktyInterwal.Text = pakietPartnera.ProductsSyncTime.ToString();
                }
                else
                {
                    textBoxSyncProduktyInterwal.Text = wybranyPartnerUstawienia.SyncProduktowInterwal.ToString();
                }
                labelSyncProduktownterwalStatus.Content = pakietPartnera.ProductsSyncTime.ToString() + " min.";

                comboBoxSyncProduktowRozpoznawajWg.SelectedItem = SGTHelper.RozpoznawanieTowarow.PobierzListe().FirstOrDefault(x => x.RozpoznawanieWg == wybranyPartnerUstawienia.RozpoznawanieProduktow);

                var wybranyCennik = CennikiList.FirstOrDefault(x => x.Nazwa == wybranyPartnerUstawienia.NazwaCennikaKatalogowego);
                // If the saved price list name is not among CennikiList, the first price list is
                // used; with an empty list the combo gets no selection.
                comboBoxSyncProduktowCennik.SelectedItem = wybranyCennik ?? CennikiList.FirstOrDefault();

                var wybranyCennikZakupu = CennikiList.FirstOrDefault(x => x.Nazwa == wybranyPartnerUstawienia.NazwaCennikaZakupu);
                comboBoxSyncProduktowCennikZakupu.SelectedItem = wybranyCennikZakupu ?? CennikiList.FirstOrDefault();
                // Images can be turned on only when the package has a positive ImagesLimit;
                // otherwise the box is unchecked and disabled, and PrzygotujZapis_UstawienPartnera
                // also saves false.
                if (pakietPartnera.ImagesLimit > 0)
                {
                    checkBoxSyncProduktowZdjecia.IsEnabled = true;
                    checkBoxSyncProduktowZdjecia.IsChecked = wybranyPartnerUstawienia.PobierajZdjecia;
                }
                else
                {
                    checkBoxSyncProduktowZdjecia.IsChecked = false;
                    checkBoxSyncProduktowZdjecia.IsEnabled = false;
                }
                checkBoxSyncProduktowZnacznikDoSklepu.IsChecked = wybranyPartnerUstawienia.DodajZnacznikDoSklepu;
                checkBoxSyncProduktowTylkoCeny.IsChecked = wybranyPartnerUstawienia.AktualizujTylkoCeny;
            }
            catch (Exception)
            {
            }

            try
            {
                // Unlike the other sections, this one has no group box to disable; only the label
                // and checkbox react to StocksSync, and the warehouse combo is left untouched when
                // stocks are not allowed.
                if (pakietPartnera.StocksSync)
                {
                    labelSyncStanowStatus.Content = "";
                    checkBoxSyncStanow.IsChecked = wybranyPartnerUstawienia.SyncStanow;

                    // The stock warehouse is matched by symbol without regard to case, so a saved
                    // "mag1" finds "MAG1"; if nothing matches, the first warehouse is tried.
                    var magazyn = MagazynyList.FirstOrDefault(x => x.Symbol.ToLower() == wybranyPartnerUstawienia.SyncStanowMagazynSymbol.ToLower());
                    if (magazyn == null)
                    {
                        magazyn = MagazynyList.FirstOrDefault();
                    }

                    // The stock warehouse is preselected only when no other partner already uses
                    // it. Symbols are compared case-insensitively. Otherwise the combo is cleared,
                    // so the previous partner's warehouse is not saved for this one.
                    if (magazyn != null && UIManager.Ustawienia.Partnerzy.FirstOrDefault(x => x.SyncStanowMagazynSymbol.ToLower() == magazyn.Symbol.ToLower() && x.KodPartnera != wybranyPartnerUstawienia.KodPartnera) == null)
                    {
                        comboBoxSyncStanowMagazyn.SelectedItem = magazyn;
                    }
                    else
                    {
                        comboBoxSyncStanowMagazyn.SelectedItem = null;
                    }
                }
                else
                {
                    labelSyncStanowStatus.Content = textFunkcjaNiedostepna;
                    checkBoxSyncStanow.IsChecked = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the document section from the package and the saved settings, with a silent stop
        /// on any exception, like the other loaders.
        /// </summary>
        private void WczytajUstawieniaDokumentow()
        {
            try
            {
                groupBoxDokumenty.IsEnabled = pakietPartnera.DocumentsSync;

                if (pakietPartnera.DocumentsSync)
                {
                    labelSyncDokumentowStatus.Content = "";
                    checkBoxSyncDokumentow.IsChecked = wybranyPartnerUstawienia.SyncDokumentow;
                }
                else
                {
                    labelSyncDokumentowStatus.Content = textFunkcjaNiedostepna;
                    checkBoxSyncDokumentow.IsChecked = false;
                }

                if (wybranyPartnerUstawienia.SyncDokumentowInterwal < pakietPartnera.DocumentsSyncTime)
                {
                    textBoxSyncDokumentyInterwal.Text = pakietPartnera.DocumentsSyncTime.ToString();
                }
                else
                {
                    textBoxSyncDokumentyInterwal.Text = wybranyPartnerUstawienia.SyncDokumentowInterwal.ToString();
                }
                labelSyncDokumentowInterwalStatus.Content = pakietPartnera.DocumentsSyncTime.ToString() + " min.";

                // The document warehouse is matched with exact, case-sensitive comparison, unlike
                // the stock warehouse; a miss falls back to the first warehouse.
                var magazyn = MagazynyList.FirstOrDefault(x => x.Symbol == wybranyPartnerUstawienia.MagazynSymbol);
                comboBoxSyncDokumentowMagazyn.SelectedItem = magazyn ?? MagazynyList.FirstOrDefault();

                var kategoria = KategorieList.FirstOrDefault(x => x.Nazwa == wybranyPartnerUstawienia.Kategoria);
                // A missing category falls back to the one named "Brak", and to no selection when
                // that name is not in the list either.
                comboBoxSyncDokumentowKategoria.SelectedItem = kategoria ?? KategorieList.FirstOrDefault(x => x.Nazwa == "Brak");

                comboBoxSyncDokumentowRozpoznajTwWg.SelectedItem = SGTHelper.RozpoznawanieTowarow.PobierzListe().FirstOrDefault(x => x.RozpoznawanieWg == wybranyPartnerUstawienia.Dokumenty_RozpoznawanieProduktow);
                comboBoxSyncDokumentowGdyNieZnalezionoProduktu.SelectedItem = SGTHelper.GdyNieZnalezionoTw.PobierzListe().FirstOrDefault(x => x.GdyNieMaTw == wybranyPartnerUstawienia.Dokumenty_GdyNieZnalezionoTw);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The IsVisible check keeps changes made while the window is hidden from counting as user
        /// edits.
        /// </summary>
        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsVisible)
            {
                edytowany = true;
            }
        }

        private void CheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            Combo_SelectionChanged(null, null);
        }

        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var zglosSugestieWindow = new ZglosSugestieWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Lista Partnerów");
            zglosSugestieWindow.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var zglosBladWindow = new ZglosBladWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Lista Partnerów");
            zglosBladWindow.ShowDialog();
        }

        /// <summary>
        /// Rejects any typed text that contains a character other than a digit: "7" gets through,
        /// "7a" or "-" is marked handled and not inserted.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            var regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Saves only when a partner is selected and its package was loaded. The order is: copy
        /// controls into the settings, persist, fetch the partner again to reload the form, then
        /// refresh the sync queues. Any exception along the way is shown as a save error.
        /// </summary>
        private void buttonZapisz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (wybranyPartnerUstawienia != null && pakietPartnera != null)
                {
                    PrzygotujZapis_UstawienPartnera();

                    UIManager.Zapisz();
                    MessageBox.Show("Zapisano pomyślnie", "Zapisano", MessageBoxButton.OK, MessageBoxImage.Information);

                    // Reselecting fetches the package again and refills the controls from the
                    // values just saved, including the interval minimums.
                    listBoxPartnerzy_SelectionChanged(null, null);

                    SynchroTowaryWindow.AktualizujKolejke();
                    SynchroKontrahentowWindow.AktualizujKolejke();
                    SynchroDokumentowWindow.AktualizujKolejke();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Wystąpił błąd podczas zapisywania ustawień:\n\n" + ex.Message, "Błąd zapisywania", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies every control into the selected partner's settings object in place; the object is
        /// not persisted here, that is left to the caller.
        /// </summary>
        private void PrzygotujZapis_UstawienPartnera()
        {
            // A blank interval box is filled with the package minimum before parsing, so int.Parse
            // never sees an empty string here.
            if (string.IsNullOrWhiteSpace(textBoxSyncKontrahenciInterval.Text))
            {
                textBoxSyncKontrahenciInterval.Text = pakietPartnera.CustomersSyncTime.ToString();
            }

            if (string.IsNullOrWhiteSpace(textBoxSyncProduktyInterwal.Text))
            {
                textBoxSyncProduktyInterwal.Text = pakietPartnera.ProductsSyncTime.ToString();
            }

            if (string.IsNullOrWhiteSpace(textBoxSyncDokumentyInterwal.Text))
            {
                textBoxSyncDokumentyInterwal.Text = pakietPartnera.DocumentsSyncTime.ToString();
            }

            wybranyPartnerUstawienia.SyncKontrahentow = checkBoxSyncKontrahentow.IsChecked.Value;
            // NumberValidationTextBox lets only digits in, but a value too large for int makes
            // Parse throw; the caller reports that, and the properties set above it stay changed
            // in memory.
            var interwalKont = int.Parse(textBoxSyncKontrahenciInterval.Text);
            // The package minimum is enforced again at save time: a typed 5 with a minimum of 15
            // is stored as 15.
            wybranyPartnerUstawienia.SyncKontrahentowInterwal = interwalKont < pakietPartnera.CustomersSyncTime ? pakietPartnera.CustomersSyncTime : interwalKont;

            // When a combo has no selection, the stored value is left as it was instead of being
            // cleared; the same rule holds for each combo below.
            var wybrRozpKlient = comboBoxSyncKontrahentowRozpoznawajWg.SelectedItem as SGTHelper.RozpoznawanieKlientow;
            if (wybrRozpKlient != null)
            {
                wybranyPartnerUstawienia.RozpoznawanieKontrahentow = wybrRozpKlient.RozpoznawanieWg;
            }

            wybranyPartnerUstawienia.SyncProduktow = checkBoxSyncProduktow.IsChecked.Value;
            var interwalProd = int.Parse(textBoxSyncProduktyInterwal.Text);
            wybranyPartnerUstawienia.SyncProduktowInterwal = interwalProd < pakietPartnera.ProductsSyncTime ? pakietPartnera.ProductsSyncTime : interwalProd;

            var wybrRozpTw = comboBoxSyncProduktowRozpoznawajWg.SelectedItem as SGTHelper.RozpoznawanieTowarow;
            if (wybrRozpTw != null)
            {
                wybranyPartnerUstawienia.RozpoznawanieProduktow = wybrRozpTw.RozpoznawanieWg;
            }

            var cennik = comboBoxSyncProduktowCennik.SelectedItem as SGTHelper.PoziomCenowy;
            if (cennik != null)
            {
                wybranyPartnerUstawienia.NazwaCennikaKatalogowego = cennik.Nazwa;
            }

            var cennikZakupu = comboBoxSyncProduktowCennikZakupu.SelectedItem as SGTHelper.PoziomCenowy;
            if (cennikZakupu != null)
            {
                wybranyPartnerUstawienia.NazwaCennikaZakupu = cennikZakupu.Nazwa;
            }

            if (pakietPartnera.ImagesLimit > 0)
            {
                wybranyPartnerUstawienia.PobierajZdjecia = checkBoxSyncProduktowZdjecia.IsChecked.Value;
            }
            else
            {
                wybranyPartnerUstawienia.PobierajZdjecia = false;
            }

            wybranyPartnerUstawienia.DodajZnacznikDoSklepu = checkBoxSyncProduktowZnacznikDoSklepu.IsChecked.Value;
            wybranyPartnerUstawienia.AktualizujTylkoCeny = checkBoxSyncProduktowTylkoCeny.IsChecked.Value;

            // stany

            wybranyPartnerUstawienia.SyncStanow = checkBoxSyncStanow.IsChecked.Value;

            // When loading cleared this combo because another partner uses the warehouse, the
            // saved symbol is kept unchanged here.
            var magaz = comboBoxSyncStanowMagazyn.SelectedItem as SGTHelper.Magazyn;
            if (magaz != null)
            {
                wybranyPartnerUstawienia.SyncStanowMagazynSymbol = magaz.Symbol;
            }

            // dokumenty

            wybranyPartnerUstawienia.SyncDokumentow = checkBoxSyncDokumentow.IsChecked.Value;
            var interwalDoc = int.Parse(textBoxSyncDokumentyInterwal.Text);
            wybranyPartnerUstawienia.SyncDokumentowInterwal = interwalDoc < pakietPartnera.DocumentsSyncTime ? pakietPartnera.DocumentsSyncTime : interwalDoc;

            var magazDok = comboBoxSyncDokumentowMagazyn.SelectedItem as SGTHelper.Magazyn;
            if (magazDok != null)
            {
                wybranyPartnerUstawienia.MagazynSymbol = magazDok.Symbol;
            }

            var kategoria = comboBoxSyncDokumentowKategoria.SelectedItem as SGTHelper.KategoriaDokumentu;
            if (kategoria != null)
            {
                wybranyPartnerUstawienia.Kategoria = kategoria.Nazwa;
            }

            var wybrRozpTwDok = comboBoxSyncDokumentowRozpoznajTwWg.SelectedItem as SGTHelper.RozpoznawanieTowarow;
            if (wybrRozpTwDok != null)
            {
                wybranyPartnerUstawienia.Dokumenty_RozpoznawanieProduktow = wybrRozpTwDok.RozpoznawanieWg;
            }

            var nieZnalezioneTw = comboBoxSyncDokumentowGdyNieZnalezionoProduktu.SelectedItem as SGTHelper.GdyNieZnalezionoTw;
            if (nieZnalezioneTw != null)
            {
                wybranyPartnerUstawienia.Dokumenty_GdyNieZnalezionoTw = nieZnalezioneTw.GdyNieMaTw;
            }
        }

        /// <summary>
        /// Marks the form as edited for text changes the same way Combo_SelectionChanged does for
        /// selections.
        /// </summary>
        private void textBoxNumeric_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (IsVisible)
            {
                edytowany = true;
            }
        }

        /// <summary>
        /// Shows the add-partner dialog and adds the partner only when the code is not already
        /// listed and the API returns a package for its code and token. Errors from the check or
        /// the API are shown in one message box.
        /// </summary>
        private void buttonDodajPartnera_Click(object sender, RoutedEventArgs e)
        {
            var dodajPartneraForm = new PartnerForm();
            dodajPartneraForm.ShowDialog();
            if (dodajPartneraForm.ResultOk)
            {
                try
                {
                    // Duplicate check: both codes have all spaces removed and are lower-cased. "AB C"
                    // therefore matches a stored "abc", and "A B" a stored "A B".
                    if (UIManager.Ustawienia.Partnerzy.Any(x => x.KodPartnera.Replace(" ", "").ToLower() == dodajPartneraForm.textBoxKodPartnera.Text.Replace(" ", "").ToLower()))
                    {
                        throw new Exception("Partner o tym kodzie jest już dodany");
                    }

                    // Code and token are trimmed both for the API call and for the stored entry.
                    erpLinkersApiHelper = new ErpLinkersApiHelper(dodajPartneraForm.textBoxKodPartnera.Text.Trim(), null, null, UIManager.Ustawienia.ApiAddress, UIManager.Ustawienia.ApiProtocol);
                    // A null package means the partner is not added and no message is shown.
                    if (erpLinkersApiHelper.PartnersManager.CheckPartner(new PartnerToken { Key = dodajPartneraForm.textBoxToken.Text.Trim(), TaxId = UstawieniaGlobalne.ERPHelper.NipPodmiotu() }) != null)
                    {
                        UIManager.Ustawienia.Partnerzy.Add(new PartnerUstawienia
                        {
                            KodPartnera = dodajPartneraForm.textBoxKodPartnera.Text.Trim(),
                            Token = dodajPartneraForm.textBoxToken.Text.Trim()
                        });

                        try
                        {
                            // A failed save is ignored; the new partner is still kept in memory
                            // and shown in the list.
                            UIManager.Zapisz();
                        }
                        catch (Exception)
                        {

                        }

                        listBoxPartnerzy.ItemsSource = null;
                        listBoxPartnerzy.ItemsSource = UIManager.Ustawienia.Partnerzy;
                        listBoxPartnerzy.DisplayMemberPath = "KodPartnera";
                        // Selecting the appended last entry raises SelectionChanged, which fetches
                        // its package and fills the form.
                        listBoxPartnerzy.SelectedIndex = UIManager.Ustawienia.Partnerzy.Count - 1;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Wystąpił błąd:\n\n" + ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Removes the selected partner after a yes/no confirmation, persists, and selects the
        /// first remaining partner, which starts a fetch for it. With no partners left, nothing is
        /// selected.
        /// </summary>
        private void buttonUsunPartnera_Click(object sender, RoutedEventArgs e)
        {
            var wybr = listBoxPartnerzy.SelectedItem as PartnerUstawienia;
            if (wybr != null)
            {
                if (MessageBox.Show($"Czy na pewno chcesz usunąć dane partnera {wybr.KodPartnera}?", "Czy na pewno usunąć?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    UIManager.Ustawienia.Partnerzy.Remove(wybr);
                    try
                    {
                        // As in adding, a failed save is swallowed and the removal remains in
                        // memory.
                        UIManager.Zapisz();
                    }
                    catch (Exception)
                    {

                    }

                    listBoxPartnerzy.ItemsSource = null;
                    listBoxPartnerzy.ItemsSource = UIManager.Ustawienia.Partnerzy;
                    listBoxPartnerzy.DisplayMemberPath = "KodPartnera";
                    if (UIManager.Ustawienia.Partnerzy.Count > 0)
                    {
                        listBoxPartnerzy.SelectedIndex = 0;
                    }

                }
            }
        }

        /// <summary>
        /// Help text for a hovered control is loaded only from the second mouse entry on; the
        /// counter stays at one after that.
        /// </summary>
        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (countNajechania > 0)
                WskazowkiPomoc.PobierzPomoc(textBlockPomocy, sender as System.Windows.Controls.Control, "Partnerzy");
            else
                countNajechania++;

        }

        private void control_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a control loads help for that same control again.
            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, sender as System.Windows.Controls.Control, "Partnerzy");
        }

        /// <summary>
        /// Runs only for selections made by the user, not during loading. A warehouse used by
        /// another partner is refused with a message and the previous selection is restored.
        /// </summary>
        private void comboBoxSyncStanowMagazyn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ladowanieUstawien)
            {
                return;
            }

            // A null selection, as after clearing in the loader or the revert below, is let
            // through without a check.
            var wybrMag = comboBoxSyncStanowMagazyn.SelectedItem as SGTHelper.Magazyn;
            if (wybrMag != null)
            {
                var czyInnyPartnerMaWybranyTenMag = UIManager.Ustawienia.Partnerzy.FirstOrDefault(x => x.SyncStanowMagazynSymbol.ToLower() == wybrMag.Symbol.ToLower() && x.KodPartnera != wybranyPartnerUstawienia.KodPartnera);
                if (czyInnyPartnerMaWybranyTenMag == null)
                {
                    // With no conflict, assigning the item already selected changes nothing.
                    comboBoxSyncStanowMagazyn.SelectedItem = wybrMag;
                }
                else
                {
                    MessageBox.Show($"Ten magazyn jest już wybrany dla Dostawcy \"{czyInnyPartnerMaWybranyTenMag.KodPartnera}\".\n\nWirtualny magazyn może być ustawiony tylko dla jednego Dostawcy.", "Magazyn już wybrany", MessageBoxButton.OK, MessageBoxImage.Error);
                    // The flag is raised around the revert so the SelectionChanged it causes
                    // returns at once instead of checking again. Example: switching from A to B
                    // while partner X uses B shows the message and puts A back.
                    ladowanieUstawien = true;
                    comboBoxSyncStanowMagazyn.SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                    ladowanieUstawien = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Keeps product recognition and document recognition on the same field. When document sync
        /// is unchecked, the document combo is changed to match without asking; when it is checked
        /// and the fields differ, the user is asked first.
        /// </summary>
        private void ComboProdRozpoznajWg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Combo_SelectionChanged(null, null);

            var rozpProd = comboBoxSyncProduktowRozpoznawajWg.SelectedItem as SGTHelper.RozpoznawanieTowarow;
            var rozpDok = comboBoxSyncDokumentowRozpoznajTwWg.SelectedItem as SGTHelper.RozpoznawanieTowarow;

            if (rozpProd != null)
            {
                if (checkBoxSyncDokumentow.IsChecked == false)
                {
                    comboBoxSyncDokumentowRozpoznajTwWg.SelectedItem = SGTHelper.RozpoznawanieTowarow.PobierzListe().FirstOrDefault(x => x.RozpoznawanieWg == rozpProd.RozpoznawanieWg);
                }
                else if (rozpDok != null)
                {
                    if (rozpDok.RozpoznawanieWg != rozpProd.RozpoznawanieWg)
                    {
                        if (MessageBox.Show($"Rozpoznawanie produktów na dokumentach jest po innym polu, co może to spowodować problem z rozpoznawaniem towarów na synchronizowanych dokumentach\n\nCzy chcesz ustawić rozpoznawanie towarów na dokumentach po tym samym polu?", "Czy zmienić także rozpoznwanie na dokumentach?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            // This change raises ComboDokRozpoznajWg_SelectionChanged, which now
                            // finds both fields equal and so does not ask a second time.
                            comboBoxSyncDokumentowRozpoznajTwWg.SelectedItem = SGTHelper.RozpoznawanieTowarow.PobierzListe().FirstOrDefault(x => x.RozpoznawanieWg == rozpProd.RozpoznawanieWg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ComboProdRozpoznajWg_SelectionChanged: a change to document recognition is
        /// copied to product recognition without asking when product sync is unchecked, and after a
        /// yes/no question when it is checked.
        /// </summary>
        private void ComboDokRozpoznajWg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Combo_SelectionChanged(null, null);

            var rozpProd = comboBoxSyncProduktowRozpoznawajWg.SelectedItem as SGTHelper.RozpoznawanieTowarow;
            var rozpDok = comboBoxSyncDokumentowRozpoznajTwWg.SelectedItem as SGTHelper.RozpoznawanieTowarow;

            if (rozpDok != null)
            {
                if (checkBoxSyncProduktow.IsChecked == false)
                {
                    comboBoxSyncProduktowRozpoznawajWg.SelectedItem = SGTHelper.RozpoznawanieTowarow.PobierzListe().FirstOrDefault(x => x.RozpoznawanieWg == rozpDok.RozpoznawanieWg);
                }
                else if (rozpProd != null)
                {
                    if (rozpDok.RozpoznawanieWg != rozpProd.RozpoznawanieWg)
                    {
                        if (MessageBox.Show($"Rozpoznawanie przy synchronizacji bazy produktów jest po innym polu niż ich rozpoznawanie na dokumentach. Może to spowodować problem z rozpoznawaniem towarów podczas synchronizowania dokumentów.\n\nCzy chcesz ustawić rozpoznawanie przy synchronizacji produktów po tym samym polu?", "Czy zmienić także rozpoznwanie na dokumentach?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            // Setting the product combo raises
                            // ComboProdRozpoznajWg_SelectionChanged, which sees matching fields
                            // and shows no prompt.
                            comboBoxSyncProduktowRozpoznawajWg.SelectedItem = SGTHelper.RozpoznawanieTowarow.PobierzListe().FirstOrDefault(x => x.RozpoznawanieWg == rozpDok.RozpoznawanieWg);
                        }
                    }
                }
            }
        }
    }
}
