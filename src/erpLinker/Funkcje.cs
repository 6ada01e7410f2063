/*
 * Gathers shared helpers and settings types. It provides a lazy DistinctBy and URL normalization,
 * both for the API endpoint and for turning a shop URL into a database-name fragment. A truncating
 * percentage helper and WPF helpers sit alongside; the latter force a render pass and append
 * coloured, timestamped lines to a log ListBox. Plain classes hold sync-queue entries, per-partner
 * sync options, and connection and window settings with their defaults. WpfExtensions adapts a WPF
 * visual's window handle to the Windows Forms IWin32Window interface.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Collections;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Drawing.Printing;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace erpLinker
{
    public static class SyreNix
    {
        /// <summary>
        /// Lazily yields the first element seen for each key, in source order; HashSet.Add returns
        /// false for a repeated key, which skips later duplicates. Each enumeration restarts the
        /// iterator with an empty set.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();

            foreach (TSource element in source)
            {

                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }

            }
        }

        public static string SformatujUrlDlaApi(string inputUrl)
        {
            // Spaces are removed everywhere, not only at the ends, and Trim then strips any other
            // surrounding whitespace.
            string url = inputUrl.Replace(" ", "");
            url = url.Trim();
            if (url.Length > 7)
            {
                if (!url.Substring(0, 7).ToLower().Contains("http://") && !url.Substring(0, 8).ToLower().Contains("https://"))
                    url = "http://" + url;

                if (url.EndsWith("/"))
                    url = url.Substring(0, url.Length - 1);

                if (url.Substring(url.Length - 4, 4).ToLower() != "/api")
                    url = url + "/api";
            }
            return url;
        }

        public static string SformatujUrlDlaNazwyBazy(string inputUrl)
        {
            string url = inputUrl;

            if (url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1);

            url = url.Replace(" ", "").Replace("https://", "").Replace("http://", "")
                                    .Replace("www.", "").Replace("/api/", "").Replace("/api", "").Replace("/", "_")
                                    .Replace("\\", "_").Replace(",", "_").Replace(".", "_").Replace("-", "_");

            return url;
        }

        /// <summary>
        /// A zero index counts as one, so 0 and 1 give the same value. The decimal quotient is
        /// truncated: i = 1 and count = 3 give 33. A count of zero throws DivideByZeroException.
        /// </summary>
        public static int LiczProcent(int i, int count)
        {
            if (i == 0) i = 1;

            return (int)(((decimal)i / count) * 100);
        }       
    }

    public static class FunkcjeUI
    {
        /// <summary>
        /// The synchronous Invoke at Render priority returns only after the dispatcher has reached
        /// that priority, so pending Render-or-higher work such as layout and drawing runs first.
        /// The second empty delegate is merely queued on the application dispatcher, without
        /// waiting.
        /// </summary>
        public static void Refresh(this UIElement uiElement)
        {
            Action EmptyDelegate = delegate () { };
            uiElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
        }

        /// <summary>
        /// Prefixes the message with the current local date and time. Once more than 3000 entries
        /// exist, all of them are cleared before adding, so the list never exceeds 3001. Errors,
        /// warnings and successes take their colours from UstawieniaGlobalne, StartSynchro is bold
        /// and Sync normal, and any other kind keeps the default style. The view then scrolls to
        /// the new last item.
        /// </summary>
        public static void DodajLogListBox(ListBox listBox, SGTHelper.PreEncjeERP.WiadomoscLoga wiadomosc)
        {
            //czyszczenie gdyby było za dużo itemów
            if(listBox.Items.Count > 3000)
            {
                listBox.Items.Clear();
            }

            var item = new ListBoxItem();
            item.Content = DateTime.Now.ToString() + ": " + wiadomosc.Wiadomosc;
            switch (wiadomosc.RodzajInfo)
            {
                case SGTHelper.PreEncjeERP.ERodzajInfo.Blad:
                    item.Foreground = UstawieniaGlobalne.KolorBledu;
                    break;
                case SGTHelper.PreEncjeERP.ERodzajInfo.Ostrzezenie:
                    item.Foreground = UstawieniaGlobalne.KolorOstrzezenia;
                    break;
                case SGTHelper.PreEncjeERP.ERodzajInfo.Sukces:
                    item.Foreground = UstawieniaGlobalne.KolorSukces;
                    break;
                case SGTHelper.PreEncjeERP.ERodzajInfo.StartSynchro:
                    item.FontWeight = FontWeights.Bold;
                    break;
                case SGTHelper.PreEncjeERP.ERodzajInfo.Sync:
                    item.FontWeight = FontWeights.Normal;
                    break;
            }
            listBox.Items.Add(item);
            listBox.ScrollIntoView(listBox.Items[listBox.Items.Count - 1]);
        }
    }
    
/// <summary>
/// Encja używana do pokazywania listy kolejki sync, gdzie wyświetlana jest op. wymagane dwa parametry, aby ukryć spinner i pokazać "kulkę"
/// </summary>
    public class KolejkaListBoxItem
    {
        public string Name { get; set; }
        /// <summary>
        /// Visibility is kept as text for binding; the defaults already hide the spinner and show
        /// the dot.
        /// </summary>
        public string ShowSpinner { get; set; } = "Collapsed";
        public string ShowDot { get; set; } = "Visible";
        public string Color { get; set; }
    }

    public class SyncElementKolejki
    {
        /// <summary>
        /// Initialized to the local time when the object is constructed.
        /// </summary>
        public DateTime DataDodaniaDoKolejki { get; set; } = DateTime.Now;
        public PartnerUstawienia PartnerUstawienia { get; set; }
        public DateTime? DataOstatniejOperacji { get; set; }
        public bool CzyPracuje { get; set; }
        public bool CzyBylBladPolaczeniaAPI { get; set; }
    }

    public class UstawieniaUI
    {
        public string SQL_Server { get; set; } = "localhost\\INSERTGT";
        public string SQL_Database { get; set; } = "";
        public string SQL_User { get; set; } = "sa";
        public string SQL_Pass { get; set; } = "";
        public bool SQL_Authentication { get; set; } = false;
        public string SGT_Operator { get; set; } = "";
        public string SGT_OperatorPass { get; set; } = "";

        /// <summary>
        /// Starts false on every new instance.
        /// </summary>
        public bool SQL_ConfiguredOk { get; set; } = false;

        /// <summary>
        /// A public field rather than a property; it starts as an empty list, so it is not null on
        /// a new instance.
        /// </summary>
        public List<PartnerUstawienia> Partnerzy = new List<PartnerUstawienia>();

        public string ApiAddress { get; set; } = "service.example/";
        public string ApiProtocol { get; set; } = "https://";

        //pozycja i rozmiar okna
        public double Window_posY { get; set; }
        public double Window_posX { get; set; }
        public double Window_width { get; set; }
        public double Window_height { get; set; }        
        public bool Window_StateMaxim { get; set; } = false;
    }

    public class PartnerUstawienia
    {
        public string KodPartnera { get; set; }
        public string NazwaCennikaKatalogowego { get; set; } = "Detaliczny";
        public string NazwaCennikaZakupu { get; set; } = "Kartotekowa";
        public string Token { get; set; }
        public bool SyncProduktow { get; set; }
        public int SyncProduktowInterwal { get; set; }
        /// <summary>
        /// These recognition modes are public fields with defaults, unlike the neighbouring
        /// properties. Products, both here and for documents, are matched by Kod, and customers by
        /// Email, unless the values are changed.
        /// </summary>
        public SGTHelper.ERozpoznajTowarWg RozpoznawanieProduktow = SGTHelper.ERozpoznajTowarWg.Kod;
        public bool PobierajZdjecia { get; set; }
        public bool DodajZnacznikDoSklepu { get; set; }
        public bool AktualizujTylkoCeny { get; set; }
        public bool SyncStanow { get; set; }
        public string SyncStanowMagazynSymbol { get; set; } = "";

        public bool SyncKontrahentow { get; set; }
        public int SyncKontrahentowInterwal { get; set; }

        public SGTHelper.ERozpoznajKontrahentaWg RozpoznawanieKontrahentow = SGTHelper.ERozpoznajKontrahentaWg.Email;

        public bool SyncDokumentow { get; set; }
        public int SyncDokumentowInterwal { get; set; }
        public string MagazynSymbol { get; set; } = "";
        public string Kategoria { get; set; } = "";

        public SGTHelper.ERozpoznajTowarWg Dokumenty_RozpoznawanieProduktow = SGTHelper.ERozpoznajTowarWg.Kod;
        public SGTHelper.EGdyNieRozpoznanoTowaru Dokumenty_GdyNieZnalezionoTw = SGTHelper.EGdyNieRozpoznanoTowaru.Szukaj;

    }   

    

    public static class WpfExtensions
    {
        /// <summary>
        /// Lets a WPF visual serve as the owner where Windows Forms expects an IWin32Window. The
        /// visual must be shown inside an HwndSource; otherwise source is null and reading Handle
        /// throws NullReferenceException.
        /// </summary>
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Visual visual)
        {
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            return new OldWindow(source.Handle);
        }
        private class OldWindow : System.Windows.Forms.IWin32Window
        {
            private readonly IntPtr _handle;
            public OldWindow(IntPtr handle)
            {
                _handle = handle;
            }

            #region IWin32Window Members
            /// <summary>
            /// Explicit implementation, so Handle is reachable only through the IWin32Window
            /// interface.
            /// </summary>
            IntPtr System.Windows.Forms.IWin32Window.Handle
            {
                get { return _handle; }
            }
            #endregion
        }
    }

}
