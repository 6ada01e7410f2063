/*
 * Pulls customer records page by page from each configured partner's API and adds or updates them
 * in the ERP through UstawieniaGlobalne.ERPHelper.Klienci. A one-second timer counts to 60 and
 * then starts a background worker if it is idle. Each worker pass takes one partner from the
 * shared queue UstawieniaGlobalne.KolejkaKontrahenci, converts and writes that partner's
 * customers, and posts log messages and percentages back to the controls. AktualizujKolejke
 * rebuilds that queue from the settings and restarts the timer after the stop button has halted
 * it. A progress value of -2 tells the UI handler to redraw the queue list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SGTHelper.PreEncjeERP;
using erpLinkerApiConn;
using System.Windows.Input;
using erpLinkerApiConn.Entities;
using System.Windows.Media;
using System.Timers;

namespace erpLinker.Kontrahenci
{
    /// <summary>
    /// Interaction logic for Synchronizacja.xaml
    /// </summary>
    public partial class Synchronizacja : UserControl
    {
        /// <summary>
        /// Seconds counted by the tick handler since the last check; it resets to 0 on the tick
        /// that requests a pass. A pass that ends through its loop or its outer catch sets it to
        /// 59, so the next check comes two ticks later instead of a full minute. The early return
        /// when no partner is due leaves it alone, so that case waits the whole minute.
        /// </summary>
        public int timer_Sekund;
        /// <summary>
        /// Only one pass runs at a time, because every RunWorkerAsync call is guarded by IsBusy.
        /// </summary>
        BackgroundWorker khSyncBgWorker = new BackgroundWorker();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed reaches the
        /// worker and the label only through Dispatcher.BeginInvoke.
        /// </summary>
        public Timer timer = new Timer(1000); // sekundowy zegar
        /// <summary>
        /// Idx counts the customers reached in the current pass and Suma holds the total the
        /// service announced. Both are written by the worker and read by ProgressChanged for the
        /// "Pobrano" label. Their values survive after a pass ends.
        /// </summary>
        int Idx;
        int Suma;

        public Synchronizacja()
        {
            InitializeComponent();
            khSyncBgWorker.DoWork += khSyncBgWorker_DoWork;
            khSyncBgWorker.ProgressChanged += khSyncBgWorker_ProgressChanged;
            khSyncBgWorker.RunWorkerCompleted += khSyncBgWorker_RunWorkerCompleted;
            // CancelAsync throws unless WorkerSupportsCancellation is set, and ReportProgress
            // throws unless WorkerReportsProgress is set; both calls are used by this control.
            khSyncBgWorker.WorkerSupportsCancellation = true;
            khSyncBgWorker.WorkerReportsProgress = true;

            timer.Elapsed += Timer_Elapsed;
            // Ticks start as soon as the control is built, so the countdown runs before
            // AktualizujKolejke is ever called.
            timer.Start();

            WskazowkiPomoc.PobierzPomoc(this.textBlockPomocy, "Synchronizacja", "Kontrahenci");
        }

        /// <summary>
        /// Rebuilds the queue from the partners whose SyncKontrahentow flag is set, restarts the
        /// timer and starts a pass if the worker is idle.
        /// </summary>
        public void AktualizujKolejke()
        {
            if (khSyncBgWorker.IsBusy)
            {
                // CancelAsync only asks the pass to stop. If that pass is still running when the
                // IsBusy check below is reached, no pass starts here, and a later timer check
                // works on the new queue.
                khSyncBgWorker.CancelAsync();
            }

            // The queue is replaced with a fresh list, so every partner comes back as never
            // synchronized and is taken again in the order it was added. The list is filled aside
            // and then published whole, so the worker never sees it half filled.
            List<SyncElementKolejki> kolejka = new List<SyncElementKolejki>();
            try
            {
                // dodanie elementow do kolejki
                foreach (PartnerUstawienia p in UIManager.Ustawienia.Partnerzy.Where(x => x.SyncKontrahentow).ToList())
                {
                    kolejka.Add(new SyncElementKolejki()
                    {
                        CzyBylBladPolaczeniaAPI = false,
                        CzyPracuje = false,
                        DataDodaniaDoKolejki = DateTime.Now,
                        DataOstatniejOperacji = null,
                        PartnerUstawienia = p
                    });
                }
                UstawieniaGlobalne.KolejkaKontrahenci = kolejka;
                UstawieniaGlobalne.ERPHelper.Klienci.Worker = khSyncBgWorker;
                // Resumes the checks after "Wstrzymaj wszystkie".
                timer.Start();
                if (!khSyncBgWorker.IsBusy)
                {
                    khSyncBgWorker.RunWorkerAsync();
                }

                // Setting ItemsSource to null first forces the ListBox to rebind, because
                // PobierzStatusyDlaListBox returns a new plain List snapshot that raises no change
                // notifications.
                this.listBoxKolejka.ItemsSource = null;
                this.listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
            }
            catch (Exception ex)
            {
                // Failures are only logged. If the failure comes before the assignment to
                // KolejkaKontrahenci, the old queue stays in place.
                FunkcjeUI.DodajLogListBox(this.listBoxLogi, new WiadomoscLoga("Błąd podczas aktualizacji kolejki: " + ex.Message, ERodzajInfo.Blad));
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            int sumaSekund = 60;
            // With sumaSekund fixed at 60, a pass is requested on the tick that finds the counter
            // at 60 or more. The counter resets even if the worker turns out to be busy, so a long
            // pass just skips that check.
            if (sumaSekund > 0 && sumaSekund <= timer_Sekund)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (khSyncBgWorker.IsBusy == false)
                        khSyncBgWorker.RunWorkerAsync();
                }));
                timer_Sekund = 0;
            }
            else
            {
                timer_Sekund++;
                // Example: the counter goes from 0 to 1, leaving 59 s, which is shown as "00m
                // 59s". When it reaches 60 the label shows "00m 00s", and the next tick requests
                // the pass.
                TimeSpan time = TimeSpan.FromSeconds(sumaSekund - timer_Sekund);
                string oczekiwanie = string.Format("{0:D2}m {1:D2}s",
                                time.Minutes, time.Seconds);
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.labelOpisPrac.Content = "Sprawdzanie następnych synchronizacji za: " + oczekiwanie;
                }));

            }
        }

        public void buttonPobierz_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the worker thread and handles at most one partner per pass. Any failure outside
        /// the per-customer loop ends the pass in the outer catch.
        /// </summary>
        public void khSyncBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Szukanie pierwszego partnera do synchronizacji...", ERodzajInfo.Sync));
            SyncElementKolejki elKol = null;
            ErpLinkersApiHelper apiHelper = null;
            try
            {
                elKol = WyliczPierwszyDoSynchronizacji();
                if (elKol == null)
                {
                    khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Aktualnie brak elementow do synchronizacji. Następne sprawdzenie za 60 sekund.", ERodzajInfo.StartSynchro));
                    return;
                }
                // -2 lies outside the 0–100 range that ProgressChanged applies to the bar, so it
                // only triggers a redraw of the queue list.
                khSyncBgWorker.ReportProgress(-2, new WiadomoscLoga("Próba synchronizacji z " + elKol.PartnerUstawienia.KodPartnera, ERodzajInfo.StartSynchro));
                elKol.CzyPracuje = true;
                // The timestamp is set when the attempt starts, so a partner whose pass fails also
                // waits its full interval before it is chosen again.
                elKol.DataOstatniejOperacji = DateTime.Now;

                // The token pairs the ERP entity's own NIP with the partner's key taken from its
                // settings.
                PartnerToken parTok = new PartnerToken { TaxId = UstawieniaGlobalne.ERPHelper.NipPodmiotu(), Key = elKol.PartnerUstawienia.Token };

                // pobranie podstawowych informacji
                try
                {
                    khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Pobieram informacje o pakiecie partnera", ERodzajInfo.Sync));
                    apiHelper = new ErpLinkersApiHelper(elKol.PartnerUstawienia.KodPartnera, null, null, UIManager.Ustawienia.ApiAddress, UIManager.Ustawienia.ApiProtocol);
                    // CheckPartner acts as the connection probe. Its failure marks the partner
                    // with an API error, which shows red in the list, and aborts the pass. A later
                    // successful probe clears the flag.
                    apiHelper.PartnersManager.CheckPartner(parTok);
                    elKol.CzyBylBladPolaczeniaAPI = false;
                }
                catch (Exception ex)
                {
                    elKol.CzyBylBladPolaczeniaAPI = true;
                    throw new Exception("Błąd pobierania danych z serwisu partnera: " + ex.Message);
                }
                ListInfo li = apiHelper.CustomersManager.GetListInfo(parTok);
                if (li == null)
                {
                    throw new Exception("Informacja o liście kontrahentów zwrócona przez serwis jest pusta");
                }

                // pobranie kontrahentów
                try
                {
                    // Idx is incremented for every customer reached, including ones that fail or
                    // are cut off by cancellation. The percentage therefore only reaches 100 when
                    // the pages deliver ListSize customers.
                    Suma = li.ListSize;
                    Idx = 0;
                    khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Kontrahentów do synchronizacji: " + li.ListSize.ToString(), ERodzajInfo.Sync));
                    // Pages are numbered from 1. Cancellation is checked before each page and
                    // before each customer. The inner break leaves only the page loop, and the
                    // outer check ends the pass at the next page.
                    for (int i = 1; i <= li.Pages; i++)
                    {
                        if (khSyncBgWorker.CancellationPending)
                        { break; }
                        List<Customer> pageCustomers = apiHelper.CustomersManager.GetList(i, parTok);
                        for (int j = 0; j < pageCustomers.Count; j++)
                        {
                            Idx++;
                            if (khSyncBgWorker.CancellationPending)
                            { break; }
                            try
                            {
                                PreKlient preKlient = Konwertuj(pageCustomers[j]);
                                // A positive id means a customer was matched using the partner's
                                // recognition setting, and that record is updated. Otherwise the
                                // customer is added, and a non-positive id from Dodaj is logged as
                                // a failure without throwing.
                                int khId = UstawieniaGlobalne.ERPHelper.Klienci.CzyIstnieje(preKlient, elKol.PartnerUstawienia.RozpoznawanieKontrahentow);
                                if (khId > 0)
                                {
                                    UstawieniaGlobalne.ERPHelper.Klienci.Aktualizuj(khId, preKlient, false);
                                    khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Zaktualizowano kontrahenta " + preKlient.Symbol + " " + preKlient.Nazwa, ERodzajInfo.Sukces));
                                }
                                else
                                {
                                    khId = UstawieniaGlobalne.ERPHelper.Klienci.Dodaj(preKlient,false);
                                    if (khId > 0)
                                    {
                                        khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Dodano kontrahenta " + preKlient.Symbol + " " + preKlient.Nazwa, ERodzajInfo.Sukces));
                                    }
                                    else
                                    {
                                        khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie udało się dodać kontrahenta " + preKlient.Symbol + " " + preKlient.Nazwa, ERodzajInfo.Blad));
                                    }
                                }
                                GC.Collect();
                            }
                            catch (Exception ex)
                            {
                                // An error on one customer is logged with that customer's
                                // signature and name, and the loop moves on to the next customer.
                                khSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas operacji na kontrahencie " + pageCustomers[j].Signature + " " + pageCustomers[j].Name + ": " + ex.Message, ERodzajInfo.Blad));
                            }
                            finally
                            {
                                // This is reported in finally so the bar advances for failed
                                // customers too.
                                khSyncBgWorker.ReportProgress(SyreNix.LiczProcent(Idx, Suma));
                            }
                        }
                    }
                    timer_Sekund = 59;
                }
                catch (Exception ex)
                {
                    throw new Exception("Wystąp błąd podczas pobierania kontrahentów - " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Reporting 100 fills the bar with the error message. RunWorkerCompleted then
                // resets the bar to 0.
                timer_Sekund = 59;
                khSyncBgWorker.ReportProgress(100, new WiadomoscLoga("Błąd: " + ex.Message, ERodzajInfo.Blad));
            }
            finally
            {
                // Clears the working flag on every exit path; elKol is still null after the
                // no-partner return. Logout errors are swallowed so they cannot replace the pass's
                // own outcome.
                if (elKol != null)
                    elKol.CzyPracuje = false;
                try
                {
                    if (apiHelper != null)
                        apiHelper.Executor.Logout();
                }
                catch (Exception) { }
            }
        }

        private void khSyncBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The -2 refresh code and any other value outside 0–100 leave the bar unchanged.
            if (e.ProgressPercentage > -1 && e.ProgressPercentage <= 100)
            {
                this.progressBar.Value = e.ProgressPercentage;
            }
            if (e.UserState != null && e.UserState is WiadomoscLoga)
            {
                WiadomoscLoga wl = (WiadomoscLoga)e.UserState;
                if (wl != null)
                {
                    FunkcjeUI.DodajLogListBox(this.listBoxLogi, wl);
                }
            }
            // Because Idx and Suma keep their values after a pass, the label shows the last counts
            // until the next timer tick overwrites it with the countdown.
            if (Idx > 0 && Suma > 0)
            {
                this.labelOpisPrac.Content = "Pobrano " + Idx.ToString() + "/" + Suma.ToString();
            }
            if (e.ProgressPercentage == -2)
            {
                // odświerzenie statusu
                this.listBoxKolejka.ItemsSource = null;
                this.listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
            }
        }

        /// <summary>
        /// Runs after every pass, including passes that found nothing due, so "ZAKOŃCZONO" is
        /// logged on each check.
        /// </summary>
        private void khSyncBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar.Value = 0;
            FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga("ZAKOŃCZONO", ERodzajInfo.StartSynchro));
            // odświerzenie statusu
            this.listBoxKolejka.ItemsSource = null;
            this.listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
        }

        private void buttonWyczyscLogi_Click(object sender, RoutedEventArgs e)
        {
            this.listBoxLogi.Items.Clear();
        }
        private void buttonKopiujLogi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any item that is not a ListBoxItem makes the cast throw. That, like a clipboard
                // failure, is swallowed, and the clipboard keeps its previous contents.
                string[] logi = this.listBoxLogi.Items.Cast<ListBoxItem>().Select(i => i.Content.ToString()).ToArray();
                Clipboard.SetText(String.Join(Environment.NewLine, logi));
            }
            catch (Exception)
            { }
        }

        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            // A Control whose name contains "button" gets the help key "tw_" plus its name. Any
            // other Control changes nothing, and a non-Control source shows the page's general
            // help.
            if ((e.Source as Control) != null)
            {
                if ((e.Source as Control).Name.Contains("button"))
                {
                    WskazowkiPomoc.PobierzPomoc(this.textBlockPomocy, "tw_" + (e.Source as Control).Name);
                }
            }
            else
                WskazowkiPomoc.PobierzPomoc(this.textBlockPomocy, "Kontrahenci_Synchronizacja");
        }
        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosSugestieWindow w = new ZglosSugestieWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Kontrahenci");
            w.ShowDialog();
        }
        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosBladWindow w = new ZglosBladWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Kontrahenci");
            w.ShowDialog();
        }

        private void buttonWstrzymajWszystkie_Click(object sender, RoutedEventArgs e)
        {
            // The timer stays stopped until AktualizujKolejke, so no pass starts meanwhile.
            timer.Stop();
            // The running pass stops at its next cancellation check, after the customer in
            // progress. Its finally block still clears the working flag and logs out.
            khSyncBgWorker.CancelAsync();
        }
        #region Metody
        /// <summary>
        /// Wyznaczenie elementu kolejki do synchronizacji
        /// </summary>
        /// <returns>Wyznaczony element lub null gdy nie ma nic</returns>
        private SyncElementKolejki WyliczPierwszyDoSynchronizacji()
        {
            // Partners never attempted go first, taken in the order they were added to the queue.
            List<SyncElementKolejki> NieSynchronizowane = UstawieniaGlobalne.KolejkaKontrahenci.Where(x => x.DataOstatniejOperacji == null).ToList();
            if (NieSynchronizowane.Count > 0)
            {
                // najpierw wybierz tych nie synchronizowanych wcale
                NieSynchronizowane = NieSynchronizowane.OrderBy(x => x.DataDodaniaDoKolejki).ToList();
                return NieSynchronizowane.First();
            }
            else
            {
                // wybierz najdawniej synchronizowany, który odczekał już swój interwał
                foreach (SyncElementKolejki el in UstawieniaGlobalne.KolejkaKontrahenci.OrderBy(x => x.DataOstatniejOperacji).ToList())
                {
                    DateTime teraz = DateTime.Now;
                    // The interval is in minutes. Example: with a 15-minute interval and a last
                    // attempt at 10:00, the partner is skipped at 10:14 and returned at 10:15. A
                    // partner that is not yet due does not block a later one whose interval has
                    // already passed.
                    if (teraz.Subtract(el.DataOstatniejOperacji.Value).TotalMinutes >= el.PartnerUstawienia.SyncKontrahentowInterwal)
                    {
                        return el;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Konwersja obiektu Customer z ERP Linker API na obiekt PreKlient
        /// </summary>
        /// <param name="customer">Konowertowany klient</param>
        /// <returns>Skonwertowany kontrahent</returns>
        private PreKlient Konwertuj(Customer customer)
        {
            // Fields are copied one by one. NIPUE joins the prefix and the tax id, so "DE" with
            // "123456789" gives "DE123456789"; a null prefix concatenates as empty, leaving just
            // the tax id.
            PreKlient ret = new PreKlient
            {
                Branza = customer.Industry,
                Cennik = customer.PriceListName,
                Email = customer.Email,
                GotowkaDomyslnie = customer.CashDefault,
                Grupa = customer.GroupName,
                KartaKredytowaDomyslnie = customer.CreditCardDefault,
                KredytKupiecki = customer.TradeCredit,
                KredytKupieckiDomyslnie = customer.TradeCreditDefault,
                KredytKupieckiIloscDni = customer.TradeCreditDays,
                KredytKupieckiMaxDokumentow = customer.TradeCreditMaxDocs,
                KredyKupieckiMaxWartoscDokumentu = customer.TradeCreditMaxDocPrice,
                KredytKupieckiMaxWartoscOgolna = customer.TradeCreditMaxWholePrice,
                KredytKupieckiMaxDniSpoznienia = customer.TradeCreditMaxDaysLate,
                Nazwa = customer.Name,
                NazwaPelna = customer.FullName,
                NIP = customer.TaxId,
                NIPUE = customer.UECountryPrefix + customer.TaxId,
                UePrefix = customer.UECountryPrefix,
                OsobaImie = customer.PersonFirstName,
                OsobaNazwisko = customer.PersonLastName,
                PoleWlasne1 = customer.CustomField1,
                PoleWlasne2 = customer.CustomField2,
                PoleWlasne3 = customer.CustomField3,
                PoleWlasne4 = customer.CustomField4,
                PoleWlasne5 = customer.CustomField5,
                PoleWlasne6 = customer.CustomField6,
                PoleWlasne7 = customer.CustomField7,
                PoleWlasne8 = customer.CustomField8,
                PozyczkaDomyslnie = customer.LoanDefault,
                PrzelewemDomyslnie = customer.PaidByBankTransferDefault,
                RabatNazwa = customer.DiscountName,
                RachunekNumer = customer.BankAccountNumber,
                RachunekBank = customer.BankName,
                REGON = customer.REGON,
                Symbol = customer.Signature,
                Telefon = customer.Phone,
                TelefonKom = customer.PhoneMobile,
                Uwagi = customer.Comments,
                Waluta = customer.Currency,
                TransVatSp = customer.TransVatSp,
                TransVatSpFw = customer.TransVatSpFw,
                TransVatZak = customer.TransVatZak,
                TransVatZakFw = customer.TransVatZakFw,
                ZgodaMarketing = customer.ConsentMarketing,
                ZgodaNewsletterEmail = customer.ConsentEmail,
                ZgodaRodo = customer.ConsentGdpr,
                Ulica = customer.Street,
                NrDomu = customer.HouseNumber,
                NrLokalu = customer.ApartmentNumber,
                KodPocztowy = customer.PostCode,
                Wojewodztwo = customer.Province,
                Panstwo = customer.Country
            };

            #region Cechy
            // Non-blank features are appended in order and blank ones are skipped. Positions in
            // Cechy therefore do not match feature numbers: if only Feature3 is set, Cechy holds
            // that one entry at position 0.
            if (!string.IsNullOrWhiteSpace(customer.Feature1))
            {
                ret.Cechy.Add(customer.Feature1);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature2))
            {
                ret.Cechy.Add(customer.Feature2);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature3))
            {
                ret.Cechy.Add(customer.Feature3);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature4))
            {
                ret.Cechy.Add(customer.Feature4);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature5))
            {
                ret.Cechy.Add(customer.Feature5);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature6))
            {
                ret.Cechy.Add(customer.Feature6);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature7))
            {
                ret.Cechy.Add(customer.Feature7);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature8))
            {
                ret.Cechy.Add(customer.Feature8);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature9))
            {
                ret.Cechy.Add(customer.Feature9);
            }
            if (!string.IsNullOrWhiteSpace(customer.Feature10))
            {
                ret.Cechy.Add(customer.Feature10);
            }
            #endregion
            #region AdresKorespondencyjny
            // The address is built only when name, street or city is non-blank. A postcode or
            // country alone does not create it, and AdresKoresp is then left as PreKlient set it.
            if (!string.IsNullOrWhiteSpace(customer.Address_CorrespName) ||
                !string.IsNullOrWhiteSpace(customer.Address_CorrespStreet) ||
                !string.IsNullOrWhiteSpace(customer.Address_CorrespCity)
                )
            {
                ret.AdresKoresp = new PreAdres
                {
                    Kod = customer.Address_CorrespPostCode,
                    Miasto = customer.Address_CorrespCity,
                    Nazwa = customer.Address_CorrespName,
                    NrDomu = customer.Address_CorrespHouseNumber,
                    NrLokalu = customer.Address_CorrespApartmentNumber,
                    Panstwo = customer.Address_CorrespCountry,
                    Ulica = customer.Address_CorrespStreet,
                    Wojewodztwo = customer.Address_CorrespProvince,
                };
            }
            // The delivery address follows the same rule, from the delivery fields.
            if (!string.IsNullOrWhiteSpace(customer.Address_DeliveryName) ||
                !string.IsNullOrWhiteSpace(customer.Address_DeliveryStreet) ||
                !string.IsNullOrWhiteSpace(customer.Address_DeliveryCity)
                )
            {
                ret.AdresDostawy = new PreAdres
                {
                    Kod = customer.Address_DeliveryPostCode,
                    Miasto = customer.Address_DeliveryCity,
                    Nazwa = customer.Address_DeliveryName,
                    NrDomu = customer.Address_DeliveryHouseNumber,
                    NrLokalu = customer.Address_DeliveryApartmentNumber,
                    Panstwo = customer.Address_DeliveryCountry,
                    Ulica = customer.Address_DeliveryStreet,
                    Wojewodztwo = customer.Address_DeliveryProvince,
                };
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// Builds one display row per queue entry in queue order, as a fresh snapshot that callers
        /// rebind each time.
        /// </summary>
        private List<KolejkaListBoxItem> PobierzStatusyDlaListBox()
        {
            List<KolejkaListBoxItem> ret = new List<KolejkaListBoxItem>();
            foreach (SyncElementKolejki s in UstawieniaGlobalne.KolejkaKontrahenci)
            {
                KolejkaListBoxItem itm = new KolejkaListBoxItem
                {
                    Name = s.PartnerUstawienia.KodPartnera,
                };
                // The later check wins. A partner never attempted keeps the default colour, an
                // attempted one is DarkGreen, and an API error overrides either with DarkRed.
                if (s.DataOstatniejOperacji.HasValue)
                    itm.Color = "DarkGreen";
                if (s.CzyBylBladPolaczeniaAPI)
                    itm.Color = "DarkRed";
                // The strings are Visibility value names. They show a spinner instead of the dot
                // for the partner being worked on.
                if (s.CzyPracuje)
                {
                    itm.ShowSpinner = "Visible";
                    itm.ShowDot = "Collapsed";
                }
                else
                {
                    itm.ShowSpinner = "Collapsed";
                    itm.ShowDot = "Visible";
                }
                ret.Add(itm);
            }
            return ret;
        }

        #endregion
    }
}
