// Stand-in for the partners' service (erpLinkerApiConn): one partner's data opened from its XML file, with the token check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using erpLinkerApiConn.Entities;

namespace erpLinkerApiConn
{
    internal class SerwisPartnera
    {
        /// <summary>
        /// The three sync workers may open and write the same partner's file at once.
        /// </summary>
        private static readonly object blokadaPlikow = new object();

        private readonly string sciezka;

        public SerwisPartnera(string kodPartnera)
        {
            if (string.IsNullOrWhiteSpace(kodPartnera) || kodPartnera.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new Exception("Nieznany kod partnera \"" + kodPartnera + "\"");
            }

            KodPartnera = kodPartnera;
            sciezka = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Serwis", kodPartnera + ".xml");

            lock (blokadaPlikow)
            {
                if (!File.Exists(sciezka))
                {
                    throw new Exception("Nieznany kod partnera \"" + kodPartnera + "\" - serwis nie zna takiego partnera");
                }

                using (var plik = File.OpenRead(sciezka))
                {
                    Dane = (DanePartnera)new XmlSerializer(typeof(DanePartnera)).Deserialize(plik);
                }
            }
        }

        public string KodPartnera { get; }

        public DanePartnera Dane { get; }

        /// <summary>
        /// Set by the calls that change the data, so that only they write the file back.
        /// </summary>
        public bool Zmieniony { get; set; }

        /// <summary>
        /// Throws, saying why, unless the token is this partner's and names a client it serves.
        /// </summary>
        public void SprawdzToken(PartnerToken token)
        {
            if (token == null || string.IsNullOrWhiteSpace(token.Key))
            {
                throw new Exception("Nie podano tokenu partnera " + KodPartnera);
            }
            if (token.Key != Dane.Token)
            {
                throw new Exception("Nieprawidłowy token partnera " + KodPartnera);
            }
            if (string.IsNullOrWhiteSpace(token.TaxId) || !Dane.Klienci.Contains(token.TaxId))
            {
                throw new Exception("Partner " + KodPartnera + " nie obsługuje podmiotu o NIP \"" + token.TaxId + "\"");
            }
        }

        /// <summary>
        /// Product and customer lists are given in pages of this size, numbered from 1.
        /// </summary>
        public const int RozmiarStrony = 50;

        public static ListInfo InfoListy(int rozmiarListy)
        {
            return new ListInfo
            {
                ListSize = rozmiarListy,
                Pages = (rozmiarListy + RozmiarStrony - 1) / RozmiarStrony
            };
        }

        public static List<T> Strona<T>(List<T> lista, int strona)
        {
            if (strona < 1)
            {
                throw new Exception("Numer strony musi być większy od zera (podano " + strona + ")");
            }

            return lista.Skip((strona - 1) * RozmiarStrony).Take(RozmiarStrony).ToList();
        }

        public void Zapisz()
        {
            if (!Zmieniony)
            {
                return;
            }

            lock (blokadaPlikow)
            {
                using (var plik = File.Create(sciezka))
                {
                    new XmlSerializer(typeof(DanePartnera)).Serialize(plik, Dane);
                }
            }
            Zmieniony = false;
        }
    }
}
