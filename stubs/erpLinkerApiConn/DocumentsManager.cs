// Stand-in for the partners' service client (erpLinkerApiConn): invoices from the partner and orders to it.
using System;
using System.Collections.Generic;
using System.Linq;
using erpLinkerApiConn.Entities;

namespace erpLinkerApiConn
{
    public class DocumentsManager
    {
        /// <summary>
        /// Type of the invoices the partner issues to its clients.
        /// </summary>
        private const string TypFaktury = "FZ";

        private readonly SerwisPartnera serwis;

        internal DocumentsManager(SerwisPartnera serwis)
        {
            this.serwis = serwis;
        }

        /// <summary>
        /// The client's invoices that wait as Sended, i.e. have not been marked received yet.
        /// </summary>
        public List<DocumentSimpleInfo> GetNewInvoices(PartnerToken token)
        {
            serwis.SprawdzToken(token);
            return serwis.Dane.Dokumenty
                .Where(x => x.Type == TypFaktury && x.PartnerTaxId == token.TaxId && x.SenderStatus == EDocumentStatus.Sended)
                .OrderBy(x => x.Id)
                .Select(x => new DocumentSimpleInfo { Id = x.Id, Number = x.Number })
                .ToList();
        }

        public Document Get(int id, PartnerToken token)
        {
            serwis.SprawdzToken(token);
            var dokument = serwis.Dane.Dokumenty.FirstOrDefault(x => x.Id == id && x.PartnerTaxId == token.TaxId);
            if (dokument == null)
            {
                throw new Exception("Serwis partnera " + serwis.KodPartnera + " nie ma dokumentu o ID=" + id + " dla podmiotu o NIP " + token.TaxId);
            }
            return dokument;
        }

        public void SetReceived(int id)
        {
            var dokument = serwis.Dane.Dokumenty.FirstOrDefault(x => x.Id == id);
            if (dokument == null)
            {
                throw new Exception("Serwis partnera " + serwis.KodPartnera + " nie ma dokumentu o ID=" + id);
            }
            dokument.SenderStatus = EDocumentStatus.Received;
            serwis.Zmieniony = true;
        }

        /// <summary>
        /// Keeps the document under the next free id and returns that id.
        /// </summary>
        public int Send(Document document)
        {
            document.Id = serwis.Dane.Dokumenty.Count == 0 ? 1 : serwis.Dane.Dokumenty.Max(x => x.Id) + 1;
            serwis.Dane.Dokumenty.Add(document);
            serwis.Zmieniony = true;
            return document.Id;
        }
    }
}
