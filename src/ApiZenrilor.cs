using erpLinker.Ankiety;
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.IO;
using erpLinker;

/// <summary>
/// Część klienta, zawierająca funkcje wywoływane ze strony Zenrilor.
/// </summary>
public static class ApiZenrilor
{
    /// <summary>
    /// Metoda wykorzystywana do pobierania licencji dla instalacji.
    /// </summary>
    /// <param name="nip">NIP partnera wdrożeniowego.</param>
    /// <param name="www">Strona sklepu e-commerce, identyfikator instalacji.</param>
    /// <returns>
    /// Dane licencji pobrane z serwera.
    /// </returns>
    public static Licencja PobierzLicencje(string nip, string www)
    {
        Licencja licencja = new Licencja();
        licencja.NIP = FormatujNip(nip);
        licencja.WWW = FormatujWWW(www);

        var request = (HttpWebRequest)WebRequest.Create("http://api.vendor.example/wsEL.php?k=API_KEY&nip=" + licencja.NIP + "&www=" + licencja.WWW + "&e=gt&s=presta");
        request.Method = "POST";

        using (var response = (HttpWebResponse)request.GetResponse())
        {
            //get response stream
            var stream = response.GetResponseStream();
            var reader = new StreamReader(stream);
            var data = reader.ReadToEnd();
            reader.Close();
            stream.Close();

            var dane = from x in XDocument.Parse(data).Descendants("Dane")
                       select new { Klucz = x.Element("Klucz"), DataDo = x.Element("DataDo"), Adres = x.Element("Adres"), Rodzaj = x.Element("Rodzaj"), Sklep = x.Element("Sklep"), Erp = x.Element("Erp"), Zablokowana = x.Element("Zablokowana"), ZablokowanaPowod = x.Element("ZablokowanaPowod") };
            if (dane.Count() > 0 && dane.ElementAt(0).Klucz.Value != null && dane.ElementAt(0).Klucz.Value != "" && dane.ElementAt(0).DataDo.Value != null && dane.ElementAt(0).DataDo.Value != "" && dane.ElementAt(0).Adres.Value != null && dane.ElementAt(0).Adres.Value != "" && dane.ElementAt(0).Sklep.Value != null && dane.ElementAt(0).Sklep.Value != "" &&dane.ElementAt(0).Erp.Value != null && dane.ElementAt(0).Erp.Value != "" && dane.ElementAt(0).Zablokowana.Value != null && dane.ElementAt(0).Zablokowana.Value != "")
            {
                licencja.Klucz = dane.ElementAt(0).Klucz.Value;
                licencja.WaznaDo = DateTime.Parse(dane.ElementAt(0).DataDo.Value);
                licencja.WWW = dane.ElementAt(0).Adres.Value;
                licencja.Sklep = dane.ElementAt(0).Sklep.Value;
                licencja.Erp = dane.ElementAt(0).Erp.Value;
                licencja.Zablokowana = dane.ElementAt(0).Zablokowana.Value == "1" ? true : false;
                if (licencja.Zablokowana && dane.ElementAt(0).ZablokowanaPowod.Value != "")
                {
                    licencja.ZablokowanaPowod = dane.ElementAt(0).ZablokowanaPowod.Value;
                }
                else
                {
                    licencja.ZablokowanaPowod = "";
                }
            }
        }
        return licencja;
    }

    /// <summary>
    /// Pobiera info o ostatniej wersji systemu i ewentualnej informacji dla klientów.
    /// </summary>
    /// <param name="erp">Filtrować wg wersji ERP.</param>
    /// <param name="sklep">Filtrować wg wersji sklepu.</param>
    /// <returns>
    /// 0 - wersja GT
    /// 1 - Informacja dla klientów
    /// </returns>
    public static string[] PobierzInfoWersji(string erp, string sklep)
    {
        string[] r = new string[2];
        var request = (HttpWebRequest)WebRequest.Create("http://api.vendor.example/wsEL.php?w=1&e=" + erp + "&s=" + sklep);
        request.Method = "POST";

        using (var response = (HttpWebResponse)request.GetResponse())
        {
            //get response stream
            var stream = response.GetResponseStream();
            var reader = new StreamReader(stream);
            var data = reader.ReadToEnd();
            reader.Close();
            stream.Close();
            var dane = from x in XDocument.Parse(data).Descendants("Dane")
                       select new { Wersja = x.Element("Wersja"), Wiadomosc = x.Element("Wiadomosc"), };
            if (dane.Count() > 0 && dane.ElementAt(0).Wersja.Value != null && dane.ElementAt(0).Wersja.Value != "")
            {
                r[0] = dane.ElementAt(0).Wersja.Value;
                if(dane.ElementAt(0).Wiadomosc.Value != null && dane.ElementAt(0).Wiadomosc.Value != "")
                {
                    r[1] = dane.ElementAt(0).Wiadomosc.Value;
                    r[1] = r[1].Replace("|n", Environment.NewLine);
                }
            }
        }
        return r;
    }

