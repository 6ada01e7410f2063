// Stand-in for the ERP's (Subiekt GT's) automation layer: opens a company kept in Podmioty/<baza>.xml beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SGTHelper.Dane;

namespace SGTHelper
{
    public class SGTHelperCore
    {
        private const string CennikKartotekowy = "Kartotekowa";

        // The program's three background workers and its window use the helper at the same time:
        // every read or change of the open company goes through this one lock.
        private readonly object blokada = new object();
        private Podmiot podmiot;
        private string plikPodmiotu;

        public SGTHelperCore()
        {
            Towary = new TowaryERP(this);
            Klienci = new KlienciERP(this);
            Dokumenty = new DokumentyERP(this);
        }

        public UstawieniaERP Ustawienia { get; } = new UstawieniaERP();
        public TowaryERP Towary { get; }
        public KlienciERP Klienci { get; }
        public DokumentyERP Dokumenty { get; }

        public string WersjaPodmiotu => Wykonaj(p => p.Wersja);

        /// <summary>
        /// Opens the company named baza and checks the operator's login and password. The host
        /// program's window (pokazOkno) and its SQL Server connection are not needed by the stand-in.
        /// </summary>
        public void Uruchom(bool pokazOkno, string serwer, string baza, bool autentykacjaWindows, string uzytkownikSql, string hasloSql, string operatorErp, string hasloOperatora)
        {
            Zakoncz();

            string plik = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Podmioty", (baza ?? "") + ".xml");
            if (string.IsNullOrWhiteSpace(baza) || baza.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(plik))
                throw new Exception("Nie znaleziono podmiotu \"" + baza + "\".");

            Podmiot otwierany;
            try
            {
                using (FileStream strumien = File.OpenRead(plik))
                {
                    otwierany = (Podmiot)new XmlSerializer(typeof(Podmiot)).Deserialize(strumien);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Nie udało się otworzyć podmiotu \"" + baza + "\": " + (ex.InnerException ?? ex).Message);
            }

            if (!otwierany.Operatorzy.Any(o => string.Equals(o.Login, operatorErp, StringComparison.OrdinalIgnoreCase) && (o.Haslo ?? "") == (hasloOperatora ?? "")))
                throw new Exception("Nieprawidłowy operator lub hasło w podmiocie \"" + baza + "\".");

            lock (blokada)
            {
                podmiot = otwierany;
                plikPodmiotu = plik;
            }
        }

        /// <summary>
        /// Writes the open company back to its file and closes it; with nothing open it does nothing.
        /// </summary>
        public void Zakoncz()
        {
            lock (blokada)
            {
                if (podmiot == null)
                    return;

                try
                {
                    using (MemoryStream strumien = new MemoryStream())
                    {
                        new XmlSerializer(typeof(Podmiot)).Serialize(strumien, podmiot);
                        File.WriteAllBytes(plikPodmiotu, strumien.ToArray());
                    }
                }
                finally
                {
                    podmiot = null;
                    plikPodmiotu = null;
                }
            }
        }

        /// <summary>
        /// "demo" until a company is open.
        /// </summary>
        public string NipPodmiotu()
        {
            lock (blokada)
            {
                return podmiot == null ? "demo" : podmiot.NIP;
            }
        }

        public bool CzyMaCzerwony()
        {
            return Wykonaj(p => p.Czerwony);
        }

        public bool CzyMaZielony()
        {
            return Wykonaj(p => p.Zielony);
        }

        /// <summary>
        /// The company's price lists; without zKartotekowa the list of record prices ("Kartotekowa") is left out.
        /// </summary>
        public List<PoziomCenowy> PobierzCenniki(bool zKartotekowa)
        {
            return Wykonaj(p => p.Cenniki.Where(c => zKartotekowa || c.Nazwa != CennikKartotekowy).ToList());
        }

        public List<Magazyn> Magazyny()
        {
            return Wykonaj(p => p.Magazyny.ToList());
        }

        public List<KategoriaDokumentu> KategorieDokumentow()
        {
            return Wykonaj(p => p.Kategorie.ToList());
        }

        internal T Wykonaj<T>(Func<Podmiot, T> dzialanie)
        {
            lock (blokada)
            {
                if (podmiot == null)
                    throw new InvalidOperationException("Żaden podmiot nie jest otwarty.");
                return dzialanie(podmiot);
            }
        }

        internal void Wykonaj(Action<Podmiot> dzialanie)
        {
            Wykonaj(p =>
            {
                dzialanie(p);
                return true;
            });
        }

        /// <summary>
        /// A deep copy, so the company never shares objects with the caller.
        /// </summary>
        internal static T Kopia<T>(T obiekt) where T : class
        {
            if (obiekt == null)
                return null;

            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (MemoryStream strumien = new MemoryStream())
            {
                serializer.Serialize(strumien, obiekt);
                strumien.Position = 0;
                return (T)serializer.Deserialize(strumien);
            }
        }
    }

    /// <summary>
    /// Options the program sets before it adds goods, customers or documents.
    /// </summary>
    public class UstawieniaERP
    {
        public ERozpoznajTowarWg RozpoznajTwPo_GT { get; set; }
        public ERozpoznajKontrahentaWg RozpoznajKhPo_GT { get; set; }
        public EGdyNieRozpoznanoTowaru GdyNieRozpoznanoTowaru { get; set; }
        public bool Towary_AktualizujTylkoCeny { get; set; }
        public bool Towary_UstawZnacznikDoSklepu { get; set; }
        public bool Towary_DodawajZdjecia { get; set; }
        public PoziomCenowy PoziomCenSprzedazy { get; set; }
        public PoziomCenowy PoziomCenZakupu { get; set; }
        public int MagazynId { get; set; }
        public int KategoriaDokId { get; set; }
        /// <summary>
        /// The stand-in never adds a client while creating a document: an unknown client is refused.
        /// </summary>
        public bool Kontrahenci_DodawajAutomatycznie { get; set; }
    }

    public class DbRetUni
    {
        public int ID { get; set; }
        public string Value { get; set; }
        public string Value2 { get; set; }
    }

    public class TwStanInfo
    {
        public int TwId { get; set; }
        public decimal Stan { get; set; }
    }
}
