/*
 * Answers of the survey filled in AnkietaWindow, sent to the server by ApiZenrilor.WyslijAnkiete.
 * Marks come from AnkietaOceniacz, the notes hold the remarks to each question.
 */
using System;
using System.Linq;

namespace erpLinker.Ankiety
{
    public class Ankieta
    {
        public int Wygoda_UI { get; set; }
        public string Wygoda_UI_Note { get; set; }
        public int Obsluga_UI { get; set; }
        public string Obsluga_UI_Note { get; set; }
        public int Support { get; set; }
        public string Support_Note { get; set; }
        public int Zrozumialosc_UI { get; set; }
        public string Zrozumialosc_UI_Note { get; set; }
        public int Synchro_Tw { get; set; }
        public string Synchro_Tw_Note { get; set; }
        public int Synchro_Stany { get; set; }
        public string Synchro_Stany_Note { get; set; }
        public int Synchro_Zam { get; set; }
        public string Synchro_Zam_Note { get; set; }
        public int Cena { get; set; }
        public string Cena_Note { get; set; }
        public int Wspomaganie_Pracy { get; set; }
        public string Wspomaganie_Pracy_Note { get; set; }
        public bool Uzywa_Innych { get; set; }
        public string Uzywa_Innych_Note { get; set; }
        public string Skad_Znaja { get; set; }
        public int Ocena_Ogolna { get; set; }
        public string Opinia { get; set; }
        /// <summary>
        /// Reasons why the program was chosen, each one preceded by ";".
        /// </summary>
        public string Wybrane_Poniewaz { get; set; }
        public string Email { get; set; }
        public string Imie_Nazwisko { get; set; }
        public string Stanowisko { get; set; }
        public string Firma { get; set; }
        public bool Zgoda { get; set; }

        /// <summary>
        /// Every answer as a URL-encoded name=value pair, the pairs joined by "&"; an empty answer
        /// gives an empty value.
        /// </summary>
        public string Pobierz_DaneDlaAPI()
        {
            return string.Join("&", GetType().GetProperties().Select(p => p.Name + "=" + Uri.EscapeDataString(Convert.ToString(p.GetValue(this)))));
        }
    }
}
