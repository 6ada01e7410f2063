// Stand-in for the ERP's (Subiekt GT's) automation layer: matching rules, flag names and the company's dictionaries.
using System.Collections.Generic;
using System.Linq;

namespace SGTHelper
{
    public enum ERozpoznajTowarWg
    {
        Kod,
        IndeksKontrahenta
    }

    public enum ERozpoznajKontrahentaWg
    {
        Email,
        NIP
    }

    /// <summary>
    /// Szukaj: a product is looked for by the chosen rule; when none is found, the document is not created.
    /// </summary>
    public enum EGdyNieRozpoznanoTowaru
    {
        Szukaj
    }

    // The lists hand out the same entries on every call, so a combo box filled from one call finds
    // the entry picked from another.
    public class RozpoznawanieKlientow
    {
        private static readonly List<RozpoznawanieKlientow> lista = new List<RozpoznawanieKlientow>
        {
            new RozpoznawanieKlientow { Nazwa = "Adres e-mail", RozpoznawanieWg = ERozpoznajKontrahentaWg.Email },
            new RozpoznawanieKlientow { Nazwa = "NIP", RozpoznawanieWg = ERozpoznajKontrahentaWg.NIP }
        };

        public string Nazwa { get; private set; }
        public ERozpoznajKontrahentaWg RozpoznawanieWg { get; private set; }

        public static List<RozpoznawanieKlientow> PobierzListe()
        {
            return lista.ToList();
        }
    }

    public class RozpoznawanieTowarow
    {
        private static readonly List<RozpoznawanieTowarow> lista = new List<RozpoznawanieTowarow>
        {
            new RozpoznawanieTowarow { Nazwa = "Symbol", RozpoznawanieWg = ERozpoznajTowarWg.Kod },
            new RozpoznawanieTowarow { Nazwa = "Symbol u dostawcy", RozpoznawanieWg = ERozpoznajTowarWg.IndeksKontrahenta }
        };

        public string Nazwa { get; private set; }
        public ERozpoznajTowarWg RozpoznawanieWg { get; private set; }

        public static List<RozpoznawanieTowarow> PobierzListe()
        {
            return lista.ToList();
        }
    }

    public class GdyNieZnalezionoTw
    {
        private static readonly List<GdyNieZnalezionoTw> lista = new List<GdyNieZnalezionoTw>
        {
            new GdyNieZnalezionoTw { Nazwa = "Szukaj, a gdy brak - nie twórz dokumentu", GdyNieMaTw = EGdyNieRozpoznanoTowaru.Szukaj }
        };

        public string Nazwa { get; private set; }
        public EGdyNieRozpoznanoTowaru GdyNieMaTw { get; private set; }

        public static List<GdyNieZnalezionoTw> PobierzListe()
        {
            return lista.ToList();
        }
    }

    /// <summary>
    /// Names of the document flags the program sets on FZ and ZD.
    /// </summary>
    public static class FlagiErpLinker
    {
        public const string Pomin = "Pomiń";
        public const string Wyslany = "Wysłany";
        public const string Odebrany = "Odebrany";
        public const string Zrealizowany = "Zrealizowany";
        public const string Zafakturowany = "Zafakturowany";
    }

    public class PoziomCenowy
    {
        public string Nazwa { get; set; }
    }

    public class Magazyn
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
    }

    public class KategoriaDokumentu
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
    }

    public class InsUzytkownik
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string Imie { get; set; }
        public string Nazwisko { get; set; }
        public string Operator => Login;
    }
}
