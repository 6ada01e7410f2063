// Stand-in for the partners' service client (erpLinkerApiConn): the partner's product catalogue, in pages.
using System.Collections.Generic;
using erpLinkerApiConn.Entities;

namespace erpLinkerApiConn
{
    public class ProductsManager
    {
        private readonly SerwisPartnera serwis;

        internal ProductsManager(SerwisPartnera serwis)
        {
            this.serwis = serwis;
        }

        public ListInfo GetListInfo(PartnerToken token)
        {
            serwis.SprawdzToken(token);
            return SerwisPartnera.InfoListy(serwis.Dane.Produkty.Count);
        }

        /// <summary>
        /// Pages are numbered from 1; a page past the end is empty.
        /// </summary>
        public List<Product> GetList(int page, PartnerToken token)
        {
            serwis.SprawdzToken(token);
            return SerwisPartnera.Strona(serwis.Dane.Produkty, page);
        }
    }
}
