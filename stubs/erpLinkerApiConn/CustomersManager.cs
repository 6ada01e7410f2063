// Stand-in for the partners' service client (erpLinkerApiConn): the partner's customer list, in pages.
using System.Collections.Generic;
using erpLinkerApiConn.Entities;

namespace erpLinkerApiConn
{
    public class CustomersManager
    {
        private readonly SerwisPartnera serwis;

        internal CustomersManager(SerwisPartnera serwis)
        {
            this.serwis = serwis;
        }

        public ListInfo GetListInfo(PartnerToken token)
        {
            serwis.SprawdzToken(token);
            return SerwisPartnera.InfoListy(serwis.Dane.Kontrahenci.Count);
        }

        /// <summary>
        /// Pages are numbered from 1; a page past the end is empty.
        /// </summary>
        public List<Customer> GetList(int page, PartnerToken token)
        {
            serwis.SprawdzToken(token);
            return SerwisPartnera.Strona(serwis.Dane.Kontrahenci, page);
        }
    }
}
