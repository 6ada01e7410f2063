/*
 * Runs a periodic document exchange between the local ERP and a partner web service, one partner
 * per pass, and shows it in a WPF control. AktualizujKolejke builds a shared queue of the partners
 * that have document sync switched on. A one-second timer counts to 60 and then starts a
 * BackgroundWorker. That worker picks one due partner, checks its package on the service,
 * downloads new invoices into the ERP, sends outgoing ZD orders and, when flags are enabled,
 * copies ZD statuses back as local flags. The worker reaches the UI only through ReportProgress: a
 * log message rides as user state, the value -2 asks for a queue redraw, and the shared Idx and
 * Suma counters feed a progress label.
 */
using erpLinkerApiConn;
using erpLinkerApiConn.Entities;
using Microsoft.Win32;
using SGTHelper;
using SGTHelper.PreEncjeERP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using Document = erpLinkerApiConn.Entities.Document;

namespace erpLinker.Dokumenty
{
    /// <summary>
    /// Interaction logic for Synchronizacja.xaml
    /// </summary>
    public partial class Synchronizacja : UserControl
    {
        // licznik sekund pozostalych do ponownego uruchomienia operacji
        private int timer_Sekund = 0;

        // operacje synchronizacji dokumentow
        private BackgroundWorker docsSyncBgWorker = new BackgroundWorker();
        /// <summary>
        /// Ticks every second on a thread-pool thread, since no SynchronizingObject is set, so
        /// Timer_Elapsed reaches UI elements and the worker only through the Dispatcher. In this
        /// code it is stopped by the pause button and restarted by AktualizujKolejke.
        /// </summary>
        public Timer timer = new Timer(1000);
        /// <summary>
        /// Idx is the 1-based position of the item being handled and Suma the item count of the
        /// current stage. Each stage loop resets both, and the progress handler on the UI thread
        /// reads them to show "Pobrano Idx/Suma".
        /// </summary>
        int Idx = 0, Suma = 0;
        bool TryReconnectApi = false;

        public MainWindow MainWindow;
        /// <summary>
        /// Wires the worker before any run can start. Both worker flags must be true, otherwise
        /// CancelAsync and ReportProgress throw InvalidOperationException. The timer starts right
        /// away, so with no other call the first pass begins about 60 seconds after construction.
        /// </summary>
        public Synchronizacja()
        {
            this.InitializeComponent();

            docsSyncBgWorker.DoWork += docsSyncBgWorker_DoWork;
            docsSyncBgWorker.ProgressChanged += docsSyncBgWorker_ProgressChanged;
            docsSyncBgWorker.RunWorkerCompleted += docsSyncBgWorker_RunWorkerCompleted;
            docsSyncBgWorker.WorkerSupportsCancellation = true;
            docsSyncBgWorker.WorkerReportsProgress = true;

            timer.Elapsed += Timer_Elapsed;
            timer.Start();

            WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Synchronizacja", "Dokumenty");
        }

        #region Metody wywolywane z poziomu interfejsu
        /// <summary>
        /// Rebuilds the queue from the current settings and restarts the cycle. A running pass is
        /// only asked to stop: it keeps working on the old queue objects until it next checks
        /// CancellationPending. Every element of the new queue starts with no last-operation time,
        /// so each partner is taken again before any interval applies.
        /// </summary>
        public void AktualizujKolejke()
        {
            if (docsSyncBgWorker.IsBusy)
            {
                docsSyncBgWorker.CancelAsync();
            }

            // The new queue is filled aside and then published whole, so the worker never sees it
            // half filled.
            List<SyncElementKolejki> kolejka = new List<SyncElementKolejki>();

            try
            {
                // kolejkujemy do synchronizacji talko tylko tych dostawcow, dla ktorych synchronizacja jest wlaczona
                foreach (PartnerUstawienia p in UIManager.Ustawienia.Partnerzy.Where(x => x.SyncDokumentow == true).ToList())
                {
                    // tworzymy obiekt w kolejce
                    kolejka.Add(new SyncElementKolejki
                    {
                        CzyBylBladPolaczeniaAPI = false,
                        CzyPracuje = false,
                        DataDodaniaDoKolejki = DateTime.Now,
                        DataOstatniejOperacji = null,
                        PartnerUstawienia = p
                    });
                }
                UstawieniaGlobalne.KolejkaDokumenty = kolejka;

                UstawieniaGlobalne.ERPHelper.Dokumenty.Worker = docsSyncBgWorker;
                UstawieniaGlobalne.ERPHelper.Klienci.Worker = docsSyncBgWorker;
                UstawieniaGlobalne.ERPHelper.Towary.Worker = docsSyncBgWorker;
                UstawieniaGlobalne.ERPHelper.Ustawienia.Kontrahenci_DodawajAutomatycznie = false;
                // Resumes the checks after "Wstrzymaj wszystkie".
                timer.Start();

                // When a cancelled pass is still running, IsBusy stays true and no run starts
                // here; the timer then starts the next pass once its counter reaches 60.
                if (!docsSyncBgWorker.IsBusy)
                {
                    docsSyncBgWorker.RunWorkerAsync();
                }

                // uaktualnij kolejke synchronizacji
                listBoxKolejka.ItemsSource = null;
                // Clearing ItemsSource first makes the ListBox drop its items and rebuild them all
                // from the fresh snapshot list.
                listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();

            }
            catch (Exception ex)
            {
                // A failure here is only logged; if it happened before KolejkaDokumenty was
                // assigned, the previous queue stays in use.
                FunkcjeUI.DodajLogListBox(listBoxLogi, new WiadomoscLoga("Błąd podczas aktualizacji kolejki: " + ex.Message, ERodzajInfo.Blad));
            }
        }
        #endregion

