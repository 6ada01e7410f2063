/*
 * Imports products from partner web services into the ERP on a repeating schedule, inside a WPF
 * user control. AktualizujKolejke rebuilds the shared partner queue and starts a BackgroundWorker
 * pass. A one-second timer counts down 60 seconds and then starts another pass if none is running.
 * Each pass picks one due partner, checks its token with the API and reads the product list page
 * by page; it converts each product into a PreTowar, updates or adds it in the ERP, optionally
 * with photos, and may finish by posting the collected stock as a PW document into the partner's
 * warehouse. The worker, timer and UI threads share timer_Sekund, Idx, Suma, OpisPrac and the
 * queue elements; the worker reaches the controls through ReportProgress, and the timer through
 * the Dispatcher.
 */
using SGTHelper;
using SGTHelper.PreEncjeERP;
using erpLinkerApiConn;
using erpLinkerApiConn.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace erpLinker.Towary
{
    public partial class Synchronizacja : UserControl
    {
        /// <summary>
        /// Runs one synchronization pass at a time; the timer, AktualizujKolejke and the pause
        /// button all start or cancel this same instance, and AktualizujKolejke also hands it to
        /// the ERP product helper.
        /// </summary>
        public BackgroundWorker prodSyncBgWorker = new BackgroundWorker();
        /// <summary>
        /// Seconds counted since the last check, from 0 to 60. The timer thread increments and
        /// resets it, and DoWork sets it to 59 after a pass that got past partner selection, so the
        /// following check comes about two ticks later.
        /// </summary>
        private int timer_Sekund = 0;
        /// <summary>
        /// Ticks every 1000 ms on a thread-pool thread, which is why Timer_Elapsed reaches the UI
        /// through the Dispatcher.
        /// </summary>
        public System.Timers.Timer timer = new System.Timers.Timer(1000);
        /// <summary>
        /// Idx and Suma are the current position and total of the work step named by OpisPrac;
        /// DoWork writes them and ProgressChanged shows them in labelOpisPrac as "OpisPrac
        /// Idx/Suma".
        /// </summary>
        private int Idx = 0;
        private int Suma = 0;
        /// <summary>
        /// Holds "Pobieranie" during the product loop and "Dodawanie stanów" during the stock step.
        /// </summary>
        private string OpisPrac = "";

        public Synchronizacja()
        {
            InitializeComponent();

            prodSyncBgWorker.DoWork += prodSyncBgWorker_DoWork;
            prodSyncBgWorker.ProgressChanged += prodSyncBgWorker_ProgressChanged;
            prodSyncBgWorker.RunWorkerCompleted += prodSyncBgWorker_RunWorkerCompleted;

            // Both flags are required: without them CancelAsync and ReportProgress throw
            // InvalidOperationException.
            prodSyncBgWorker.WorkerSupportsCancellation = true;
            prodSyncBgWorker.WorkerReportsProgress = true;

            timer.Elapsed += Timer_Elapsed;
            // The countdown starts at construction, so the first timed pass begins about 61
            // seconds later unless AktualizujKolejke starts one sooner.
            timer.Start();

            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Synchronizacja", "Produkty");
        }

        /// <summary>
        /// Rebuilds the product queue from the partners with SyncProduktow set and starts a pass.
        /// Every element starts with no last operation, so WyliczPierwszyDoSynchronizacji treats
        /// all of them as never synced. They get nearly identical DataDodaniaDoKolejki values, and
        /// OrderBy keeps equal keys in their original order, so they are served in list order.
        /// </summary>
        public void AktualizujKolejke()
        {
            if (prodSyncBgWorker.IsBusy)
            {
                // Cancellation is only a request; a running pass still finishes the product it is
                // on, so IsBusy can still be true when it is checked below.
                prodSyncBgWorker.CancelAsync();
            }

            // The new queue is filled aside and then published whole, so the worker never sees it
            // half filled.
            var kolejka = new List<SyncElementKolejki>();
            try
            {
                var partnerzy = UIManager.Ustawienia.Partnerzy.Where(x => x.SyncProduktow).ToList();

                foreach (var partner in partnerzy)
                {
                    kolejka.Add(new SyncElementKolejki()
                    {
                        CzyBylBladPolaczeniaAPI = false,
                        CzyPracuje = false,
                        DataDodaniaDoKolejki = DateTime.Now,
                        DataOstatniejOperacji = null,
                        PartnerUstawienia = partner
                    });
                }
                // Replacing the list also drops the state of the old elements, including their
                // error flags and last operation times.
                UstawieniaGlobalne.KolejkaProdukty = kolejka;

                UstawieniaGlobalne.ERPHelper.Towary.Worker = prodSyncBgWorker;
                // Resumes the checks after "Wstrzymaj wszystkie".
                timer.Start();

                // When a cancelled pass is still running, no new pass starts here; a later timer
                // check picks up the new queue instead.
                if (!prodSyncBgWorker.IsBusy)
                {
                    prodSyncBgWorker.RunWorkerAsync();
                }

                listBoxKolejka.ItemsSource = null;
                // Refreshes the status icons from the new queue.
                listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
            }
            catch (Exception ex)
            {
                // Failures while building or starting are only logged; an exception thrown before
                // the new list is published leaves the previous queue in place.
                FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga("Błąd podczas aktualizacji kolejki: " + ex.Message, ERodzajInfo.Blad));
            }
        }

        /// <summary>
        /// Called once a second. With interwal = 60, ticks count up and show the remaining time
        /// while timer_Sekund is below 60; the tick that finds 60 starts a pass and restarts the
        /// count.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            int interwal = 60;

            if (interwal <= 0 || interwal > timer_Sekund)
            {
                timer_Sekund++;

                // Example: timer_Sekund goes from 0 to 1, so t is 59 seconds and the label reads
                // "00m 59s"; when it reaches 60, the label reads "00m 00s".
                TimeSpan t = TimeSpan.FromSeconds(interwal - timer_Sekund);
                string czas = string.Format("{0:D2}m {1:D2}s",
                    t.Minutes,
                    t.Seconds);

                // Elapsed runs off the UI thread, so the label is set through the Dispatcher;
                // BeginInvoke queues the update without waiting for it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    labelOpisPrac.Content = "Sprawdzanie następnych synchronizacji za: " + czas;
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // IsBusy is read on the UI thread; if a pass is still running, this check is
                    // skipped and the countdown starts over.
                    if (!prodSyncBgWorker.IsBusy)
                    {
                        prodSyncBgWorker.RunWorkerAsync();
                    }
                }));

                // The reset happens at once on the timer thread, even though the worker start is
                // only queued.
                timer_Sekund = 0;
            }
        }

        public void buttonPobierz_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the worker thread and handles at most one partner per pass. All UI output goes
        /// through ReportProgress: UserState carries a log message, and the percentage -2 asks
        /// ProgressChanged to refresh the queue list. Errors from the partner check, the list info
        /// and the paging reach the outer catch, which logs them and shortens the countdown.
        /// Per-product and stock errors are logged where they happen, and the pass goes on.
        /// </summary>
        public void prodSyncBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Szukanie pierwszego partnera do synchronizacji...", ERodzajInfo.Sync));

            // wylicz partnera do aktualizacji 

            SyncElementKolejki synchronizowanyElement = null;
            ErpLinkersApiHelper erpApiHelper = null;
            try
            {
                synchronizowanyElement = WyliczPierwszyDoSynchronizacji();
                if (synchronizowanyElement == null)
                {
                    // Returns without touching timer_Sekund, so the normal 60-second countdown
                    // decides the next check; RunWorkerCompleted still runs and logs the end.
                    prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Aktualnie brak elementow do synchronizacji. Następne sprawdzenie za 60 sekund.", ERodzajInfo.StartSynchro));
                    return;
                }
                else
                {
                    // -2 lies outside the 0 to 100 range that ProgressChanged applies to the bar,
                    // so it only triggers the queue list refresh.
                    prodSyncBgWorker.ReportProgress(-2, new WiadomoscLoga("Próba synchronizacji z " + synchronizowanyElement.PartnerUstawienia.KodPartnera, ERodzajInfo.StartSynchro));
                }

                // The time is stamped before connecting, so even a failed attempt counts as this
                // partner's last operation, and the partner waits its full interval before it is
                // chosen again.
                synchronizowanyElement.CzyPracuje = true;
                synchronizowanyElement.DataOstatniejOperacji = DateTime.Now;

                // logowanie do serwisu partnera

                var partnerToken = new PartnerToken()
                {
                    TaxId = UstawieniaGlobalne.ERPHelper.NipPodmiotu(),
                    Key = synchronizowanyElement.PartnerUstawienia.Token
                };
                // A CheckPartner failure is treated as a connection error: the flag turns the
                // partner red in the queue list, and the wrapped exception ends the pass in the
                // outer catch.
                try
                {
                    prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Pobieram informacje o pakiecie partnera", ERodzajInfo.Sync));
                    // A new API helper is built on every pass from the partner code and the
                    // configured API address and protocol; the finally block logs it out.
                    erpApiHelper = new ErpLinkersApiHelper(synchronizowanyElement.PartnerUstawienia.KodPartnera, null, null, UIManager.Ustawienia.ApiAddress, UIManager.Ustawienia.ApiProtocol);
                    erpApiHelper.PartnersManager.CheckPartner(partnerToken);

                    synchronizowanyElement.CzyBylBladPolaczeniaAPI = false;
                }
                catch (Exception ex)
                {
                    synchronizowanyElement.CzyBylBladPolaczeniaAPI = true;
                    throw new Exception("Błąd pobierania danych z serwisu partnera: " + ex.Message);
                }

                // pobierz informacje o liscie produktow w serwisie partnera

                var listInfo = erpApiHelper.ProductsManager.GetListInfo(partnerToken);
                // A null list info stops the pass before any ERP setting is changed.
                if (listInfo == null)
                {
                    throw new Exception("Informacja o liście produktów zwrócona przez serwis jest pusta");
                }

                // Copies this partner's matching mode, shop flag, price-only flag, price levels
                // and photo flag into the shared ERP helper settings before any product is looked
                // up or written.
                UstawErpHelperTowarow(synchronizowanyElement.PartnerUstawienia);

                try
                {
                    // Suma is the total product count reported by the service, so progress runs as
                    // Idx out of ListSize across all pages, not per page.
                    Suma = listInfo.ListSize;
                    Idx = 0;
                    prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Produktów do synchronizacji: " + listInfo.ListSize.ToString(), ERodzajInfo.Sync));

                    // pobieraj produkty stronami

                    var twStan = new List<TwStanInfo>();

                    // Pages are numbered from 1 to listInfo.Pages inclusive. Cancellation is
                    // checked before each page and before each product; the inner break only
                    // leaves the current page, and the check here then ends the paging.
                    for (int strona = 1; strona <= listInfo.Pages; strona++)
                    {
                        if (prodSyncBgWorker.CancellationPending)
                            break;

                        var list = erpApiHelper.ProductsManager.GetList(strona, partnerToken);
                        for (var i = 0; i < list.Count; i++)
                        {
                            OpisPrac = "Pobieranie";
                            // Idx advances before the cancellation check and before any work, so
                            // it counts every product reached, including ones that later fail.
                            Idx++;
                            if (prodSyncBgWorker.CancellationPending)
                                break;

                            // The finally block reports progress after every product that entered
                            // this try, whether it succeeded or failed.
                            try
                            {
                                int twId = 0;
                                try
                                {
                                    var tw = Konwertuj(list[i], synchronizowanyElement.PartnerUstawienia.RozpoznawanieProduktow);

                                    // aktualizuj produkt w Subiekcie GT

                                    twId = UstawieniaGlobalne.ERPHelper.Towary.CzyIstnieje(tw, synchronizowanyElement.PartnerUstawienia.RozpoznawanieProduktow);
                                    // A product that already exists (CzyIstnieje returns an id
                                    // above 0) is updated in place; otherwise it is added. If
                                    // Dodaj returns an id that is not positive, the failure is
                                    // logged and the photo and stock steps are skipped for that
                                    // product.
                                    if (twId > 0)
                                    {
                                        UstawieniaGlobalne.ERPHelper.Towary.Aktualizuj(twId, tw);
                                        prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Zaktualizowano produkt " + tw.Symbol + " " + tw.Nazwa, ERodzajInfo.Sukces));
                                    }
                                    else
                                    {
                                        twId = UstawieniaGlobalne.ERPHelper.Towary.Dodaj(tw);
                                        if (twId > 0)
                                        {
                                            prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Dodano produkt " + tw.Symbol + " " + tw.Nazwa, ERodzajInfo.Sukces));
                                        }
                                        else
                                        {
                                            prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie udało się dodać produktu " + tw.Symbol + " " + tw.Nazwa, ERodzajInfo.Blad));
                                        }
                                    }

                                    // zapisz zdjecia produktu

                                    if (twId > 0 && synchronizowanyElement.PartnerUstawienia.PobierajZdjecia)
                                    {
                                        // Slots 1 to 10 are fetched one by one, each in its own
                                        // try, so a broken photo address is logged and the
                                        // remaining slots are still tried.
                                        for (int k = 1; k <= 10; k++)
                                        {
                                            try
                                            {
                                                PobierzZdjecia(tw, list[i], k);
                                            }
                                            catch (Exception exf)
                                            {
                                                prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas pobierania zdjęcia produktu " + list[i].Reference + " " + list[i].Name + ": " + exf.Message, ERodzajInfo.Blad));
                                            }
                                        }

                                        // Runs even when every download failed, so DodajZdjecia
                                        // may receive a product with no photo data.
                                        UstawieniaGlobalne.ERPHelper.Towary.DodajZdjecia(twId, tw);
                                    }

                                    // zapisz zmiany ze stanów

                                    if (synchronizowanyElement.PartnerUstawienia.SyncStanow)
                                    {
                                        // Stock rows are kept only when the partner has a stock
                                        // warehouse, which the PW below goes to.
                                        if (!string.IsNullOrWhiteSpace(synchronizowanyElement.PartnerUstawienia.SyncStanowMagazynSymbol))
                                        {
                                            if (twId > 0)
                                            {
                                                // Only rows with stock above zero are collected;
                                                // products with zero or negative stock are left out
                                                // of the PW document.
                                                if (list[i].Stock > 0)
                                                {
                                                    twStan.Add(new TwStanInfo()
                                                    {
                                                        TwId = twId,
                                                        Stan = list[i].Stock
                                                    });
                                                }
                                            }
                                        }
                                    }

                                    GC.Collect();
                                }
                                catch (Exception ex2)
                                {
                                    // An error on one product is logged with its Reference and
                                    // Name, and the loop moves on to the next product.
                                    prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas operacji na produkcie " + list[i].Reference + " " + list[i].Name + ": " + ex2.Message, ERodzajInfo.Blad));
                                }
                            }
                            finally
                            {
                                // This report carries no UserState, so it only moves the bar and
                                // the Idx/Suma label.
                                prodSyncBgWorker.ReportProgress(SyreNix.LiczProcent(Idx, Suma));
                            }
                        }
                    }

                    // The stock step runs once per pass, after the paging, and also after a
                    // cancelled paging with the rows gathered so far. With no rows collected,
                    // nothing is posted and no document is removed.
                    if (twStan.Count > 0)
                    {
                        // The warehouse is matched by symbol in lower case, so "mag1" matches
                        // "MAG1".
                        var magazyn = UstawieniaGlobalne.ERPHelper.Magazyny().FirstOrDefault(x => x.Symbol.ToLower() == synchronizowanyElement.PartnerUstawienia.SyncStanowMagazynSymbol.ToLower());
                        if (magazyn != null)
                        {
                            // A PW is posted only when CzyMagazynPusty accepts the warehouse for
                            // this partner code and UsunPW then returns true; each refusal is
                            // logged with its own message.
                            if (UstawieniaGlobalne.ERPHelper.Towary.CzyMagazynPusty(magazyn.Id, synchronizowanyElement.PartnerUstawienia.KodPartnera))
                            {
                                if (UstawieniaGlobalne.ERPHelper.Towary.UsunPW(magazyn.Id))
                                {
                                    try
                                    {
                                        OpisPrac = "Dodawanie stanów";
                                        // Idx and Suma are set to 1 so the label reads "Dodawanie
                                        // stanów 1/1" while the document is added.
                                        Idx = 1;
                                        Suma = 1;
                                        string docInfo = UstawieniaGlobalne.ERPHelper.Towary.DodajStanyPw(magazyn.Id,
                                            synchronizowanyElement.PartnerUstawienia.KodPartnera,
                                            twStan);

                                        prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Dodano stany na magazyn \"" + synchronizowanyElement.PartnerUstawienia.SyncStanowMagazynSymbol + "\" przez dokument " + docInfo, ERodzajInfo.Sukces));
                                    }
                                    catch (Exception ex)
                                    {
                                        prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas dodawania stanów na magazyn \"" +
                                        synchronizowanyElement.PartnerUstawienia.SyncStanowMagazynSymbol + "\" - " + ex.Message, ERodzajInfo.Blad));
                                    }
                                }
                                else
                                {
                                    prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie można dodać stanów - usuwanie poprzednich PW z magazynu  \"" +
                                        synchronizowanyElement.PartnerUstawienia.SyncStanowMagazynSymbol + "\" nie przebiegło pomyślnie, dlatego nie można dodać nowego dokumentu PW ze stanami", ERodzajInfo.Blad));
                                }
                            }
                            else
                            {
                                prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie można dodać stanów - na magazynie \"" + synchronizowanyElement.PartnerUstawienia.SyncStanowMagazynSymbol + "\" nie mogą istnieć żadne dokumenty. Wybierz inny magazyn, " +
                                    "który ma pełnić tylko rolę magazynu wirtualnego dla tego Dostawcy.", ERodzajInfo.Blad));
                            }
                        }
                        else
                        {
                            prodSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie można dodać stanów - nie znaleziono w Subiekcie magazynu o symbolu \"" + synchronizowanyElement.PartnerUstawienia.SyncStanowMagazynSymbol + "\"", ERodzajInfo.Blad));
                        }
                    }
                    // With 59, the next tick raises the count to 60 and the tick after that starts
                    // another pass, so after a finished pass the next due partner is checked about
                    // two seconds later.
                    timer_Sekund = 59;
                }
                catch (Exception ex)
                {
                    // The rewrap adds context to the message; the outer catch logs it.
                    throw new Exception("Wystąp błąd podczas pobierania produktów - " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // The same shortened countdown as after success, so one failing partner does not
                // hold up the others; once its time was stamped, it is not chosen again before its
                // interval passes.
                timer_Sekund = 59;
                // Progress 100 fills the bar along with the error message; RunWorkerCompleted
                // resets the bar to 0 right after.
                prodSyncBgWorker.ReportProgress(100, new WiadomoscLoga("Błąd: " + ex.Message, ERodzajInfo.Blad));
                return;
            }
            finally
            {
                // Clears the working flag however the pass ended and logs out of the API; errors
                // from the logout are ignored.
                if (synchronizowanyElement != null)
                {
                    synchronizowanyElement.CzyPracuje = false;
                }
                try
                {
                    erpApiHelper?.Executor.Logout();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call. The bar accepts only 0 to 100, so -2
        /// or any other value outside that range leaves it as it is.
        /// </summary>
        private void prodSyncBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > -1 && e.ProgressPercentage <= 100)
            {
                productsProgressBar.Value = e.ProgressPercentage;
            }

            if (e.UserState != null)
            {
                var wiadomosc = e.UserState as WiadomoscLoga;
                if (wiadomosc != null)
                {
                    FunkcjeUI.DodajLogListBox(listBoxLogi, wiadomosc);
                }
            }

            // Idx, Suma and OpisPrac are fields the worker keeps changing, so the label shows
            // their values at the moment this handler runs, not at the moment of the report.
            if (Idx > 0 && Suma > 0)
            {
                labelOpisPrac.Content = OpisPrac + " " + Idx.ToString() + "/" + Suma.ToString();
            }

            if (e.ProgressPercentage == -2)
            {
                listBoxKolejka.ItemsSource = null;
                listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
            }
        }

        /// <summary>
        /// Runs after every pass, including one that found no partner or ended in an error, so the
        /// log gets "ZAKOŃCZONO" after each check.
        /// </summary>
        private void prodSyncBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            productsProgressBar.Value = 0;
            FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga("ZAKOŃCZONO", ERodzajInfo.StartSynchro));

            listBoxKolejka.ItemsSource = null;
            listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
        }

        /// <summary>
        /// Writes the partner's options into the shared ERPHelper settings; they hold for every
        /// product call that follows, until another partner's pass overwrites them.
        /// </summary>
        private void UstawErpHelperTowarow(PartnerUstawienia ustawieniaPartnera)
        {
            UstawieniaGlobalne.ERPHelper.Ustawienia.RozpoznajTwPo_GT = ustawieniaPartnera.RozpoznawanieProduktow;
            UstawieniaGlobalne.ERPHelper.Ustawienia.Towary_UstawZnacznikDoSklepu = ustawieniaPartnera.DodajZnacznikDoSklepu;
            UstawieniaGlobalne.ERPHelper.Ustawienia.Towary_AktualizujTylkoCeny = ustawieniaPartnera.AktualizujTylkoCeny;

            // The sales price level is matched by exact name; a name that is not found falls back
            // to the first list from PobierzCenniki(true). If that call returns no price lists at
            // all, First throws and the pass ends in the outer catch of DoWork.
            UstawieniaGlobalne.ERPHelper.Ustawienia.PoziomCenSprzedazy = UstawieniaGlobalne.ERPHelper.PobierzCenniki(true).FirstOrDefault(x => x.Nazwa == ustawieniaPartnera.NazwaCennikaKatalogowego);
            if (UstawieniaGlobalne.ERPHelper.Ustawienia.PoziomCenSprzedazy == null)
            {
                UstawieniaGlobalne.ERPHelper.Ustawienia.PoziomCenSprzedazy = UstawieniaGlobalne.ERPHelper.PobierzCenniki(true).First();
            }

            // The purchase price level uses the same lookup by name and the same fallback to the
            // first list.
            UstawieniaGlobalne.ERPHelper.Ustawienia.PoziomCenZakupu = UstawieniaGlobalne.ERPHelper.PobierzCenniki(true).FirstOrDefault(x => x.Nazwa == ustawieniaPartnera.NazwaCennikaZakupu);
            if (UstawieniaGlobalne.ERPHelper.Ustawienia.PoziomCenZakupu == null)
            {
                UstawieniaGlobalne.ERPHelper.Ustawienia.PoziomCenZakupu = UstawieniaGlobalne.ERPHelper.PobierzCenniki(true).First();
            }

            UstawieniaGlobalne.ERPHelper.Ustawienia.Towary_DodawajZdjecia = ustawieniaPartnera.PobierajZdjecia;
        }

        private void buttonWyczyscLogi_Click(object sender, RoutedEventArgs e)
        {
            listBoxLogi.Items.Clear();
        }

        /// <summary>
        /// Click, który kopiuje logi do schowka
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Nieokreślony argument</param>
        private void buttonKopiujLogi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cast throws when an item is not a ListBoxItem; that failure and any clipboard
                // error are swallowed, and the click then copies nothing.
                var logs = listBoxLogi.Items.Cast<ListBoxItem>().Select(i => i.Content.ToString()).ToArray();
                Clipboard.SetText(string.Join(Environment.NewLine, logs));
            }
            catch (Exception) { }
        }

        #region [ Interface ]

        /// <summary>
        /// Sets the bar from any thread through the application Dispatcher. The percentage uses
        /// integer division: idx 3 of suma 8 gives 300 / 8 = 37. A suma of zero, or a result above
        /// 100, is ignored.
        /// </summary>
        public void GUI_OnPostepPrac(int idx, int suma)
        {
            if (suma > 0 && (idx * 100 / suma) <= 100)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    productsProgressBar.Value = idx * 100 / suma;
                }));
            }
        }

        public void ErpAPI_OnPostepPrac(int idx, int suma, string opisPrac = null)
        {

        }

        public void ShopAPI_OnPostepPrac(int idx, int suma, string opisPrac = "")
        {

        }

        #endregion

        #region [ Funkcje UI ]

        /// <summary>
        /// MouseEnter dodany dla całej kontrolki - pokazuje pomoc dla przycisku,
        /// nad którym znajduje się kursor, a poza kontrolkami pomoc ogólną
        /// </summary>
        private void control_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only a control whose Name contains "button" (case-sensitive) changes the help text,
            // using the key "tw_" plus that name; other controls leave the text as it is, and a
            // source that is not a Control shows the general help.
            if (e.Source is Control)
            {
                if ((e.Source as Control).Name.Contains("button"))
                {
                    WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "tw_" + (e.Source as Control).Name, null);
                }
            }
            else
                WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Towary_Synchronizacja", null);
        }
        #endregion

        private void labelWyslijSugestie_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens a modal suggestion window for the company tax id and the "Produkty" area.
            ZglosSugestieWindow zgl = new ZglosSugestieWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Produkty");
            zgl.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens a modal error-report window with the same tax id and area.
            ZglosBladWindow zgl = new ZglosBladWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Produkty");
            zgl.ShowDialog();
        }

        private void buttonWstrzymajWszystkie_Click(object sender, RoutedEventArgs e)
        {
            // The timer stays stopped until AktualizujKolejke, so no pass starts meanwhile.
            timer.Stop();
            // This only requests a stop; the running pass ends at the next page or product check,
            // and its stock step still runs on the rows already collected.
            prodSyncBgWorker.CancelAsync();
        }

        /// <summary>
        /// Picks the partner for the next pass, or returns null when none is due, including when
        /// the queue is empty. Partners with no operation yet come first, the earliest
        /// DataDodaniaDoKolejki first. Otherwise the queue is scanned from the oldest last
        /// operation, and the first partner whose SyncProduktowInterwal, in minutes, has passed is
        /// returned.
        /// </summary>
        private SyncElementKolejki WyliczPierwszyDoSynchronizacji()
        {
            // najpierw sprawdzamy czy ktos nie ma w ogole pierwszej synchronizacji 
            var nieMajaSynchronizacji = UstawieniaGlobalne.KolejkaProdukty.Where(x => x.DataOstatniejOperacji == null).ToList();
            if (nieMajaSynchronizacji.Count > 0)
            {
                nieMajaSynchronizacji = nieMajaSynchronizacji.OrderBy(x => x.DataDodaniaDoKolejki).ToList();
                return nieMajaSynchronizacji.First();
            }

            // jezeli wszyscy maja juz wszystkie synchronizacje to szukamy tego co ostatnio synchronizowal najdawniej

            var synchronizowaniOstatnioNrOstatni = UstawieniaGlobalne.KolejkaProdukty.OrderBy(x => x.DataOstatniejOperacji).ToList();
            // The scan does not stop at the oldest entry: if that partner is not yet due, a later
            // one with a shorter interval can still be chosen. Example: interval 30 and last
            // operation at 10:00 give 29 minutes at 10:29, so the partner is not due; at 10:30, 30
            // minutes reach the interval and it is returned.
            foreach (var s in synchronizowaniOstatnioNrOstatni)
            {
                var teraz = DateTime.Now;
                double minelo = teraz.Subtract(s.DataOstatniejOperacji.Value).TotalMinutes;
                if (minelo >= s.PartnerUstawienia.SyncProduktowInterwal)
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps one API Product onto a PreTowar field by field, then adds the optional parts: extra
        /// units, extra barcodes, features and the goods type. Only non-blank extra units, barcodes
        /// and features are added, so empty slots never reach the ERP.
        /// </summary>
        private PreTowar Konwertuj(Product product, ERozpoznajTowarWg rozpoznawanieTowarowWg)
        {
            var tw = new PreTowar()
            {
                AdresWWW = product.Www,
                AkcyzaCena = product.ExcisePrice,
                CenaKartotekowaNetto = product.PriceBuy,
                CenaNetto = product.PriceSell,
                Dlugosc = product.Depth,
                Grupa = product.GroupName,
                IntrastatKodKraju = product.IntrastatCountryCode,
                JM = product.Unity,
                KodCN = product.CN,
                KodGTU = product.GTU,
                KodKreskowy = product.EAN,
                KontrolaTerminuIloscDni = product.ExpiryDays,
                KontrolaTerminuWaznosci = product.ExpiryDateControl,
                Nazwa = product.Name,
                NazwaDostawcy = product.Supplier,
                NazwaProducenta = product.Manufacturer,
                Objetosc = product.Volume,
                Opis = product.Description,
                OpisPelny = product.DescriptionHtml,
                PKWiU = product.PKWiU,
                PodlegaAkcyzie = product.Excise,
                PLU = product.PLU,
                ProduktPowiazany = product.LinkedProduct,
                PoleWlasne1 = product.CustomField1,
                PoleWlasne2 = product.CustomField2,
                PoleWlasne3 = product.CustomField3,
                PoleWlasne4 = product.CustomField4,
                PoleWlasne5 = product.CustomField5,
                PoleWlasne6 = product.CustomField6,
                PoleWlasne7 = product.CustomField7,
                PoleWlasne8 = product.CustomField8,
                StanMin = product.StockMin,
                Symbol = product.Reference,
                SymbolDostawcy = product.SupplierReference,
                SymbolProducenta = product.ManufacturerReference,
                SWW = product.SWW,
                Szerokosc = product.Width,
                Uwagi = product.Comments,
                Vat = product.VatRate,
                Waga = product.Weight,
                Wysokosc = product.Height
            };

            // A positive partner price replaces the record price taken from PriceBuy; zero or a
            // negative value keeps PriceBuy.
            if (product.PricePartner > 0)
            {
                tw.CenaKartotekowaNetto = product.PricePartner;
            }

            // An extra unit with converter 0 gets 1 instead: UnityExtra1Converter 0 gives
            // Przelicznik 1, while 12 stays 12.
            if (!string.IsNullOrWhiteSpace(product.UnityExtra1))
            {
                tw.DodatkoweJm.Add(new PreDodatkowaJm()
                {
                    DodJm = product.UnityExtra1,
                    CzyPorownawcza = product.UnityExtra1IsComparative,
                    Przelicznik = product.UnityExtra1Converter == 0 ? 1 : product.UnityExtra1Converter
                });
            }
            if (!string.IsNullOrWhiteSpace(product.UnityExtra2))
            {
                tw.DodatkoweJm.Add(new PreDodatkowaJm()
                {
                    DodJm = product.UnityExtra2,
                    CzyPorownawcza = product.UnityExtra2IsComparative,
                    Przelicznik = product.UnityExtra2Converter == 0 ? 1 : product.UnityExtra2Converter
                });
            }
            if (!string.IsNullOrWhiteSpace(product.UnityExtra3))
            {
                tw.DodatkoweJm.Add(new PreDodatkowaJm()
                {
                    DodJm = product.UnityExtra3,
                    CzyPorownawcza = product.UnityExtra3IsComparative,
                    Przelicznik = product.UnityExtra3Converter == 0 ? 1 : product.UnityExtra3Converter
                });
            }
            if (!string.IsNullOrWhiteSpace(product.UnityExtra4))
            {
                tw.DodatkoweJm.Add(new PreDodatkowaJm()
                {
                    DodJm = product.UnityExtra4,
                    CzyPorownawcza = product.UnityExtra4IsComparative,
                    Przelicznik = product.UnityExtra4Converter == 0 ? 1 : product.UnityExtra4Converter
                });
            }
            if (!string.IsNullOrWhiteSpace(product.UnityExtra5))
            {
                tw.DodatkoweJm.Add(new PreDodatkowaJm()
                {
                    DodJm = product.UnityExtra5,
                    CzyPorownawcza = product.UnityExtra5IsComparative,
                    Przelicznik = product.UnityExtra5Converter == 0 ? 1 : product.UnityExtra5Converter
                });
            }

            if (!string.IsNullOrWhiteSpace(product.BarCode1))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode1);
            if (!string.IsNullOrWhiteSpace(product.BarCode2))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode2);
            if (!string.IsNullOrWhiteSpace(product.BarCode3))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode3);
            if (!string.IsNullOrWhiteSpace(product.BarCode4))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode4);
            if (!string.IsNullOrWhiteSpace(product.BarCode5))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode5);
            if (!string.IsNullOrWhiteSpace(product.BarCode6))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode6);
            if (!string.IsNullOrWhiteSpace(product.BarCode7))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode7);
            if (!string.IsNullOrWhiteSpace(product.BarCode8))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode8);
            if (!string.IsNullOrWhiteSpace(product.BarCode9))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode9);
            if (!string.IsNullOrWhiteSpace(product.BarCode10))
                tw.KodyKreskoweDodatkowe.Add(product.BarCode10);

            if (!string.IsNullOrWhiteSpace(product.Feature1))
                tw.Cechy.Add(product.Feature1);
            if (!string.IsNullOrWhiteSpace(product.Feature2))
                tw.Cechy.Add(product.Feature2);
            if (!string.IsNullOrWhiteSpace(product.Feature3))
                tw.Cechy.Add(product.Feature3);
            if (!string.IsNullOrWhiteSpace(product.Feature4))
                tw.Cechy.Add(product.Feature4);
            if (!string.IsNullOrWhiteSpace(product.Feature5))
                tw.Cechy.Add(product.Feature5);
            if (!string.IsNullOrWhiteSpace(product.Feature6))
                tw.Cechy.Add(product.Feature6);
            if (!string.IsNullOrWhiteSpace(product.Feature7))
                tw.Cechy.Add(product.Feature7);
            if (!string.IsNullOrWhiteSpace(product.Feature8))
                tw.Cechy.Add(product.Feature8);
            if (!string.IsNullOrWhiteSpace(product.Feature9))
                tw.Cechy.Add(product.Feature9);
            if (!string.IsNullOrWhiteSpace(product.Feature10))
                tw.Cechy.Add(product.Feature10);

            // Type is compared with the exact values 1, 2, 4 and 8; any other value, such as 3,
            // leaves Rodzaj at the PreTowar default.
            if (product.Type == 1)
                tw.Rodzaj = PreTowar.ERodzajTowaru.Towar;
            else if (product.Type == 2)
                tw.Rodzaj = PreTowar.ERodzajTowaru.Usluga;
            else if (product.Type == 4)
                tw.Rodzaj = PreTowar.ERodzajTowaru.Opakowanie;
            else if (product.Type == 8)
                tw.Rodzaj = PreTowar.ERodzajTowaru.KosztDodatkowy;

            // When goods are matched by the supplier's index, the supplier symbol takes the partner's Reference,
            // overwriting SupplierReference.
            if (rozpoznawanieTowarowWg == ERozpoznajTowarWg.IndeksKontrahenta)
            {
                tw.SymbolDostawcy = product.Reference;
            }

            return tw;
        }

        /// <summary>
        /// Downloads one photo slot of a product into preTw: 0 or 1 fills ZdjecieDomyslne from
        /// Image_Main, and 2 to 10 append the matching Image_N to Zdjecia. A blank address, or a
        /// slot outside 0 to 10, does nothing. Download errors are not caught here; DoWork logs
        /// them per slot. Each download uses its own WebClient, disposed right after.
        /// </summary>
        private void PobierzZdjecia(PreTowar preTw, Product product, int numerZdjecia)
        {
            if (numerZdjecia == 0 || numerZdjecia == 1)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_Main))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.ZdjecieDomyslne = webClient.DownloadData(product.Image_Main);
                    }
                }
            }
            else if (numerZdjecia == 2)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_2))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        // DoWork requests the slots in order from 2 to 10, so Zdjecia keeps that
                        // order, with blank or failed slots simply missing.
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_2));
                    }
                }
            }
            else if (numerZdjecia == 3)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_3))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_3));
                    }
                }
            }
            else if (numerZdjecia == 4)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_4))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_4));
                    }
                }
            }
            else if (numerZdjecia == 5)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_5))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_5));
                    }
                }
            }
            else if (numerZdjecia == 6)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_6))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_6));
                    }
                }
            }
            else if (numerZdjecia == 7)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_7))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_7));
                    }
                }
            }
            else if (numerZdjecia == 8)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_8))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_8));
                    }
                }
            }
            else if (numerZdjecia == 9)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_9))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_9));
                    }
                }
            }
            else if (numerZdjecia == 10)
            {
                if (!string.IsNullOrWhiteSpace(product.Image_10))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        preTw.Zdjecia.Add(webClient.DownloadData(product.Image_10));
                    }
                }
            }
        }

        /// <summary>
        /// Wylicza i zwraca statusy do pokazania
        /// </summary>
        /// <returns></returns>
        private List<KolejkaListBoxItem> PobierzStatusyDlaListBox()
        {
            // Builds one item per queue element, in queue order, named by the partner code.
            var s = new List<KolejkaListBoxItem>();
            foreach (var k in UstawieniaGlobalne.KolejkaProdukty)
            {
                var ikona = new KolejkaListBoxItem();
                ikona.Name = k.PartnerUstawienia.KodPartnera;

                // Color stays unset for a partner never synced, becomes DarkGreen once it has a
                // last operation, and DarkRed overrides green whenever the last API check failed.
                if (k.DataOstatniejOperacji != null)
                {
                    ikona.Color = "DarkGreen";
                }
                if (k.CzyBylBladPolaczeniaAPI)
                {
                    ikona.Color = "DarkRed";
                }

                // The strings match WPF Visibility names; a working partner shows the spinner
                // instead of the dot.
                if (k.CzyPracuje)
                {
                    ikona.ShowSpinner = "Visible";
                    ikona.ShowDot = "Collapsed";
                }
                else
                {
                    ikona.ShowSpinner = "Collapsed";
                    ikona.ShowDot = "Visible";
                }

                s.Add(ikona);
            }

            return s;
        }
    }
}
