// Stand-in for the partners' service client (erpLinkerApiConn): a document kept at a partner's service.
using System;

namespace erpLinkerApiConn.Entities
{
    public class Document
    {
        public int Id { get; set; }

        /// <summary>
        /// "FZ" for an invoice from the partner, "ZD" for an order to the partner.
        /// </summary>
        public string Type { get; set; }
        public string Number { get; set; }

        /// <summary>
        /// NIP of the partner's client the document belongs to.
        /// </summary>
        public string PartnerTaxId { get; set; }
        public DateTime DocumentDate { get; set; }

        /// <summary>
        /// The document itself, as a PreDokument serialized to XML.
        /// </summary>
        public string Content { get; set; }
        public EDocumentStatus SenderStatus { get; set; }
    }
}
