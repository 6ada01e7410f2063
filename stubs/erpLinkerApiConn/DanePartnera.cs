// Stand-in for the partners' service (erpLinkerApiConn): what one partner's service holds, as kept in Serwis/<KodPartnera>.xml.
using System.Collections.Generic;
using System.Xml.Serialization;
using erpLinkerApiConn.Entities;

namespace erpLinkerApiConn
{
    /// <summary>
    /// Public only because XmlSerializer needs it; the program does not use it.
    /// </summary>
    public class DanePartnera
    {
        /// <summary>
        /// The token the partner gives its clients (PartnerToken.Key).
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// NIPs of the clients the partner serves (PartnerToken.TaxId).
        /// </summary>
        [XmlArrayItem("NIP")]
        public List<string> Klienci { get; set; } = new List<string>();

        public Package Pakiet { get; set; }
        public List<Product> Produkty { get; set; } = new List<Product>();
        public List<Customer> Kontrahenci { get; set; } = new List<Customer>();
        public List<Document> Dokumenty { get; set; } = new List<Document>();
    }
}
