// Stand-in for the partners' service client (erpLinkerApiConn): a session with one partner's service, whose data is read from Serwis/<KodPartnera>.xml beside the program.
namespace erpLinkerApiConn
{
    public class ErpLinkersApiHelper
    {
        /// <summary>
        /// Opens the partner's data; an unknown partner code throws. The login and password (the
        /// program passes null) and the API address and protocol are not used: the data is local.
        /// </summary>
        public ErpLinkersApiHelper(string kodPartnera, string login, string haslo, string adresApi, string protokolApi)
        {
            var serwis = new SerwisPartnera(kodPartnera);
            PartnersManager = new PartnersManager(serwis);
            ProductsManager = new ProductsManager(serwis);
            CustomersManager = new CustomersManager(serwis);
            DocumentsManager = new DocumentsManager(serwis);
            Executor = new Executor(serwis);
        }

        public PartnersManager PartnersManager { get; }
        public ProductsManager ProductsManager { get; }
        public CustomersManager CustomersManager { get; }
        public DocumentsManager DocumentsManager { get; }
        public Executor Executor { get; }
    }
}
