// Stand-in for the partners' service client (erpLinkerApiConn): a document on a list, without its content.
namespace erpLinkerApiConn.Entities
{
    public class DocumentSimpleInfo
    {
        public int Id { get; set; }
        public string Number { get; set; }
    }
}
