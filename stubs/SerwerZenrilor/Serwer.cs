// Stand-in for the vendor's web service behind ApiZenrilor (wsEL.php, wsErpLinker.php): version info from
// Dane/Wersje.txt, reports, surveys and log lines appended to files in the data folder; licences always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace SerwerZenrilor
{
    /// <summary>
    /// Serwer HTTP na 127.0.0.1. Zapytania przychodzą przez ustawienie proxy (pełny adres w wierszu
    /// zapytania) albo wprost (sama ścieżka).
    /// </summary>
    public class Serwer
    {
        private const string PlikWersji = "Wersje.txt";
        private const string PlikZgloszen = "Zgloszenia.txt";
        private const string PlikAnkiet = "Ankiety.txt";
        private const string PlikLogow = "Logi.txt";

        private readonly int port;
        private readonly string folderDanych;
        private readonly object blokadaPlikow = new object();
        private TcpListener listener;
        private Thread watekNasluchu;

        /// <param name="port">Port na 127.0.0.1.</param>
        /// <param name="folderDanych">Folder danych; domyślnie Dane obok programu.</param>
        public Serwer(int port, string folderDanych = null)
        {
            this.port = port;
            this.folderDanych = folderDanych ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dane");
        }

        public void Start()
        {
            Directory.CreateDirectory(folderDanych);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            watekNasluchu = new Thread(Nasluchuj) { IsBackground = true };
            watekNasluchu.Start();
        }

        public void Stop()
        {
            listener.Stop();
            watekNasluchu.Join();
        }

        private void Nasluchuj()
        {
            while (true)
            {
                TcpClient klient;
                try
                {
                    klient = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return; // listener zatrzymany
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Obsluz(klient)) { IsBackground = true }.Start();
            }
        }

        private void Obsluz(TcpClient klient)
        {
            using (klient)
            {
                try
                {
                    NetworkStream strumien = klient.GetStream();
                    string[] wierszZapytania = CzytajWiersz(strumien).Split(' ');

                    // Nagłówki czytamy tylko po to, by pominąć treść o podanej długości.
                    int dlugoscTresci = 0;
                    string naglowek;
                    while ((naglowek = CzytajWiersz(strumien)) != "")
                    {
                        int dwukropek = naglowek.IndexOf(':');
                        if (dwukropek > 0 && naglowek.Substring(0, dwukropek).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        {
                            dlugoscTresci = int.Parse(naglowek.Substring(dwukropek + 1).Trim());
                        }
                    }
                    byte[] bufor = new byte[4096];
                    while (dlugoscTresci > 0)
                    {
                        int przeczytane = strumien.Read(bufor, 0, Math.Min(bufor.Length, dlugoscTresci));
                        if (przeczytane == 0)
                        {
                            break;
                        }
                        dlugoscTresci -= przeczytane;
                    }

                    string odpowiedz = wierszZapytania.Length >= 2 ? Odpowiedz(wierszZapytania[1]) : "Błąd: niepoprawne zapytanie.";
                    string rodzaj = odpowiedz.StartsWith("<") ? "text/xml" : "text/plain";
                    byte[] tresc = Encoding.UTF8.GetBytes(odpowiedz);
                    byte[] naglowki = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n" +
                        "Content-Type: " + rodzaj + "; charset=utf-8\r\n" +
                        "Content-Length: " + tresc.Length + "\r\n" +
                        "Connection: close\r\n\r\n");
                    strumien.Write(naglowki, 0, naglowki.Length);
                    strumien.Write(tresc, 0, tresc.Length);
                    strumien.Flush();
                }
                catch (IOException)
                {
                    // Klient zerwał połączenie.
                }
            }
        }

        /// <summary>
        /// Czyta jeden wiersz (do CRLF) nagłówka HTTP; koniec strumienia daje pusty wiersz.
        /// </summary>
        private static string CzytajWiersz(Stream strumien)
        {
            List<byte> bajty = new List<byte>();
            int b;
            while ((b = strumien.ReadByte()) != -1 && b != '\n')
            {
                if (b != '\r')
                {
                    bajty.Add((byte)b);
                }
            }
            return Encoding.UTF8.GetString(bajty.ToArray());
        }

        /// <summary>
        /// Treść odpowiedzi na adres z wiersza zapytania (pełny adres albo sama ścieżka).
        /// </summary>
        private string Odpowiedz(string adres)
        {
            if (!adres.StartsWith("/"))
            {
                int schemat = adres.IndexOf("://");
                int ukosnik = schemat < 0 ? -1 : adres.IndexOf('/', schemat + 3);
                adres = ukosnik < 0 ? "/" : adres.Substring(ukosnik);
            }
            int pytajnik = adres.IndexOf('?');
            string sciezka = pytajnik < 0 ? adres : adres.Substring(0, pytajnik);
            List<KeyValuePair<string, string>> parametry = Parametry(pytajnik < 0 ? "" : adres.Substring(pytajnik + 1));

            if (sciezka == "/wsErpLinker.php" && Wartosc(parametry, "z") == "1")
            {
                if (string.IsNullOrWhiteSpace(Wartosc(parametry, "msg")))
                {
                    return "Błąd: pusta wiadomość.";
                }
                Dopisz(PlikZgloszen, parametry);
                return "OK";
            }
            if (sciezka == "/wsEL.php")
            {
                if (Wartosc(parametry, "w") == "1")
                {
                    return InfoWersji(Wartosc(parametry, "e"), Wartosc(parametry, "s"));
                }
                if (Wartosc(parametry, "ank") == "kna")
                {
                    // AnkietaWindow always fills where the user heard of the program and the opinion.
                    if (string.IsNullOrEmpty(Wartosc(parametry, "Skad_Znaja")) || string.IsNullOrEmpty(Wartosc(parametry, "Opinia")))
                    {
                        return "Błąd: ankieta nie zawiera odpowiedzi.";
                    }
                    Dopisz(PlikAnkiet, parametry);
                    return "OK";
                }
                if (Wartosc(parametry, "l") == "1")
                {
                    Dopisz(PlikLogow, parametry);
                    return "OK";
                }
                if (Wartosc(parametry, "k") != null)
                {
                    // Licencji nie wydajemy: odpowiedź bez elementu Dane.
                    return "<Odpowiedz />";
                }
            }
            return "Błąd: nieznane zapytanie.";
        }

        /// <summary>
        /// Wiersz erp;produkt;wersja;wiadomość z pliku wersji (wiersze od # to opis) jako XML z elementem Dane;
        /// bez wpisu XML bez Dane.
        /// </summary>
        private string InfoWersji(string erp, string produkt)
        {
            string plik = Path.Combine(folderDanych, PlikWersji);
            if (File.Exists(plik))
            {
                foreach (string wiersz in File.ReadAllLines(plik, Encoding.UTF8))
                {
                    string[] pola = wiersz.Split(new[] { ';' }, 4);
                    if (!wiersz.StartsWith("#") && pola.Length == 4 && pola[0] == erp && pola[1] == produkt)
                    {
                        return "<Odpowiedz><Dane><Wersja>" + SecurityElement.Escape(pola[2]) + "</Wersja><Wiadomosc>" +
                            SecurityElement.Escape(pola[3]) + "</Wiadomosc></Dane></Odpowiedz>";
                    }
                }
            }
            return "<Odpowiedz />";
        }

        /// <summary>
        /// Dopisuje do pliku w folderze danych wiersz: czas i parametry klucz=wartość rozdzielone tabulatorem
        /// (nowe wiersze w wartościach zapisane jako |n).
        /// </summary>
        private void Dopisz(string nazwaPliku, List<KeyValuePair<string, string>> parametry)
        {
            string wiersz = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + string.Join("\t",
                parametry.Select(p => p.Key + "=" + p.Value.Replace("\r\n", "|n").Replace("\n", "|n").Replace("\r", "|n").Replace("\t", " ")));
            lock (blokadaPlikow)
            {
                File.AppendAllText(Path.Combine(folderDanych, nazwaPliku), wiersz + Environment.NewLine, new UTF8Encoding(false));
            }
        }

        /// <summary>
        /// Parametry zapytania w kolejności, z odkodowanymi wartościami (klucz może się powtarzać).
        /// </summary>
        private static List<KeyValuePair<string, string>> Parametry(string zapytanie)
        {
            List<KeyValuePair<string, string>> parametry = new List<KeyValuePair<string, string>>();
            foreach (string para in zapytanie.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int rowna = para.IndexOf('=');
                string klucz = rowna < 0 ? para : para.Substring(0, rowna);
                string wartosc = rowna < 0 ? "" : para.Substring(rowna + 1);
                parametry.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(klucz), Uri.UnescapeDataString(wartosc)));
            }
            return parametry;
        }

        private static string Wartosc(List<KeyValuePair<string, string>> parametry, string klucz)
        {
            foreach (KeyValuePair<string, string> p in parametry)
            {
                if (p.Key == klucz)
                {
                    return p.Value;
                }
            }
            return null;
        }
    }
}
