// Stand-in for the partners' service client (erpLinkerApiConn): the client's credentials at a partner's service.
namespace erpLinkerApiConn.Entities
{
    public class PartnerToken
    {
        /// <summary>
        /// NIP of the client (the company using the program).
        /// </summary>
        public string TaxId { get; set; }

        /// <summary>
        /// The partner's token given to the client.
        /// </summary>
        public string Key { get; set; }
    }
}