        #region Metody wywolywane przez Timer
        /// <summary>
        /// Counts ticks up to a fixed 60-second interval. Example: with timer_Sekund at 59 the
        /// check 60 &lt;= 59 fails, the counter becomes 60 and the label shows 00m 00s; on the next
        /// tick 60 &lt;= 60 holds, a run is requested and the counter returns to 0. The worker sets
        /// the counter to 59 after handling a partner, so the next pass starts about two seconds
        /// later.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            int timerInterwalInSeconds = 60;

            if (timerInterwalInSeconds > 0 && timerInterwalInSeconds <= timer_Sekund)
            {
                // ponowne uruchomienie
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // IsBusy is read on the UI thread. If a pass is still running, this tick is
                    // dropped but the counter still resets, so the next attempt comes a full
                    // minute later.
                    if (!docsSyncBgWorker.IsBusy) { docsSyncBgWorker.RunWorkerAsync(); }
                }));

                timer_Sekund = 0;
            }
            else
            {
                // poinformuj, kiedy nastapi nastepna awersja
                timer_Sekund++;
                // Example: after the increment timer_Sekund is 15, so t is 45 seconds and czas
                // reads 00m 45s. Only the Minutes and Seconds parts are used, which is enough for
                // a 60-second interval.
                TimeSpan t = TimeSpan.FromSeconds(timerInterwalInSeconds - timer_Sekund);
                string czas = string.Format("{0:D2}m {1:D2}s", t.Minutes, t.Seconds);
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        labelOpisPrac.Content = "Sprawdzanie następnych synchronizacji za: " + czas;
                    }));
            }
        }
        #endregion

        #region Events dla podwójnego kliknięcia na przycisk update indeksów magazynowych

        public void buttonPobierz_Click(object sender, RoutedEventArgs e)
        {

        }


        #endregion


        #region Events dla operacji w tle - synchronizacja dostaw produktow

        /// <summary>
        /// Handles at most one partner per run, on a worker thread. The package check must succeed,
        /// because its Package supplies the billing tax id and backup days used by the later
        /// stages, so its failure aborts the run. A failure in the invoice, order or status stage
        /// is only logged and the next stage still runs. ReportProgress(-2) redraws the queue
        /// without moving the progress bar.
        /// </summary>
        public void docsSyncBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Szukanie pierwszego dostawcy do synchronizacji...", ERodzajInfo.Sync));

            SyncElementKolejki synchronizowanyElement = null;
            ErpLinkersApiHelper apiHelper = null;
            try
            {
                // Null means no partner is due yet. The counter is left as it is, so the next
                // check follows the normal countdown.
                synchronizowanyElement = this.WyliczPierwszyDoSynchronizacji();
                if (synchronizowanyElement == null)
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Aktualnie brak elementow do synchronizacji. Następne sprawdzenie za 60 sekund.", ERodzajInfo.StartSynchro));
                }
                else
                {
                    this.docsSyncBgWorker.ReportProgress(-2, new WiadomoscLoga("Próba synchronizacji z " + synchronizowanyElement.PartnerUstawienia.KodPartnera, ERodzajInfo.StartSynchro));
                    // Marking the element before any network call makes the queue show a spinner.
                    // The last-operation time is set at the start, and
                    // WyliczPierwszyDoSynchronizacji measures this partner's interval from it even
                    // if the run later fails.
                    synchronizowanyElement.CzyPracuje = true;
                    synchronizowanyElement.DataOstatniejOperacji = DateTime.Now;

                    #region sprawdzanie pakietu dostawcy
                    Package pakietDostawcy = null;
                    // The token pairs this company's own NIP with the partner's key; the same
                    // token is reused for the invoice and status calls.
                    PartnerToken ptoken = new PartnerToken
                    {
                        TaxId = UstawieniaGlobalne.ERPHelper.NipPodmiotu(),
                        Key = synchronizowanyElement.PartnerUstawienia.Token
                    };
                    try
                    {
                        this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Pobieram informacje o pakiecie dostawcy", ERodzajInfo.Sync));
                        // One helper is created per run, and the finally block logs it out
                        // whatever happens.
                        apiHelper = new ErpLinkersApiHelper(synchronizowanyElement.PartnerUstawienia.KodPartnera, null, null, UIManager.Ustawienia.ApiAddress, UIManager.Ustawienia.ApiProtocol);
                        pakietDostawcy = apiHelper.PartnersManager.CheckPartner(ptoken);
                        // A null package is handled like a failed call: the element is marked with
                        // a connection error, which paints it red in the queue until a later
                        // successful check clears the mark, and the run is aborted through the
                        // outer catch.
                        if (pakietDostawcy == null) { throw new Exception("Nie udało się pobrać informacji na temat pakietu dostawcy"); }
                        synchronizowanyElement.CzyBylBladPolaczeniaAPI = false;
                    }
                    catch (Exception ex)
                    {
                        synchronizowanyElement.CzyBylBladPolaczeniaAPI = true;
                        throw new Exception("Błąd pobierania danych z serwisu partnera: " + ex.Message);
                    }
                    // Cancellation is checked only between stages and inside the item loops, so
                    // CancelAsync does not interrupt a call in progress. Throwing here sends the
                    // run to the outer catch.
                    if (this.docsSyncBgWorker.CancellationPending) { throw new Exception("Zatrzymano przez użytkownika"); }
                    #endregion

                    #region Sprawdzanie faktur
                    try
                    {
                        this.docsSyncBgWorker.ReportProgress(-2, new WiadomoscLoga("Sprawdzanie faktur do pobrania od " + synchronizowanyElement.PartnerUstawienia.KodPartnera, ERodzajInfo.StartSynchro));
                        PobierzFakturyOdDostawcy(apiHelper, ptoken, synchronizowanyElement.PartnerUstawienia, pakietDostawcy);
                    }
                    catch (Exception ex) { this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd przy operacji pobierania dokumentów od Dostawcy: " + ex.Message, ERodzajInfo.Blad)); }
                    if (this.docsSyncBgWorker.CancellationPending) { throw new Exception("Zatrzymano przez użytkownika"); }
                    #endregion

                    #region Sprawdzanie ZD

                    try
                    {
                        this.docsSyncBgWorker.ReportProgress(-2, new WiadomoscLoga("Sprawdzanie zamówień do wysłania dla " + synchronizowanyElement.PartnerUstawienia.KodPartnera, ERodzajInfo.StartSynchro));
                        WyslijZamowieniaDoDostawcy(apiHelper, pakietDostawcy, synchronizowanyElement.PartnerUstawienia);
                    }
                    catch (Exception ex) { this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd przy operacji wysyłania dokumentów do Dostawcy: " + ex.Message, ERodzajInfo.Blad)); }

                    #endregion

                    #region Sprawdzanie ZD - status
                    // Status flags are copied back only when the ERP supports flags; the stage
                    // method checks the same switch again.
                    if (UstawieniaGlobalne.MozeFlagi)
                    {
                        try
                        {
                            this.docsSyncBgWorker.ReportProgress(-2, new WiadomoscLoga("Aktualizowanie flag ZD dla " + synchronizowanyElement.PartnerUstawienia.KodPartnera, ERodzajInfo.StartSynchro));
                            AktualizujStatusyZD(apiHelper, ptoken, pakietDostawcy, synchronizowanyElement.PartnerUstawienia);
                        }
                        catch (Exception ex) { this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd przy operacji aktualizowania flag ZD: " + ex.Message, ERodzajInfo.Blad)); }
                    }
                    #endregion Sprawdzanie ZD - status
                    // Setting the counter to 59 makes the timer start the next pass about two
                    // seconds later, so due partners are worked through one per pass without
                    // waiting a full minute each.
                    this.timer_Sekund = 59;
                }
            }
            catch (Exception ex)
            {
                // Progress 100 fills the bar next to the error message. The counter is set as on
                // success, so a failing partner does not hold up the others, and its
                // last-operation time keeps it from being picked again before its interval.
                this.timer_Sekund = 59;
                this.docsSyncBgWorker.ReportProgress(100, new WiadomoscLoga("Błąd: " + ex.Message, ERodzajInfo.Blad));
            }
            finally
            {
                // The working mark is cleared even when a stage throws, so the queue stops showing
                // a spinner once the run is over. Logout errors are ignored because the run has
                // already ended.
                if (synchronizowanyElement != null)
                {
                    synchronizowanyElement.CzyPracuje = false;
                }

                try
                {
                    if (apiHelper != null)
                    {
                        apiHelper.Executor.Logout();
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Downloads each new invoice from the service and creates it in the ERP. A null list
        /// throws to DoWork, which logs it and moves on to orders. A failure on one document is
        /// logged and the loop continues with the next. Progress is reported in finally, so failed
        /// documents still advance the bar.
        /// </summary>
        private void PobierzFakturyOdDostawcy(ErpLinkersApiHelper apiHelper, PartnerToken token, PartnerUstawienia partnerUstawienia, Package pakietDostawcy)
        {
            List<DocumentSimpleInfo> listDostaw = null;

            #region Uzupelnianie flag
            // A failure while filling FZ flags is logged and the download still goes on.
            if (UstawieniaGlobalne.MozeFlagi)
            {
                try
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Sprawdzanie flag FZ podmiotu", ERodzajInfo.Sync));
                    UstawieniaGlobalne.ERPHelper.Dokumenty.UzupelnijFlagi_FZ();
                }
                catch (Exception ex)
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas uzupełniania flag FZ podmitu: " + ex.Message, ERodzajInfo.Blad));
                }
            }
            #endregion
            #region Pobieranie listy dokumentow
            listDostaw = apiHelper.DocumentsManager.GetNewInvoices(token);
            if (listDostaw == null) { throw new Exception("Informacja o liście dokumentów zwrócona przez serwis jest pusta"); }
            #endregion

            #region Operacje lokalne

            // The ERP settings are global and shared by all partners, so they are set again for
            // this partner before any document is created.
            this.UstawErpHelper(partnerUstawienia);

            this.Suma = listDostaw.Count;
            this.Idx = 0;

            this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Faktur do pobrania: " + listDostaw.Count.ToString(), ERodzajInfo.Sync));
            for (int i = 0; i < listDostaw.Count; i++)
            {
                this.Idx++;
                // Idx is counted before the cancellation check, so on a break the label shows the
                // position that was reached but not processed.
                if (this.docsSyncBgWorker.CancellationPending) { break; }
                try
                {
                    #region pobieranie listy do synchronizacji
                    Document doc = null;
                    try
                    {
                        doc = apiHelper.DocumentsManager.Get(listDostaw[i].Id, token);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Nie udało się pobrać dokumentu " + listDostaw[i].Number + " z serwisu: " + ex.Message);
                    }
                    #endregion

                    #region Zapisywanie do bazy Subiekta
                    // The invoice is converted with the partner's billing tax id as the contractor
                    // NIP, and the service id is stored as the subtitle, linking the local
                    // document to the service record. If Konwertuj returns null, the next line
                    // throws and the per-document catch logs it.
                    PreDokument preDok = this.Konwertuj(doc, partnerUstawienia, pakietDostawcy.BillingTaxId);
                    preDok.Podtytul = doc.Id.ToString();
                    DbRetUni result = UstawieniaGlobalne.ERPHelper.Dokumenty.Utworz(preDok); //throw exception
                    // A non-blank Value counts as success, and ID is then the local document id
                    // used for the flag. Utworz can also throw, which lands in the per-document
                    // catch.
                    if (result != null && !string.IsNullOrWhiteSpace(result.Value))
                    {
                        // operacja udana
                        this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Dodano dokument " + result.Value, ERodzajInfo.Sukces));
                        try
                        {
                            // A failure to mark the invoice as received on the service is logged.
                            // The local document was already created at this point.
                            apiHelper.DocumentsManager.SetReceived(listDostaw[i].Id);
                        }
                        catch (Exception ex)
                        {
                            // If the service cannot be told the invoice was received, the local
                            // document still exists; the message warns that the invoice will be
                            // fetched again.
                            this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie udało się oznaczyć dokumentu " + listDostaw[i].Number + " jako odebranego w serwisie, zostanie pobrany ponownie: " + ex.Message, ERodzajInfo.Blad));
                        }

                        #region Okreslenie Flagi
                        try
                        {
                            if (UstawieniaGlobalne.MozeFlagi)
                            {
                                // Flag errors are swallowed, so a document without the Odebrany
                                // flag is still reported as added.
                                UstawieniaGlobalne.ERPHelper.Dokumenty.UstawFlage(result.ID, FlagiErpLinker.Odebrany);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        #endregion
                    }
                    else
                    {
                        this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie udało się dodać dokumentu " + preDok.NumerZewnetrzny, ERodzajInfo.Blad));
                    }
                    #endregion
                    // A full collection runs after each handled document; when the document
                    // throws, the catch jumps past it.
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas operacji na dokumencie " + listDostaw[i].Number + ": " + ex.Message, ERodzajInfo.Blad));
                }
                finally
                {
                    this.docsSyncBgWorker.ReportProgress(SyreNix.LiczProcent(Idx, Suma));
                }
            }
            #endregion
        }

        /// <summary>
        /// Sends local ZD orders for this partner's supplier to the service. The supplier is found
        /// by the package's billing tax id; with no match the stage throws, and DoWork logs the
        /// message telling the user to add the contractor. A failure on one order is logged without
        /// stopping the loop.
        /// </summary>
        private void WyslijZamowieniaDoDostawcy(ErpLinkersApiHelper apiHelper, Package pakietPartnera, PartnerUstawienia partnerUstawienia)
        {
            #region Uzupelnianie flag

            if (UstawieniaGlobalne.MozeFlagi)
            {
                try
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Sprawdzanie flag ZD podmiotu", ERodzajInfo.StartSynchro));
                    UstawieniaGlobalne.ERPHelper.Dokumenty.UzupelnijFlagi_ZD();
                }
                catch (Exception ex)
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas uzupełniania flag ZD podmitu: " + ex.Message, ERodzajInfo.Blad));
                }
            }

            #endregion

            #region Poszukiwanie dokumentow do wyslania

            this.UstawErpHelper(partnerUstawienia);

            int idDostawcy = UstawieniaGlobalne.ERPHelper.Klienci.CzyIstnieje(pakietPartnera.BillingTaxId, ERozpoznajKontrahentaWg.NIP);
            if (idDostawcy < 1)
            {
                throw new Exception("Nie znaleziono podmiotu z nr NIP " + pakietPartnera.BillingTaxId + ". Dodaj go do kartoteki Subiekta jeśli chcesz wysyłać ZD do tego dostawcy");
            }

            // Example: with DocumentsBackupDays of 30 and the time now at noon, the limit passed
            // to ZnajdzZdDoWyslania is noon 30 days earlier; a value of 0 gives the current
            // moment.
            DateTime dLimit = DateTime.Now.AddDays(-pakietPartnera.DocumentsBackupDays);
            List<DbRetUni> listaZD = new List<DbRetUni>();
            try
            {
                listaZD = UstawieniaGlobalne.ERPHelper.Dokumenty.ZnajdzZdDoWyslania(idDostawcy, dLimit);
            }
            catch (Exception ex)
            {
                throw new Exception("Nie udało się pobrać listy ZD - " + ex.Message);
            }

            this.Suma = listaZD.Count;
            this.Idx = 0;
            this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("ZD do wysłania: " + listaZD.Count.ToString(), ERodzajInfo.StartSynchro));
            for (int i = 0; i < listaZD.Count; i++)
            {
                this.Idx++;
                if (this.docsSyncBgWorker.CancellationPending) { break; }
                try
                {
                    PreDokument preDok = null;
                    try
                    {
                        preDok = UstawieniaGlobalne.ERPHelper.Dokumenty.Pobierz(listaZD[i].ID);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Nie udało się pobrać dokumentu " + listaZD[i].Value + " z Subiekta: " + ex.Message);
                    }
                    if (preDok != null)
                    {
                        // An order whose flag name equals Pomin, ignoring case, is skipped, and a
                        // null flag name counts as not skipped. The continue still runs the
                        // finally block, so progress advances, but GC.Collect is passed over.
                        if (preDok.FlagaNazwa == null || preDok.FlagaNazwa.ToLower() != FlagiErpLinker.Pomin.ToLower())
                        {
                            #region Dodawanie dokumentu do serwisu

                            // The order travels as PreDokument XML in Content, with this company's
                            // NIP as the partner tax id and the status set to Sended.
                            Document newDoc = new Document
                            {
                                Content = this.SerializujPreDokument(preDok),
                                DocumentDate = preDok.DataUtworzenia,
                                Number = preDok.NumerPelny,
                                PartnerTaxId = UstawieniaGlobalne.ERPHelper.NipPodmiotu(),
                                SenderStatus = EDocumentStatus.Sended,
                                Type = "ZD"
                            };

                            int addedId = -1;
                            try
                            {
                                addedId = apiHelper.DocumentsManager.Send(newDoc);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Nie można było dodać dokumentu do serwisu: " + ex.Message);
                            }

                            try
                            {
                                // The service id returned by Send is written as the local
                                // subtitle. A failure here is only a warning, because the order is
                                // already on the service.
                                UstawieniaGlobalne.ERPHelper.Dokumenty.DopiszPodTytul(listaZD[i].ID, addedId.ToString());
                            }
                            catch (Exception ex)
                            {
                                this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie udało sie dodać podtytułu z ID do ZD " + listaZD[i].Value + " w Subiekcie - " + ex.Message, ERodzajInfo.Ostrzezenie));
                            }

                            try
                            {
                                if (UstawieniaGlobalne.MozeFlagi)
                                {
                                    // Wyslany is set only after Send returned; a flag error is
                                    // ignored.
                                    UstawieniaGlobalne.ERPHelper.Dokumenty.UstawFlage(listaZD[i].ID, FlagiErpLinker.Wyslany);
                                }
                            }
                            catch (Exception) { }

                            this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Dodano dokument " + listaZD[i].Value + " do serwisu", ERodzajInfo.Sukces));

                            #endregion
                        }
                        else
                        {
                            this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga(listaZD[i].Value + " - Pominięto ze względu na ustawioną flagę", ERodzajInfo.Sync));
                            continue;
                        }
                    }
                    else
                    {
                        this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Nie udało się pobrać poprawnie dokumentu " + listaZD[i].Value + " z bazy Subiekta", ERodzajInfo.Blad));
                    }
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas operacji na dokumencie " + listaZD[i].Value + ": " + ex.Message, ERodzajInfo.Blad));
                }
                finally
                {
                    this.docsSyncBgWorker.ReportProgress(SyreNix.LiczProcent(Idx, Suma));
                }
            }
            #endregion
        }

        /// <summary>
        /// Reads the service status of sent ZD orders and mirrors it as a local flag. Unlike the
        /// sending stage, a missing supplier is not an error here: nothing is done. Received maps
        /// to Odebrany, Finished to Zrealizowany and Invoiced to Zafakturowany; any other status
        /// leaves the flag unchanged.
        /// </summary>
        private void AktualizujStatusyZD(ErpLinkersApiHelper apiHelper, PartnerToken token, Package pakietPartnera, PartnerUstawienia partnerUstawienia)
        {
            if (UstawieniaGlobalne.MozeFlagi)
            {
                #region Uzupelnianie flag
                try
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Sprawdzanie flag ZD podmiotu", ERodzajInfo.StartSynchro));
                    UstawieniaGlobalne.ERPHelper.Dokumenty.UzupelnijFlagi_ZD();
                }
                catch (Exception ex)
                {
                    this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas uzupełniania flag ZD podmiotu: " + ex.Message, ERodzajInfo.Blad));
                }
                #endregion

                #region Poszukiwanie dokumentow do wyslania
                this.UstawErpHelper(partnerUstawienia);
                int idDostawcy = UstawieniaGlobalne.ERPHelper.Klienci.CzyIstnieje(pakietPartnera.BillingTaxId, ERozpoznajKontrahentaWg.NIP);
                if (idDostawcy > 0)
                {
                    DateTime dLimit = DateTime.Now.AddDays(-pakietPartnera.DocumentsBackupDays);
                    List<DbRetUni> listaZD = new List<DbRetUni>();
                    try
                    {
                        listaZD = UstawieniaGlobalne.ERPHelper.Dokumenty.ZnajdzWyslaneZD(idDostawcy, dLimit);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Nie udało się pobrać listy wysłanych ZD - " + ex.Message);
                    }

                    this.Suma = listaZD.Count;
                    this.Idx = 0;
                    for (int i = 0; i < listaZD.Count; i++)
                    {
                        this.Idx++;
                        if (this.docsSyncBgWorker.CancellationPending) { break; }
                        try
                        {

                            // Value2 is parsed as the service id passed to Get. Text that is not a
                            // number makes int.Parse throw, and the per-order catch logs it.
                            int id = int.Parse(listaZD[i].Value2);

                            // pobieramy informacje o statusie ZD
                            Document doc = null;
                            try
                            {
                                doc = apiHelper.DocumentsManager.Get(id, token);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Nie można było pobrać dokumentu o ID=" + id.ToString() + " z serwisu: " + ex.Message);
                            }
                            // Errors from setting a flag are swallowed here, while errors fetching
                            // the document reach the outer per-order catch and are logged.
                            try
                            {
                                if (doc.SenderStatus == EDocumentStatus.Received)
                                {
                                    UstawieniaGlobalne.ERPHelper.Dokumenty.UstawFlage(listaZD[i].ID, FlagiErpLinker.Odebrany);
                                }
                                else if (doc.SenderStatus == EDocumentStatus.Finished)
                                {
                                    UstawieniaGlobalne.ERPHelper.Dokumenty.UstawFlage(listaZD[i].ID, FlagiErpLinker.Zrealizowany);
                                }
                                else if (doc.SenderStatus == EDocumentStatus.Invoiced)
                                {
                                    UstawieniaGlobalne.ERPHelper.Dokumenty.UstawFlage(listaZD[i].ID, FlagiErpLinker.Zafakturowany);
                                }
                            }
                            catch (Exception) { }
                        }
                        catch (Exception ex)
                        {
                            this.docsSyncBgWorker.ReportProgress(0, new WiadomoscLoga("Błąd podczas operacji na dokumencie " + listaZD[i].Value + ": " + ex.Message, ERodzajInfo.Blad));
                        }
                        finally
                        {
                            this.docsSyncBgWorker.ReportProgress(SyreNix.LiczProcent(Idx, Suma));
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Runs on the UI thread. Only values 0 to 100 move the bar, so -2 leaves it alone, while
        /// every log message sent with 0 resets it to 0 until the next percentage arrives. The
        /// label reads Idx and Suma straight from the fields the worker writes, for example
        /// "Pobrano 3/8" while the third of eight items is handled.
        /// </summary>
        private void docsSyncBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > -1 && e.ProgressPercentage <= 100)
            {
                this.progressBar.Value = e.ProgressPercentage;
            }

            if (e.UserState != null)
            {
                if (e.UserState is WiadomoscLoga)
                {
                    FunkcjeUI.DodajLogListBox(this.listBoxLogi, (WiadomoscLoga)e.UserState);
                }
            }

            if (Idx > 0 && Suma > 0)
            {
                labelOpisPrac.Content = "Pobrano " + Idx.ToString() + "/" + Suma.ToString();
            }

            if (e.ProgressPercentage == -2)
            {
                // potrzeba odświeżenia wyświetlanych statusów
                listBoxKolejka.ItemsSource = null;
                listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
            }
        }

        /// <summary>
        /// Runs after every pass, including cancelled or failed ones, since DoWork catches its own
        /// errors. It clears the bar, logs the end and redraws the queue so the spinner disappears.
        /// </summary>
        private void docsSyncBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.progressBar.Value = 0;
            FunkcjeUI.DodajLogListBox(this.listBoxLogi, new WiadomoscLoga("ZAKOŃCZONO", ERodzajInfo.StartSynchro));

            // potrzeba odświeżenia wyświetlanych statusów
            listBoxKolejka.ItemsSource = null;
            listBoxKolejka.ItemsSource = PobierzStatusyDlaListBox();
        }
        #endregion

        /// <summary>
        /// Points the shared ERP settings at this partner: contractors are recognised by NIP and
        /// products in the partner's chosen way. Category and warehouse are matched by name and
        /// symbol, ignoring case. When nothing matches, the previous KategoriaDokId or MagazynId
        /// stays in place, which may be the value set for another partner.
        /// </summary>
        private void UstawErpHelper(PartnerUstawienia ustawieniaPartnera)
        {
            UstawieniaGlobalne.ERPHelper.Ustawienia.RozpoznajKhPo_GT = ERozpoznajKontrahentaWg.NIP;
            UstawieniaGlobalne.ERPHelper.Ustawienia.RozpoznajTwPo_GT = ustawieniaPartnera.Dokumenty_RozpoznawanieProduktow;
            UstawieniaGlobalne.ERPHelper.Ustawienia.GdyNieRozpoznanoTowaru = ustawieniaPartnera.Dokumenty_GdyNieZnalezionoTw;
            KategoriaDokumentu kat = UstawieniaGlobalne.ERPHelper.KategorieDokumentow().FirstOrDefault(x => x.Nazwa.ToLower() == ustawieniaPartnera.Kategoria.ToLower());
            if (kat != null)
                UstawieniaGlobalne.ERPHelper.Ustawienia.KategoriaDokId = kat.ID;
            Magazyn mag = UstawieniaGlobalne.ERPHelper.Magazyny().FirstOrDefault(x => x.Symbol.ToLower() == ustawieniaPartnera.MagazynSymbol.ToLower());
            if (mag != null)
                UstawieniaGlobalne.ERPHelper.Ustawienia.MagazynId = mag.Id;
        }

        private void buttonWyczyscLogi_Click(object sender, RoutedEventArgs e)
        {
            this.listBoxLogi.Items.Clear();
        }

        /// <summary>
        /// Copies the log lines as text. The cast expects every item to be a ListBoxItem, and any
        /// exception, including a clipboard error, quietly skips the copy.
        /// </summary>
        private void buttonKopiujLogi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] logi = this.listBoxLogi.Items.Cast<ListBoxItem>().Select(i => i.Content.ToString()).ToArray();
                Clipboard.SetText(string.Join(Environment.NewLine, logi));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Example: idx 3 and suma 8 give 3 * 100 / 8 = 37 in integer arithmetic. A zero suma is
        /// skipped to avoid dividing by zero, and results over 100 are ignored. The update is
        /// posted to the application dispatcher, so this can be called from any thread.
        /// </summary>
        public void GUI_OnPostepPrac(int idx, int suma)
        {
            if (suma > 0 && (idx * 100 / suma) <= 100)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.progressBar.Value = idx * 100 / suma;
                }));
            }
        }

        public void ErpAPI_OnPostepPrac(int idx, int suma, string opisPrac = null)
        {
        }

        public void ShopAPI_OnPostepPrac(int idx, int suma, string opisPrac = "")
        {
        }

        /// <summary>
        /// Help text follows the control under the mouse. A Control whose name contains "button"
        /// gets the topic "tw_" plus its name, a source that is not a Control gets the general
        /// topic, and any other control leaves the text unchanged.
        /// </summary>
        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.Source is Control)
            {
                if ((e.Source as Control).Name.Contains("button"))
                {
                    WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "tw_" + (e.Source as Control).Name);
                }
            }
            else
            {
                WskazowkiPomoc.PobierzPomoc(textBlockPomocy, "Dokumenty_Synchronizacja");
            }
        }

        private void labelWyslijSugestie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosSugestieWindow zgl = new ZglosSugestieWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Dokumenty");
            zgl.ShowDialog();
        }

        private void labelZglosBlad_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZglosBladWindow zgl = new ZglosBladWindow(UstawieniaGlobalne.ERPHelper.NipPodmiotu(), "Dokumenty");
            zgl.ShowDialog();
        }

        private void buttonWstrzymajWszystkie_Click(object sender, RoutedEventArgs e)
        {
            // The timer stays stopped until AktualizujKolejke, so no pass starts meanwhile.
            this.timer.Stop();
            // CancelAsync only sets CancellationPending; the current pass stops at its next check,
            // after the document in hand is finished.
            this.docsSyncBgWorker.CancelAsync();
        }

        /// <summary>
        /// Turns an incoming service invoice into a PreDokument for the ERP. The XML in Content is
        /// deserialized, and a result that is not a PreDokument gives null, which is returned
        /// unchanged. The client is replaced by a new one carrying only the partner NIP whenever it
        /// is missing or its NIP differs. The incoming number is kept as the external number while
        /// the own numbers are cleared, and the type is set to FakturaKrajowaVAT.
        /// </summary>
        private PreDokument Konwertuj(Document doc, PartnerUstawienia ustawieniaPartnera, string nipPartnera)
        {
            PreDokument preDokument = null;
            XmlSerializer deserializer = new XmlSerializer(typeof(PreDokument));
            using (StringReader reader = new StringReader(doc.Content))
            {
                preDokument = deserializer.Deserialize(reader) as PreDokument;
            }
            if (preDokument != null)
            {
                #region weryfikujemy NIP klienta (czy nie brakuje)
                if (preDokument.Klient == null || preDokument.Klient.NIP != nipPartnera)
                {
                    preDokument.Klient = new PreKlient();
                    preDokument.Klient.NIP = nipPartnera;
                }
                #endregion
                #region Ustawienia dokumentu
                preDokument.NumerZewnetrzny = preDokument.NumerPelny;
                preDokument.NumerPelny = "";
                preDokument.Numer = null;
                preDokument.TypDokumentu = ETypDokumentu_HandloMag.FakturaKrajowaVAT;
                #endregion
                #region Operacje na towarze
                preDokument.Magazyn = ustawieniaPartnera.MagazynSymbol;
                preDokument.Kategoria = ustawieniaPartnera.Kategoria;
                // With recognition by IndeksKontrahenta, each incoming Symbol is also copied to
                // SymbolDostawcy; in other modes SymbolDostawcy stays as received.
                if (ustawieniaPartnera.Dokumenty_RozpoznawanieProduktow == ERozpoznajTowarWg.IndeksKontrahenta)
                {
                    foreach (var produkt in preDokument.Produkty)
                    {
                        produkt.Towar.SymbolDostawcy = produkt.Towar.Symbol;
                    }
                }
                #endregion
            }
            return preDokument;
        }

        /// <summary>
        /// Uses the same XmlSerializer type as Konwertuj, so the content of a sent ZD has the same
        /// XML format as a received invoice.
        /// </summary>
        private string SerializujPreDokument(PreDokument preDok)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PreDokument));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, preDok);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Picks the next due partner, or null when the queue is empty or nothing is due. An
        /// element that has never run goes first, the earliest added winning. Otherwise elements
        /// are scanned from the longest idle, and the first whose minutes since its last operation
        /// reach its own interval wins. Example: with interval 15 and a last run at 10:00, the
        /// element is skipped at 10:14 and chosen at 10:15.
        /// </summary>
        private SyncElementKolejki WyliczPierwszyDoSynchronizacji()
        {
            List<SyncElementKolejki> lista = UstawieniaGlobalne.KolejkaDokumenty.Where(x => x.DataOstatniejOperacji == null).ToList();
            if (lista.Count > 0)
            {
                // second filter - data
                lista = lista.OrderBy(x => x.DataDodaniaDoKolejki).ToList();

                return lista.First();
            }

            List<SyncElementKolejki> posortowane = UstawieniaGlobalne.KolejkaDokumenty.OrderBy(x => x.DataOstatniejOperacji).ToList();
            foreach (SyncElementKolejki element in posortowane)
            {
                DateTime dzis = DateTime.Now;
                // The scan goes past the longest-idle element because intervals differ per
                // partner, so a later element may already be due. The cast cannot meet null here,
                // since this point is reached only when every element has a last-operation time.
                if (dzis.Subtract((DateTime)element.DataOstatniejOperacji).TotalMinutes >= element.PartnerUstawienia.SyncDokumentowInterwal)
                {
                    return element;
                }

            }

            return null;
        }

        /// <summary>
        /// Builds display snapshots of the queue: green after a first operation, red after a
        /// connection error, with red winning when both apply, and no colour set for a partner not
        /// yet run. A working element shows the spinner instead of the dot.
        /// </summary>
        private List<KolejkaListBoxItem> PobierzStatusyDlaListBox()
        {
            List<KolejkaListBoxItem> lista = new List<KolejkaListBoxItem>();
            foreach (var item in UstawieniaGlobalne.KolejkaDokumenty)
            {
                KolejkaListBoxItem ikona = new KolejkaListBoxItem();
                ikona.Name = item.PartnerUstawienia.KodPartnera;

                if (item.DataOstatniejOperacji != null)
                {
                    ikona.Color = "DarkGreen";
                }

                if (item.CzyBylBladPolaczeniaAPI)
                {
                    ikona.Color = "DarkRed";
                }

                if (item.CzyPracuje)
                {
                    ikona.ShowSpinner = "Visible";
                    ikona.ShowDot = "Collapsed";
                }
                else
                {
                    ikona.ShowSpinner = "Collapsed";
                    ikona.ShowDot = "Visible";
                }

                lista.Add(ikona);
            }
            return lista;
        }
    }
}
