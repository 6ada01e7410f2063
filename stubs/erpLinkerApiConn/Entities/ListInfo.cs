// Stand-in for the partners' service client (erpLinkerApiConn): size of a paged list.
namespace erpLinkerApiConn.Entities
{
    public class ListInfo
    {
        public int ListSize { get; set; }
        public int Pages { get; set; }
    }
}
