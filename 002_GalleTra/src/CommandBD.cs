/*
 * Wraps a database command around a BeltaroConnection and keeps a process-wide count of live
 * instances. Both constructors go through Cria_Command, which copies the connection type and SQL
 * text and, for SQL Server, builds a SqlCommand with a 600-second timeout. Dispose or the
 * finalizer lowers the count, and only the first of them does so.
 */
using System;
using DB;

namespace GalleTra
{
    public class CommandBD : BeltaroCommand
    {
        /// <summary>
        /// Shared by every instance and changed with Interlocked, so concurrent creation and
        /// disposal keep the count exact.
        /// </summary>
        protected static int iNumberOfInstances = 0;
        

        /// <summary>
        /// Cleared on the first dispose, so a second Dispose call or a later finalizer leaves the
        /// count untouched.
        /// </summary>
        private bool bAtivo = true;

        public static int NumberOfInstances { get { return iNumberOfInstances; } }
        
        public CommandBD(BeltaroConnection dirconn)
        {
            this.Cria_Command(string.Empty, dirconn);
            System.Threading.Interlocked.Increment(ref iNumberOfInstances);

        }

        public CommandBD(string sql, BeltaroConnection dirconn)
        {
            this.Cria_Command(sql, dirconn);
            System.Threading.Interlocked.Increment(ref iNumberOfInstances);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing) 
        {
            if (bAtivo)
            {
                System.Threading.Interlocked.Decrement(ref iNumberOfInstances);
                // The instance is already counted down, so the finalizer has nothing left to do.
                GC.SuppressFinalize(this);
            }
            bAtivo = false;
        }

        ~CommandBD()
        {
            Dispose(false);
        }

        private void Cria_Command(string sql, BeltaroConnection dirconn)
        {

          
            connectiontype = dirconn.ConnectionType;
            this.strSQL = sql;

            switch (this.connectiontype)
            {
                case BeltaroConnection.DBType.SQLServer:
                    // With a pending local transaction, SQL Server rejects commands that do not
                    // carry that transaction.
                    if (dirconn.Transaction == null)
                        cmd = new System.Data.SqlClient.SqlCommand(strSQL, dirconn.Connection as System.Data.SqlClient.SqlConnection);
                    else
                       cmd = new System.Data.SqlClient.SqlCommand(strSQL, dirconn.Connection as System.Data.SqlClient.SqlConnection, dirconn.Transaction as System.Data.SqlClient.SqlTransaction);

                   ( cmd as System.Data.SqlClient.SqlCommand).CommandTimeout = 600;
                   break;
                
            }
            
        }
    }
}
