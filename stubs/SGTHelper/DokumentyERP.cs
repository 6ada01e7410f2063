// Stand-in for the ERP's (Subiekt GT's) automation layer: the company's documents (FZ, ZD) and their flags.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SGTHelper.Dane;
using SGTHelper.PreEncjeERP;

namespace SGTHelper
{
    public class DokumentyERP
    {
        private static readonly Dictionary<ETypDokumentu_HandloMag, string> SymboleTypow = new Dictionary<ETypDokumentu_HandloMag, string>
        {
            { ETypDokumentu_HandloMag.FakturaKrajowaVAT, "FZ" },
            { ETypDokumentu_HandloMag.ZamowienieDoDostawcy, "ZD" }
        };

        private readonly SGTHelperCore core;

        internal DokumentyERP(SGTHelperCore core)
        {
            this.core = core;
        }

        public BackgroundWorker Worker { get; set; }

        /// <summary>
        /// Creates the document on Ustawienia.MagazynId and KategoriaDokId, its client found by
        /// RozpoznajKhPo_GT and its products by RozpoznajTwPo_GT; returns its ID and full number (Value).
        /// </summary>
        public DbRetUni Utworz(PreDokument dokument)
        {
            return core.Wykonaj(p =>
            {
                UstawieniaERP u = core.Ustawienia;
                string klucz = u.RozpoznajKhPo_GT == ERozpoznajKontrahentaWg.Email ? dokument.Klient?.Email : dokument.Klient?.NIP;
                Kontrahent klient = KlienciERP.Znajdz(p, klucz, u.RozpoznajKhPo_GT)
                    ?? throw new Exception("Nie znaleziono kontrahenta " + klucz + " (" + dokument.Klient?.Nazwa + ").");
                p.SprawdzMagazyn(u.MagazynId);

                Dokument nowy = p.NowyDokument(SymboleTypow[dokument.TypDokumentu]);
                nowy.KlientId = klient.Id;
                nowy.MagazynId = u.MagazynId;
                nowy.KategoriaId = u.KategoriaDokId;
                nowy.NumerZewnetrzny = dokument.NumerZewnetrzny;
                nowy.Podtytul = dokument.Podtytul;
                foreach (PrePozycja pozycja in dokument.Produkty)
                {
                    Towar towar = TowaryERP.Znajdz(p, pozycja.Towar, u.RozpoznajTwPo_GT)
                        ?? throw new Exception("Nie znaleziono towaru " + TowaryERP.Klucz(pozycja.Towar, u.RozpoznajTwPo_GT) + " (" + pozycja.Towar?.Nazwa + ").");
                    nowy.Pozycje.Add(new Pozycja { TowarId = towar.Id, Ilosc = pozycja.Ilosc, CenaNetto = pozycja.CenaNetto });
                }
                p.Dokumenty.Add(nowy);
                return new DbRetUni { ID = nowy.Id, Value = nowy.NumerPelny };
            });
        }

        /// <summary>
        /// The FZ or ZD with this id as a PreDokument, or null when there is none.
        /// </summary>
        public PreDokument Pobierz(int id)
        {
            return core.Wykonaj(p =>
            {
                Dokument d = p.Dokumenty.FirstOrDefault(x => x.Id == id);
                if (d == null)
                    return null;
                if (!SymboleTypow.ContainsValue(d.Typ))
                    throw new Exception("Dokument " + d.NumerPelny + " nie jest fakturą ani zamówieniem.");

                PreDokument wynik = new PreDokument
                {
                    TypDokumentu = SymboleTypow.First(x => x.Value == d.Typ).Key,
                    Numer = d.Numer,
                    NumerPelny = d.NumerPelny,
                    NumerZewnetrzny = d.NumerZewnetrzny,
                    Podtytul = d.Podtytul,
                    FlagaNazwa = d.Flaga,
                    DataUtworzenia = d.Data,
                    Magazyn = p.Magazyny.FirstOrDefault(m => m.Id == d.MagazynId)?.Symbol,
                    Kategoria = p.Kategorie.FirstOrDefault(k => k.ID == d.KategoriaId)?.Nazwa,
                    Klient = SGTHelperCore.Kopia(p.Kontrahenci.FirstOrDefault(k => k.Id == d.KlientId)?.Dane)
                };
                foreach (Pozycja pozycja in d.Pozycje)
                {
                    wynik.Produkty.Add(new PrePozycja { Towar = SGTHelperCore.Kopia(p.ZnajdzTowar(pozycja.TowarId).Dane), Ilosc = pozycja.Ilosc, CenaNetto = pozycja.CenaNetto });
                }
                return wynik;
            });
        }

        /// <summary>
        /// The supplier's ZD dated from od on that have no subtitle yet (not sent).
        /// </summary>
        public List<DbRetUni> ZnajdzZdDoWyslania(int idDostawcy, DateTime od)
        {
            return ZnajdzZD(idDostawcy, od, false);
        }

        /// <summary>
        /// The supplier's ZD dated from od on that have a subtitle (the service's id, in Value2).
        /// </summary>
        public List<DbRetUni> ZnajdzWyslaneZD(int idDostawcy, DateTime od)
        {
            return ZnajdzZD(idDostawcy, od, true);
        }

        public void DopiszPodTytul(int id, string podtytul)
        {
            core.Wykonaj(p => { p.ZnajdzDokument(id).Podtytul = podtytul; });
        }

        /// <summary>
        /// Sets a flag the company has for the document's type (see UzupelnijFlagi_FZ / _ZD).
        /// </summary>
        public void UstawFlage(int id, string flaga)
        {
            core.Wykonaj(p =>
            {
                Dokument d = p.ZnajdzDokument(id);
                if (!p.Flagi.Any(f => f.Grupa == d.Typ && f.Nazwa == flaga))
                    throw new Exception("Podmiot nie ma flagi \"" + flaga + "\" dla dokumentów " + d.Typ + ".");
                d.Flaga = flaga;
            });
        }

        public void UzupelnijFlagi_FZ()
        {
            UzupelnijFlagi("FZ");
        }

        public void UzupelnijFlagi_ZD()
        {
            UzupelnijFlagi("ZD");
        }

        private void UzupelnijFlagi(string grupa)
        {
            string[] nazwy = { FlagiErpLinker.Pomin, FlagiErpLinker.Wyslany, FlagiErpLinker.Odebrany, FlagiErpLinker.Zrealizowany, FlagiErpLinker.Zafakturowany };
            core.Wykonaj(p =>
            {
                foreach (string nazwa in nazwy.Where(n => !p.Flagi.Any(f => f.Grupa == grupa && f.Nazwa == n)))
                    p.Flagi.Add(new Flaga { Nazwa = nazwa, Grupa = grupa });
            });
        }

        private List<DbRetUni> ZnajdzZD(int idDostawcy, DateTime od, bool wyslane)
        {
            return core.Wykonaj(p => p.Dokumenty
                .Where(d => d.Typ == "ZD" && d.KlientId == idDostawcy && d.Data >= od && string.IsNullOrEmpty(d.Podtytul) != wyslane)
                .Select(d => new DbRetUni { ID = d.Id, Value = d.NumerPelny, Value2 = d.Podtytul })
                .ToList());
        }
    }
}
