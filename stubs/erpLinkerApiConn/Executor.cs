// Stand-in for the partners' service client (erpLinkerApiConn): end of a session with the partner's service.
namespace erpLinkerApiConn
{
    public class Executor
    {
        private readonly SerwisPartnera serwis;

        internal Executor(SerwisPartnera serwis)
        {
            this.serwis = serwis;
        }

        /// <summary>
        /// Writes the session's changes back to the partner's file.
        /// </summary>
        public void Logout()
        {
            serwis.Zapisz();
        }
    }
}
