// Stand-in for the partners' service client (erpLinkerApiConn): the partner and its package.
using erpLinkerApiConn.Entities;

namespace erpLinkerApiConn
{
    public class PartnersManager
    {
        private readonly SerwisPartnera serwis;

        internal PartnersManager(SerwisPartnera serwis)
        {
            this.serwis = serwis;
        }

        /// <summary>
        /// The partner's package for a client holding a valid token; throws, saying why, otherwise.
        /// </summary>
        public Package CheckPartner(PartnerToken token)
        {
            serwis.SprawdzToken(token);
            return serwis.Dane.Pakiet;
        }
    }
}