    /// <summary>
    /// Wykorzystywana w pluginach serwera API do wysyłania propozycji ulepszeń na serwer.
    /// </summary>
    /// <param name="tresc">Tresc sugestii.</param>
    /// <param name="wersja">Wersja programu wysyłającego.</param>
    /// <param name="rodzaj">Wersja licencji programu wysyłającego.</param>
    /// <param name="erp">Wersja erp klienta wysyłającego.</param>
    /// <param name="partner">Identyfikator strony partnera wdrażającego.</param>
    /// <param name="nip">Nip strony partnera wdrażającego.</param>
    /// <param name="email">Email autora.</param>
    /// <param name="telefon">Telefon do autora.</param>
    /// <param name="kategoria">Kategoria sugestii.</param>
    public static bool WyslijSugestie(string tresc, string wersja, string rodzaj, string erp, string partner, string nip = "", string email = "", string telefon = "",
        string kategoria = "")
    {
        string dane = "z=1&msg="+Uri.EscapeDataString(tresc)+"&v="+Uri.EscapeDataString(wersja)+"&r="+Uri.EscapeDataString(rodzaj)+"&p="+Uri.EscapeDataString(partner)+
            "&e="+Uri.EscapeDataString(erp)+"&n="+Uri.EscapeDataString(FormatujNip(nip))+"&em="+Uri.EscapeDataString(email)+
            "&tel="+Uri.EscapeDataString(telefon)+"&kat="+Uri.EscapeDataString(kategoria);
        var request = (HttpWebRequest)WebRequest.Create("http://api.vendor.example/wsErpLinker.php?"+dane);

        using (var response = (HttpWebResponse)request.GetResponse())
        {
            //get response stream
            var stream = response.GetResponseStream();
            var reader = new StreamReader(stream);
            var data = reader.ReadToEnd();
            if (data == "OK")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Wykorzystywana w pluginie serwera API do wysyłania ankiety po włączeniu AI na serwer.
    /// </summary>
    /// <param name="ankieta">Dane ankiety.</param>
    public static bool WyslijAnkiete(Ankieta ankieta)
    {
        string dane = ankieta.Pobierz_DaneDlaAPI();
        var request = (HttpWebRequest)WebRequest.Create("http://api.vendor.example/wsEL.php?ank=kna&" + dane);
        using (var response = (HttpWebResponse)request.GetResponse())
        {
            //get response stream
            var stream = response.GetResponseStream();
            var reader = new StreamReader(stream);
            var data = reader.ReadToEnd();
            
            if (data.Contains("OK"))
            {
                return true;
            }
            else if( data != null && data != "")
            {
                throw new Exception(data);
            }
        }
        return false;
    }

    /// <summary>
    /// Wysyłanie danych w celu logowania po stronie Zenrilor
    /// </summary>
    /// <param name="nip">NIP partnera wdrażającego</param>
    /// <param name="www">Adres strony lub inny identyfikator instalacji</param>
    /// <param name="operacja">Jaka operacja</param>
    /// <param name="tresc">Szczegóły wyświetlania błędu</param>
    public static async void WyslijLog(string nip, string www, string operacja, string tresc)
    {
        try
        {
            string dane = "l=1&d=" + Uri.EscapeDataString(www) + "&n=" + Uri.EscapeDataString(nip) + "&d=" + Uri.EscapeDataString(www) + "&op=" + Uri.EscapeDataString(operacja) +
                "&msg=" + Uri.EscapeDataString(tresc) + "&v=" + UstawieniaGlobalne.Wersja + "&r=STD&s=presta&e=gt";
            var request = (HttpWebRequest)WebRequest.Create("http://api.vendor.example/wsEL.php?" + dane);
            using (await request.GetResponseAsync())
            {
            }
        }
        catch(Exception)
        {
        }
    }

    #region METODY PRYWATNE

    /// <summary>
    /// Formatowanie nipu na postać XXXXXXXXXX do zapisów w systemie.
    /// </summary>
    /// <param name="nip">Wejściowy NIP</param>
    /// <returns>String: XXXXXXXXXX</returns>
    private static string FormatujNip(string nip)
    {
        if (nip != null)
        {
            nip = nip.Replace(" ", "").Replace("-", "").Replace("\"", "").Replace(":", "").ToUpper().Replace("PL", "");
        }
        else
        {
            nip = "";
        }
        return nip;
    }

    /// <summary>
    /// Formatowanie www na postać XXXXXXXXXX do zapisów w systemie.
    /// </summary>
    /// <param name="www">Wejściowy adres strony</param>
    /// <returns>String: adres bez protokołu, "www." i końcowego "/"</returns>
    private static string FormatujWWW(string www)
    {
        if (www != null)
        {
            www = www.Trim();
            www = www.ToLower().Replace(" ", "").Replace("https://", "").Replace("http://", "").Replace("www.", "");
            www = www.Replace("/api", "").Replace("/api/", "");
            if (www.EndsWith("/"))
            {
                www = www.Substring(0, www.Length - 1);
            }
        }
        else
        {
            www = "";
        }
        return www;
    }
    #endregion
}
