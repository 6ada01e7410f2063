// Stand-in for the partners' service client (erpLinkerApiConn): state of a document at the service.
namespace erpLinkerApiConn.Entities
{
    public enum EDocumentStatus
    {
        /// <summary>
        /// Sent, not yet received by the other side.
        /// </summary>
        Sended,
        Received,
        Finished,
        Invoiced
    }
}
