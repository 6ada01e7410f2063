// Stand-in for the ERP's (Subiekt GT's) automation layer: the entities the program hands to it and gets back.
using System;
using System.Collections.Generic;

namespace SGTHelper.PreEncjeERP
{
    public enum ERodzajInfo
    {
        Blad,
        Ostrzezenie,
        Sukces,
        StartSynchro,
        Sync
    }

    public class WiadomoscLoga
    {
        public WiadomoscLoga(string wiadomosc, ERodzajInfo rodzajInfo)
        {
            Wiadomosc = wiadomosc;
            RodzajInfo = rodzajInfo;
        }

        public string Wiadomosc { get; }
        public ERodzajInfo RodzajInfo { get; }
    }

    public class PreAdres
    {
        public string Nazwa { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string NrLokalu { get; set; }
        public string Kod { get; set; }
        public string Miasto { get; set; }
        public string Wojewodztwo { get; set; }
        public string Panstwo { get; set; }
    }

    public class PreKlient
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string NazwaPelna { get; set; }
        public string NIP { get; set; }
        public string NIPUE { get; set; }
        public string UePrefix { get; set; }
        public string REGON { get; set; }
        public string Email { get; set; }
        public string Telefon { get; set; }
        public string TelefonKom { get; set; }
        public string OsobaImie { get; set; }
        public string OsobaNazwisko { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string NrLokalu { get; set; }
        public string KodPocztowy { get; set; }
        public string Wojewodztwo { get; set; }
        public string Panstwo { get; set; }
        public PreAdres AdresKoresp { get; set; }
        public PreAdres AdresDostawy { get; set; }
        public string Branza { get; set; }
        public string Grupa { get; set; }
        public string Cennik { get; set; }
        public string RabatNazwa { get; set; }
        public string Waluta { get; set; }
        public string RachunekNumer { get; set; }
        public string RachunekBank { get; set; }
        public bool GotowkaDomyslnie { get; set; }
        public bool KartaKredytowaDomyslnie { get; set; }
        public bool PozyczkaDomyslnie { get; set; }
        public bool PrzelewemDomyslnie { get; set; }
        public bool KredytKupiecki { get; set; }
        public bool KredytKupieckiDomyslnie { get; set; }
        public int KredytKupieckiIloscDni { get; set; }
        public int KredytKupieckiMaxDokumentow { get; set; }
        public decimal KredyKupieckiMaxWartoscDokumentu { get; set; }
        public decimal KredytKupieckiMaxWartoscOgolna { get; set; }
        public int KredytKupieckiMaxDniSpoznienia { get; set; }
        public string TransVatSp { get; set; }
        public string TransVatSpFw { get; set; }
        public string TransVatZak { get; set; }
        public string TransVatZakFw { get; set; }
        public bool ZgodaMarketing { get; set; }
        public bool ZgodaNewsletterEmail { get; set; }
        public bool ZgodaRodo { get; set; }
        public string Uwagi { get; set; }
        public string PoleWlasne1 { get; set; }
        public string PoleWlasne2 { get; set; }
        public string PoleWlasne3 { get; set; }
        public string PoleWlasne4 { get; set; }
        public string PoleWlasne5 { get; set; }
        public string PoleWlasne6 { get; set; }
        public string PoleWlasne7 { get; set; }
        public string PoleWlasne8 { get; set; }
        public List<string> Cechy { get; set; } = new List<string>();
    }

    public class PreDodatkowaJm
    {
        public string DodJm { get; set; }
        public decimal Przelicznik { get; set; }
        public bool CzyPorownawcza { get; set; }
    }

    public class PreTowar
    {
        public enum ERodzajTowaru
        {
            Towar,
            Usluga,
            Opakowanie,
            KosztDodatkowy
        }

        public ERodzajTowaru Rodzaj { get; set; }
        public string Symbol { get; set; }
        public string SymbolDostawcy { get; set; }
        public string SymbolProducenta { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public string OpisPelny { get; set; }
        public string Uwagi { get; set; }
        public string Grupa { get; set; }
        public string NazwaDostawcy { get; set; }
        public string NazwaProducenta { get; set; }
        public string AdresWWW { get; set; }
        public string JM { get; set; }
        public List<PreDodatkowaJm> DodatkoweJm { get; set; } = new List<PreDodatkowaJm>();
        public string KodKreskowy { get; set; }
        public List<string> KodyKreskoweDodatkowe { get; set; } = new List<string>();
        public string PLU { get; set; }
        public string KodCN { get; set; }
        public string KodGTU { get; set; }
        public string PKWiU { get; set; }
        public string SWW { get; set; }
        public string IntrastatKodKraju { get; set; }
        public string ProduktPowiazany { get; set; }
        public decimal CenaNetto { get; set; }
        public decimal CenaKartotekowaNetto { get; set; }
        public decimal Vat { get; set; }
        public bool PodlegaAkcyzie { get; set; }
        public decimal AkcyzaCena { get; set; }
        public bool KontrolaTerminuWaznosci { get; set; }
        public int KontrolaTerminuIloscDni { get; set; }
        public decimal StanMin { get; set; }
        public decimal Dlugosc { get; set; }
        public decimal Szerokosc { get; set; }
        public decimal Wysokosc { get; set; }
        public decimal Waga { get; set; }
        public decimal Objetosc { get; set; }
        public string PoleWlasne1 { get; set; }
        public string PoleWlasne2 { get; set; }
        public string PoleWlasne3 { get; set; }
        public string PoleWlasne4 { get; set; }
        public string PoleWlasne5 { get; set; }
        public string PoleWlasne6 { get; set; }
        public string PoleWlasne7 { get; set; }
        public string PoleWlasne8 { get; set; }
        public List<string> Cechy { get; set; } = new List<string>();
        public byte[] ZdjecieDomyslne { get; set; }
        public List<byte[]> Zdjecia { get; set; } = new List<byte[]>();
    }

    public enum ETypDokumentu_HandloMag
    {
        FakturaKrajowaVAT,
        ZamowienieDoDostawcy
    }

    public class PrePozycja
    {
        public PreTowar Towar { get; set; }
        public decimal Ilosc { get; set; }
        public decimal CenaNetto { get; set; }
    }

    public class PreDokument
    {
        public ETypDokumentu_HandloMag TypDokumentu { get; set; }
        public int? Numer { get; set; }
        public string NumerPelny { get; set; }
        public string NumerZewnetrzny { get; set; }
        public string Podtytul { get; set; }
        public DateTime DataUtworzenia { get; set; }
        public string Magazyn { get; set; }
        public string Kategoria { get; set; }
        public string FlagaNazwa { get; set; }
        public PreKlient Klient { get; set; }
        public List<PrePozycja> Produkty { get; set; } = new List<PrePozycja>();
    }
}
