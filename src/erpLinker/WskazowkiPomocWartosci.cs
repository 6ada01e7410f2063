/*
 * Texts of the context help that WskazowkiPomoc shows: one method for each screen or group, each
 * filling the help TextBlock with a bold title and a few lines.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace erpLinker.WskazowkiPomocNs
{
    /// <summary>
    /// The class holds no state. Each method writes only into the TextBlock it is handed, and all
    /// of them go through Wypelnij, so the layout of every help text is set in one place.
    /// </summary>
    public static class WskazowkiPomocWartosci
    {
        /// <summary>
        /// The text says an older installed version is marked red, but this method only writes the
        /// words and marks nothing itself.
        /// </summary>
        public static void Pobierz_GroupBoxInfo(TextBlock tb)
        {
            Wypelnij(tb, "Informacje",
                "Wersja zainstalowana to wersja tego programu, a wersja najnowsza to ostatnia wydana. Gdy zainstalowana jest starsza, jest oznaczona na czerwono - pobierz nową ze strony programu.",
                "Wersja podmiotu i obsługa flag są odczytywane z Subiekta GT po uruchomieniu Sfery. Flagi służą do oznaczania stanu zamówień do dostawców.");
        }

        public static void Pobierz_GroupBoxPolaczenieZBaza(TextBlock tb)
        {
            // The doubled backslash in the C# literal is displayed as localhost\INSERTGT, the same
            // value UstawieniaUI gives SQL_Server by default.
            Wypelnij(tb, "Połączenie z bazą danych",
                "Podaj nazwę serwera SQL, na którym pracuje Subiekt GT (np. localhost\\INSERTGT), oraz użytkownika i hasło, albo zaznacz autentykację Windows.",
                "Przycisk Testuj (lub Enter) łączy się z serwerem i wczytuje listę podmiotów. Po udanym połączeniu program łączy się sam przy następnym uruchomieniu.");
        }

        public static void Pobierz_GroupBoxPolaczenieErp(TextBlock tb)
        {
            Wypelnij(tb, "Połączenie z Subiektem GT",
                "Wybierz podmiot, operatora i wpisz jego hasło, a następnie kliknij Uruchom Sferę.",
                "Po uruchomieniu Sfery program wczytuje ustawienia partnerów i kolejki synchronizacji towarów, kontrahentów i dokumentów. Podmiot musi poprawnie uruchamiać się w Subiekcie GT na tym stanowisku.");
        }

        public static void Pobierz_Partnerzy_ListaGoupBoxDokumenty(TextBlock tb)
        {
            Wypelnij(tb, "Dokumenty",
                "Faktury wystawione przez partnera są pobierane do Subiekta jako dokumenty zakupu na wybrany magazyn i z wybraną kategorią. Towary na nich są rozpoznawane po wybranym polu - najlepiej tym samym co przy synchronizacji produktów.",
                "Zamówienia do dostawcy (ZD) wystawione na partnera (kontrahenta z jego NIP-em) są wysyłane do serwisu, a ich stan jest oznaczany flagami. ZD z flagą Pomiń nie są wysyłane.");
        }

        public static void Pobierz_Partnerzy_Lista(TextBlock tb)
        {
            // This text only tells the user about the package-minimum interval and the
            // one-partner-per-stock-warehouse rule; this method checks neither.
            Wypelnij(tb, "Partnerzy",
                "Dodaj partnera, podając jego kod i token otrzymany od partnera. Po wybraniu partnera z listy program pobiera jego pakiet i pokazuje, co można synchronizować.",
                "Zaznacz synchronizację kontrahentów, produktów, stanów i dokumentów oraz ich interwał (nie mniejszy niż minimum pakietu) i kliknij Zapisz. Magazyn stanów może należeć tylko do jednego partnera.");
        }

        /// <summary>
        /// This method, Pobierz_DomyslnaKontrahenci and Pobierz_DomyslnaDokumenty end with the same
        /// sentence on Wstrzymaj wszystkie, so any change to that wording belongs in all three.
        /// </summary>
        public static void Pobierz_DomyslnaProdukty(TextBlock tb)
        {
            Wypelnij(tb, "Synchronizacja produktów",
                "Co minutę program sprawdza kolejkę i synchronizuje jednego partnera, któremu minął interwał: pobiera jego produkty, dodaje lub aktualizuje towary w Subiekcie, a gdy jest to włączone, pobiera zdjęcia.",
                "Stany są zapisywane jednym dokumentem PW na magazynie partnera, który nie może zawierać innych dokumentów. Wstrzymaj wszystkie przerywa bieżącą synchronizację i wstrzymuje następne do zapisania ustawień partnera lub ponownego uruchomienia Sfery.");
        }

        public static void Pobierz_DomyslnaKontrahenci(TextBlock tb)
        {
            Wypelnij(tb, "Synchronizacja kontrahentów",
                "Co minutę program sprawdza kolejkę i synchronizuje jednego partnera, któremu minął interwał: pobiera kontrahentów z jego serwisu i dodaje ich do Subiekta lub aktualizuje.",
                "Kontrahenci są rozpoznawani po adresie e-mail lub po NIP-ie, zgodnie z ustawieniem partnera. Wstrzymaj wszystkie przerywa bieżącą synchronizację i wstrzymuje następne do zapisania ustawień partnera lub ponownego uruchomienia Sfery.");
        }

        public static void Pobierz_DomyslnaDokumenty(TextBlock tb)
        {
            Wypelnij(tb, "Synchronizacja dokumentów",
                "Co minutę program sprawdza kolejkę i dla jednego dostawcy pobiera nowe faktury do Subiekta, wysyła do serwisu zamówienia ZD, a gdy podmiot obsługuje flagi, uaktualnia flagi wysłanych ZD.",
                "Błędy poszczególnych dokumentów są pokazywane w logu. Wstrzymaj wszystkie przerywa bieżącą synchronizację i wstrzymuje następne do zapisania ustawień partnera lub ponownego uruchomienia Sfery.");
        }

        /// <summary>
        /// Unlike the others, its title is the program's name rather than a screen's or a group's.
        /// </summary>
        public static void Pobierz_Domyslna(TextBlock tb)
        {
            Wypelnij(tb, "erpLinker",
                "Program łączy Subiekta GT z serwisami partnerów: synchronizuje towary ze zdjęciami i stanami, kontrahentów oraz dokumenty.",
                "Zacznij od zakładki Start: połącz się z bazą danych i uruchom Sferę, a następnie dodaj partnerów. Najedź kursorem na element okna, aby zobaczyć jego opis.");
        }

        /// <summary>
        /// With no lines passed, only the bold title is added, with no line break.
        /// </summary>
        private static void Wypelnij(TextBlock tb, string tytul, params string[] linie)
        {
            // A null tb throws NullReferenceException here. Inlines.Add appends, so anything
            // already in tb stays and a second call stacks a second text under the first; a caller
            // that wants one text must clear tb.Inlines first.
            tb.Inlines.Add(new Bold(new Run(tytul)));
            // For a title and two lines, as every public method here passes, tb gains five
            // inlines: Bold, LineBreak, Run, LineBreak, Run.
            foreach (string linia in linie)
            {
                // The break goes before each line, not after it, so the block ends on text without
                // a trailing empty line.
                tb.Inlines.Add(new LineBreak());
                tb.Inlines.Add(new Run(linia));
            }
        }
    }
}
