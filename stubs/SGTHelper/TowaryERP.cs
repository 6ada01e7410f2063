// Stand-in for the ERP's (Subiekt GT's) automation layer: goods, their prices and pictures, and the partner's stock as a PW.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SGTHelper.Dane;
using SGTHelper.PreEncjeERP;

namespace SGTHelper
{
    public class TowaryERP
    {
        private readonly SGTHelperCore core;

        internal TowaryERP(SGTHelperCore core)
        {
            this.core = core;
        }

        public BackgroundWorker Worker { get; set; }

        /// <summary>
        /// The id of the good with the same symbol (Kod) or supplier's symbol (IndeksKontrahenta), else 0.
        /// </summary>
        public int CzyIstnieje(PreTowar towar, ERozpoznajTowarWg wg)
        {
            return core.Wykonaj(p => Znajdz(p, towar, wg)?.Id ?? 0);
        }

        public int Dodaj(PreTowar towar)
        {
            return core.Wykonaj(p =>
            {
                if (string.IsNullOrWhiteSpace(towar.Symbol))
                    throw new Exception("Towar \"" + towar.Nazwa + "\" nie ma symbolu.");
                if (Znajdz(p, towar, ERozpoznajTowarWg.Kod) != null)
                    throw new Exception("Towar o symbolu " + towar.Symbol + " już istnieje.");

                Towar nowy = new Towar
                {
                    Id = Podmiot.NastepneId(p.Towary.Select(t => t.Id)),
                    Dane = BezZdjec(towar),
                    DoSklepu = core.Ustawienia.Towary_UstawZnacznikDoSklepu
                };
                UstawCeny(nowy, towar);
                p.Towary.Add(nowy);
                return nowy.Id;
            });
        }

        /// <summary>
        /// Updates the good (its symbol stays), or only its prices when Towary_AktualizujTylkoCeny.
        /// </summary>
        public void Aktualizuj(int id, PreTowar towar)
        {
            core.Wykonaj(p =>
            {
                Towar t = p.ZnajdzTowar(id);
                if (!core.Ustawienia.Towary_AktualizujTylkoCeny)
                {
                    string symbol = t.Dane.Symbol;
                    t.Dane = BezZdjec(towar);
                    t.Dane.Symbol = symbol;
                    t.DoSklepu |= core.Ustawienia.Towary_UstawZnacznikDoSklepu;
                }
                UstawCeny(t, towar);
            });
        }

        /// <summary>
        /// Keeps the good's pictures when Towary_DodawajZdjecia; a picture that was not given keeps the old one.
        /// </summary>
        public void DodajZdjecia(int id, PreTowar towar)
        {
            core.Wykonaj(p =>
            {
                Towar t = p.ZnajdzTowar(id);
                if (!core.Ustawienia.Towary_DodawajZdjecia)
                    return;
                if (towar.ZdjecieDomyslne != null)
                    t.ZdjecieDomyslne = towar.ZdjecieDomyslne;
                if (towar.Zdjecia.Count > 0)
                    t.Zdjecia = towar.Zdjecia.ToList();
            });
        }

        /// <summary>
        /// True when the warehouse holds no document but this partner's PW (its subtitle is the partner's code).
        /// </summary>
        public bool CzyMagazynPusty(int magazynId, string kodPartnera)
        {
            return core.Wykonaj(p => p.Dokumenty.All(d => d.MagazynId != magazynId || (d.Typ == "PW" && d.Podtytul == kodPartnera)));
        }

        public bool UsunPW(int magazynId)
        {
            return core.Wykonaj(p =>
            {
                if (!p.Magazyny.Any(m => m.Id == magazynId))
                    return false;
                p.Dokumenty.RemoveAll(d => d.MagazynId == magazynId && d.Typ == "PW");
                return true;
            });
        }

        /// <summary>
        /// Adds one PW of the partner with these quantities, valued at the purchase price level; returns its number.
        /// </summary>
        public string DodajStanyPw(int magazynId, string kodPartnera, List<TwStanInfo> stany)
        {
            return core.Wykonaj(p =>
            {
                p.SprawdzMagazyn(magazynId);
                Dokument pw = p.NowyDokument("PW");
                pw.MagazynId = magazynId;
                pw.Podtytul = kodPartnera;
                foreach (TwStanInfo stan in stany)
                {
                    Towar t = p.ZnajdzTowar(stan.TwId);
                    pw.Pozycje.Add(new Pozycja { TowarId = t.Id, Ilosc = stan.Stan, CenaNetto = t.Cena(core.Ustawienia.PoziomCenZakupu) });
                }
                p.Dokumenty.Add(pw);
                return pw.NumerPelny;
            });
        }

        internal static string Klucz(PreTowar towar, ERozpoznajTowarWg wg)
        {
            return ((wg == ERozpoznajTowarWg.Kod ? towar?.Symbol : towar?.SymbolDostawcy) ?? "").Trim();
        }

        internal static Towar Znajdz(Podmiot p, PreTowar towar, ERozpoznajTowarWg wg)
        {
            string szukany = Klucz(towar, wg);
            if (szukany == "")
                return null;
            return p.Towary.FirstOrDefault(t => string.Equals(Klucz(t.Dane, wg), szukany, StringComparison.OrdinalIgnoreCase));
        }

        private static PreTowar BezZdjec(PreTowar towar)
        {
            PreTowar kopia = SGTHelperCore.Kopia(towar);
            kopia.ZdjecieDomyslne = null;
            kopia.Zdjecia.Clear();
            return kopia;
        }

        private void UstawCeny(Towar t, PreTowar towar)
        {
            UstawCene(t, core.Ustawienia.PoziomCenSprzedazy, towar.CenaNetto);
            UstawCene(t, core.Ustawienia.PoziomCenZakupu, towar.CenaKartotekowaNetto);
        }

        private static void UstawCene(Towar t, PoziomCenowy poziom, decimal netto)
        {
            if (poziom == null)
                return;
            CenaTowaru cena = t.Ceny.FirstOrDefault(c => c.Cennik == poziom.Nazwa);
            if (cena == null)
            {
                cena = new CenaTowaru { Cennik = poziom.Nazwa };
                t.Ceny.Add(cena);
            }
            cena.Netto = netto;
        }
    }
}
