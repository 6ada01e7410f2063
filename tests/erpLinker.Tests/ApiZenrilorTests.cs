using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using erpLinker.Ankiety;
using SerwerZenrilor;
using Xunit;

namespace erpLinker.Tests
{
    /// <summary>
    /// ApiZenrilor calls the vendor's fixed addresses; the server's replacement runs in-process and
    /// .NET's default proxy points the calls at it, as eLinker.exe.config does for the program.
    /// </summary>
    public class ApiZenrilorTests : IDisposable
    {
        private readonly string folderDanych = Path.Combine(Path.GetTempPath(), "SerwerZenrilor_" + Guid.NewGuid().ToString("N"));
        private readonly Serwer serwer;

        public ApiZenrilorTests()
        {
            Directory.CreateDirectory(folderDanych);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dane", "Wersje.txt"), Path.Combine(folderDanych, "Wersje.txt"));

            TcpListener wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();

            serwer = new Serwer(port, folderDanych);
            serwer.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            serwer.Stop();
            Directory.Delete(folderDanych, true);
        }

        private string Plik(string nazwa)
        {
            string sciezka = Path.Combine(folderDanych, nazwa);
            return File.Exists(sciezka) ? File.ReadAllText(sciezka) : "";
        }

        [Fact]
        public void PobierzInfoWersji_podaje_wersje_i_wiadomosc_z_nowymi_wierszami()
        {
            string[] info = ApiZenrilor.PobierzInfoWersji("GT_C", "erpLinker");

            Assert.Equal("1.0.1", info[0]);
            Assert.Contains(Environment.NewLine, info[1]);
            Assert.DoesNotContain("|n", info[1]);
        }

        [Fact]
        public void PobierzInfoWersji_bez_wpisu_nie_podaje_nic()
        {
            string[] info = ApiZenrilor.PobierzInfoWersji("GT_X", "erpLinker");

            Assert.Null(info[0]);
            Assert.Null(info[1]);
        }

        [Fact]
        public void WyslijSugestie_przyjeta_daje_true_a_pusta_false()
        {
            Assert.True(ApiZenrilor.WyslijSugestie("Dodajcie eksport", "STD", "Sugestia", "GT (klient)", "erpLinker", "PL 521-300-00-01", "jan@example.pl", "", "Inne"));
            Assert.True(ApiZenrilor.WyslijSugestie("Rabat 5+3 & gratis #2\nDzięki", "STD", "Sugestia", "GT (klient)", "erpLinker", "", "a+b@example.pl"));
            Assert.False(ApiZenrilor.WyslijSugestie("", "STD", "Błąd", "GT (klient)", "erpLinker"));

            string zgloszenia = Plik("Zgloszenia.txt");
            Assert.Contains("msg=Dodajcie eksport", zgloszenia);
            Assert.Contains("n=5213000001", zgloszenia);
            Assert.Contains("msg=Rabat 5+3 & gratis #2|nDzięki\tv=STD", zgloszenia);
            Assert.Contains("em=a+b@example.pl", zgloszenia);
            Assert.Equal(2, zgloszenia.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void WyslijAnkiete_wysyla_odpowiedzi_z_okna_ankiety()
        {
            Ankieta ankieta = new Ankieta
            {
                Wygoda_UI = 5,
                Wygoda_UI_Note = "Czytelne okna",
                Uzywa_Innych = false,
                Skad_Znaja = "Od partnera lub dostawcy",
                Ocena_Ogolna = 4,
                Opinia = "Działa dobrze",
                Wybrane_Poniewaz = ";Cena;Pomoc techniczna",
                Email = "jan@example.pl",
                Zgoda = true
            };

            Assert.True(ApiZenrilor.WyslijAnkiete(ankieta));

            string ankiety = Plik("Ankiety.txt");
            Assert.Contains("Wygoda_UI=5", ankiety);
            Assert.Contains("Wygoda_UI_Note=Czytelne okna", ankiety);
            Assert.Contains("Wybrane_Poniewaz=;Cena;Pomoc techniczna", ankiety);
            Assert.Contains("Zgoda=True", ankiety);
        }

        [Fact]
        public void WyslijAnkiete_bez_odpowiedzi_rzuca_tekst_bledu_serwera()
        {
            Exception blad = Assert.Throws<Exception>(() => ApiZenrilor.WyslijAnkiete(new Ankieta()));

            Assert.StartsWith("Błąd", blad.Message);
            Assert.Equal("", Plik("Ankiety.txt"));
        }

        [Fact]
        public void PobierzLicencje_serwer_odmawia_a_nip_i_www_sa_sformatowane()
        {
            Licencja licencja = ApiZenrilor.PobierzLicencje("PL 123-456-78-90", "https://www.Shop.pl/api/");

            Assert.Null(licencja.Klucz);
            Assert.Equal(default(DateTime), licencja.WaznaDo);
            Assert.Equal("1234567890", licencja.NIP);
            Assert.Equal("shop.pl", licencja.WWW);
        }

        [Fact]
        public void WyslijLog_dochodzi_do_serwera_za_kazdym_razem()
        {
            // Each call must release its connection, or the third one waits for a free one.
            string[] tresci = { "Uruchomiono", "Synchronizacja", "Zatrzymano" };
            for (int n = 0; n < tresci.Length; n++)
            {
                ApiZenrilor.WyslijLog("5213000001", "shop.pl", "Start", tresci[n]);
                for (int i = 0; i < 100 && Plik("Logi.txt").Split('\n').Length < n + 2; i++)
                {
                    Thread.Sleep(50);
                }
            }

            string logi = Plik("Logi.txt");
            Assert.Contains("op=Start", logi);
            Assert.Contains("msg=Uruchomiono", logi);
            Assert.Contains("msg=Synchronizacja", logi);
            Assert.Contains("msg=Zatrzymano", logi);
        }
    }
}
