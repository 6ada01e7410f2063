// Stand-in for the ERP's (Subiekt GT's) automation layer: the company as kept in Podmioty/<baza>.xml (XmlSerializer).
using System;
using System.Collections.Generic;
using System.Linq;
using SGTHelper.PreEncjeERP;

namespace SGTHelper.Dane
{
    public class Podmiot
    {
        public string Nazwa { get; set; }
        public string NIP { get; set; }
        public string Wersja { get; set; }
        public bool Czerwony { get; set; }
        public bool Zielony { get; set; }
        public List<OperatorPodmiotu> Operatorzy { get; set; } = new List<OperatorPodmiotu>();
        public List<PoziomCenowy> Cenniki { get; set; } = new List<PoziomCenowy>();
        public List<Magazyn> Magazyny { get; set; } = new List<Magazyn>();
        public List<KategoriaDokumentu> Kategorie { get; set; } = new List<KategoriaDokumentu>();
        public List<Flaga> Flagi { get; set; } = new List<Flaga>();
        public List<Towar> Towary { get; set; } = new List<Towar>();
        public List<Kontrahent> Kontrahenci { get; set; } = new List<Kontrahent>();
        public List<Dokument> Dokumenty { get; set; } = new List<Dokument>();

        internal static int NastepneId(IEnumerable<int> ids)
        {
            return ids.DefaultIfEmpty().Max() + 1;
        }

        internal Towar ZnajdzTowar(int id)
        {
            return Towary.FirstOrDefault(t => t.Id == id) ?? throw new Exception("Nie znaleziono towaru o ID=" + id + ".");
        }

        internal Kontrahent ZnajdzKontrahenta(int id)
        {
            return Kontrahenci.FirstOrDefault(k => k.Id == id) ?? throw new Exception("Nie znaleziono kontrahenta o ID=" + id + ".");
        }

        internal Dokument ZnajdzDokument(int id)
        {
            return Dokumenty.FirstOrDefault(d => d.Id == id) ?? throw new Exception("Nie znaleziono dokumentu o ID=" + id + ".");
        }

        internal void SprawdzMagazyn(int magazynId)
        {
            if (!Magazyny.Any(m => m.Id == magazynId))
                throw new Exception("Nie znaleziono magazynu o ID=" + magazynId + ".");
        }

        /// <summary>
        /// A new document of the given type (FZ, ZD, PW), dated now and numbered on within its type and year,
        /// e.g. "FZ 3/2026". It is not yet in the company.
        /// </summary>
        internal Dokument NowyDokument(string typ)
        {
            DateTime teraz = DateTime.Now;
            int numer = NastepneId(Dokumenty.Where(d => d.Typ == typ && d.Data.Year == teraz.Year).Select(d => d.Numer));
            return new Dokument
            {
                Id = NastepneId(Dokumenty.Select(d => d.Id)),
                Typ = typ,
                Numer = numer,
                NumerPelny = typ + " " + numer + "/" + teraz.Year,
                Data = teraz
            };
        }
    }

    public class OperatorPodmiotu
    {
        public string Login { get; set; }
        public string Haslo { get; set; }
    }

    /// <summary>
    /// A document flag; Grupa is the document type it belongs to (FZ or ZD).
    /// </summary>
    public class Flaga
    {
        public string Nazwa { get; set; }
        public string Grupa { get; set; }
    }

    public class Towar
    {
        public int Id { get; set; }
        public PreTowar Dane { get; set; }
        public List<CenaTowaru> Ceny { get; set; } = new List<CenaTowaru>();
        public bool DoSklepu { get; set; }
        public byte[] ZdjecieDomyslne { get; set; }
        public List<byte[]> Zdjecia { get; set; } = new List<byte[]>();

        internal decimal Cena(PoziomCenowy poziom)
        {
            return Ceny.FirstOrDefault(c => c.Cennik == poziom?.Nazwa)?.Netto ?? 0;
        }
    }

    public class CenaTowaru
    {
        public string Cennik { get; set; }
        public decimal Netto { get; set; }
    }

    public class Kontrahent
    {
        public int Id { get; set; }
        public PreKlient Dane { get; set; }
    }

    public class Dokument
    {
        public int Id { get; set; }
        public string Typ { get; set; }
        public int Numer { get; set; }
        public string NumerPelny { get; set; }
        public string NumerZewnetrzny { get; set; }
        public string Podtytul { get; set; }
        public string Flaga { get; set; }
        public int KlientId { get; set; }
        public int MagazynId { get; set; }
        public int KategoriaId { get; set; }
        public DateTime Data { get; set; }
        public List<Pozycja> Pozycje { get; set; } = new List<Pozycja>();
    }

    public class Pozycja
    {
        public int TowarId { get; set; }
        public decimal Ilosc { get; set; }
        public decimal CenaNetto { get; set; }
    }
}
