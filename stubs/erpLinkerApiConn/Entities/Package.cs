// Stand-in for the partners' service client (erpLinkerApiConn): the partner's package, which tells what may be synchronized.
using System;

namespace erpLinkerApiConn.Entities
{
    public class Package
    {
        public string BillingTaxId { get; set; }
        public DateTime ActiveTo { get; set; }

        public bool CustomersSync { get; set; }
        public bool ProductsSync { get; set; }
        public bool StocksSync { get; set; }
        public bool DocumentsSync { get; set; }

        /// <summary>
        /// Minimum sync intervals, in minutes.
        /// </summary>
        public int CustomersSyncTime { get; set; }
        public int ProductsSyncTime { get; set; }
        public int DocumentsSyncTime { get; set; }

        public int ImagesLimit { get; set; }
        public int DocumentsBackupDays { get; set; }
    }
}
