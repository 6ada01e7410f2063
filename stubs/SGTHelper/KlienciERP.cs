// Stand-in for the ERP's (Subiekt GT's) automation layer: the company's customers and suppliers.
using System;
using System.ComponentModel;
using System.Linq;
using SGTHelper.Dane;
using SGTHelper.PreEncjeERP;

namespace SGTHelper
{
    public class KlienciERP
    {
        private readonly SGTHelperCore core;

        internal KlienciERP(SGTHelperCore core)
        {
            this.core = core;
        }

        public BackgroundWorker Worker { get; set; }

        public int CzyIstnieje(PreKlient klient, ERozpoznajKontrahentaWg wg)
        {
            return CzyIstnieje(wg == ERozpoznajKontrahentaWg.Email ? klient.Email : klient.NIP, wg);
        }

        /// <summary>
        /// The id of the customer with this e-mail (Email) or NIP (NIP), else 0.
        /// </summary>
        public int CzyIstnieje(string wartosc, ERozpoznajKontrahentaWg wg)
        {
            return core.Wykonaj(p => Znajdz(p, wartosc, wg)?.Id ?? 0);
        }

        /// <summary>
        /// pokazOkno: the host program's editing window; the stand-in has none.
        /// </summary>
        public int Dodaj(PreKlient klient, bool pokazOkno)
        {
            return core.Wykonaj(p =>
            {
                if (string.IsNullOrWhiteSpace(klient.Symbol))
                    throw new Exception("Kontrahent \"" + klient.Nazwa + "\" nie ma symbolu.");
                if (p.Kontrahenci.Any(k => string.Equals(k.Dane.Symbol, klient.Symbol.Trim(), StringComparison.OrdinalIgnoreCase)))
                    throw new Exception("Kontrahent o symbolu " + klient.Symbol + " już istnieje.");

                Kontrahent nowy = new Kontrahent
                {
                    Id = Podmiot.NastepneId(p.Kontrahenci.Select(k => k.Id)),
                    Dane = SGTHelperCore.Kopia(klient)
                };
                nowy.Dane.Symbol = klient.Symbol.Trim();
                p.Kontrahenci.Add(nowy);
                return nowy.Id;
            });
        }

        /// <summary>
        /// Updates the customer; its symbol stays. pokazOkno: see Dodaj.
        /// </summary>
        public void Aktualizuj(int id, PreKlient klient, bool pokazOkno)
        {
            core.Wykonaj(p =>
            {
                Kontrahent k = p.ZnajdzKontrahenta(id);
                string symbol = k.Dane.Symbol;
                k.Dane = SGTHelperCore.Kopia(klient);
                k.Dane.Symbol = symbol;
            });
        }

        internal static Kontrahent Znajdz(Podmiot p, string wartosc, ERozpoznajKontrahentaWg wg)
        {
            string szukana = Klucz(wartosc, wg);
            if (szukana == "")
                return null;
            return p.Kontrahenci.FirstOrDefault(k => Klucz(wg == ERozpoznajKontrahentaWg.Email ? k.Dane.Email : k.Dane.NIP, wg) == szukana);
        }

        // E-mail: trimmed, any case; NIP: letters and digits only ("521-300-00-01" is "5213000001").
        private static string Klucz(string wartosc, ERozpoznajKontrahentaWg wg)
        {
            if (wg == ERozpoznajKontrahentaWg.Email)
                return (wartosc ?? "").Trim().ToLowerInvariant();
            return new string((wartosc ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        }
    }
}
