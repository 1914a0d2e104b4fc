/*
 * Holds the connection string and database type, creates and opens the SQL Server connection on
 * demand, and keeps the single transaction object that BeltaroCommand reads at construction.
 * Settings come from the appSettings keys ConnectionString and ConnectionType or from the
 * two-argument constructor. Methods report failures through a ref message string instead of
 * throwing. The helpers at the end return SQL fragments that differ by type, for splicing into
 * query text. Only SQLServer opens anything; Oracle is accepted but, apart from
 * Limite_Registros_Fim, its branches do nothing or return a fallback.
 */
using System;
using System.Data;
using System.Configuration;

namespace DB {

    public class BeltaroConnection
    {
        /// <summary>
        /// The members start at 1, so an unset connectiontype holds 0. That value matches no member
        /// and falls to the default branches, such as Open's "not configured" message.
        /// </summary>
        public enum DBType {
            SQLServer = 1, 
            Oracle = 2
        }

        protected string connectionstring;
        protected DBType connectiontype;
        protected object trans;
        protected object conn;
        private Boolean mIsOpen;

        public string ConnectionString {

              get { return connectionstring; }
              set { connectionstring = value; }
        }

        public DBType ConnectionType {

              get { return connectiontype; }
              set { connectiontype = value; }
        }

        public object Connection {
              get { return conn; }
        }

        public object Transaction
        {
              get { return trans; }
        }

        public Boolean IsOpen
        {
            get { return mIsOpen; }
        }

        public string Database
        {
            get
            {
                switch (connectiontype)
                {
                    // conn is null until Open succeeds, so reading Database earlier throws
                    // NullReferenceException.
                    case DBType.SQLServer: return ((System.Data.SqlClient.SqlConnection)conn).Database; 
                    default: return "Banco desconhecido";
                }                
            }
        }

        public BeltaroConnection() {
                mIsOpen= false;
                connectionstring = "";
                // ConnectionType is read only when ConnectionString exists. A missing or
                // unrecognised type leaves 0, and a missing ConnectionString leaves the string
                // empty.
                string sConectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                if (sConectionString != null)
                {
                    connectionstring = sConectionString;

                    string sconnt = System.Configuration.ConfigurationManager.AppSettings["ConnectionType"];                    
                    if (sconnt != null)
                    {
                        switch (sconnt){
                            case "SQLServer": connectiontype = DBType.SQLServer; break;
                            case "Oracle": connectiontype = DBType.Oracle; break;							
                        }
                    }
                }
        }
      
        public BeltaroConnection(string conns, string connt) {
                mIsOpen= false;
                connectionstring = conns;
                // Matching is exact and case-sensitive, so "sqlserver" or null leaves the type at
                // 0.
                switch (connt) {
                    case "SQLServer": connectiontype = DBType.SQLServer; break;
                    case "Oracle": connectiontype = DBType.Oracle; break;					
                }
        }

        /// <summary>
        /// Returns true only when a new SqlConnection was opened. An already-open connection
        /// returns false with no message, and so does Oracle. IsOpen is true after both SQL Server
        /// paths; Oracle and an unconfigured type, which open nothing, leave it false.
        /// </summary>
        public Boolean Open(ref string sMensagem_Erro)
        {
            sMensagem_Erro = "";
            Boolean lRetorno = false;

            try
            {
                switch (connectiontype)
                {
                    case DBType.SQLServer: 
                        // A new SqlConnection is made when conn is null or in any state but Open,
                        // such as Closed or Broken. A changed ConnectionString therefore takes
                        // effect only at a reopen, and commands built earlier keep the old object.
                        if (!(conn != null && ((System.Data.SqlClient.SqlConnection)conn).State == System.Data.ConnectionState.Open))
                        {
                            conn = new System.Data.SqlClient.SqlConnection(connectionstring);
                            ((System.Data.SqlClient.SqlConnection)conn).Open();
                            lRetorno = true;
                        }
                        break;

                    case DBType.Oracle:
                        break;
                    
                    default: 
                        sMensagem_Erro = "Tipo de Banco não configurado";                         
                        break;
                }
                // Skipped when opening throws, so a failed Open leaves IsOpen at its previous
                // value.
                mIsOpen = (connectiontype == DBType.SQLServer);
            }
            catch (Exception oErro)
            {
                sMensagem_Erro = oErro.Message;                
            }

            return lRetorno;
        }

        /// <summary>
        /// Non-SQL Server types return true without doing anything. For SQL Server before any Open,
        /// conn is null, so the message is filled, false is returned and IsOpen keeps its value.
        /// </summary>
        public Boolean Close(ref string sMensagem_Erro)
        {
            sMensagem_Erro = "";
            try
            {
                switch (connectiontype)
                {
                    case DBType.SQLServer : ((System.Data.SqlClient.SqlConnection)conn).Close();break;                  
                }
                mIsOpen = false;
                return true;
            }
            catch (Exception ex)
            {
                sMensagem_Erro = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// The isolation level is ReadUncommitted. Commands must be created after this call to pick
        /// up the transaction, because BeltaroCommand reads Transaction only at construction.
        /// </summary>
        public void BeginTransaction(string name, ref string sMensagem_Erro) {
            sMensagem_Erro = "";
            try
            {
                switch (connectiontype)
                {
                    // A successful call replaces trans. If it throws, for example on a closed
                    // connection, trans keeps its old value.
                    case DBType.SQLServer: trans = ((System.Data.SqlClient.SqlConnection)conn).BeginTransaction(IsolationLevel.ReadUncommitted, name); break;
                    
                }
            }
            catch (Exception ex)
            {
                sMensagem_Erro = ex.Message;
            }            
        }

        /// <summary>
        /// trans is cleared only when the commit succeeds; after a failed commit the transaction is
        /// kept, so it can still be committed or rolled back.
        /// </summary>
        public void CommitTransaction(ref string sMensagem_Erro) {
            sMensagem_Erro = "";
            try
            {
                switch (connectiontype)
                {
                    case DBType.SQLServer: ((System.Data.SqlClient.SqlTransaction)trans).Commit(); break;                    
                }
            }
            catch (Exception ex)
            {
                sMensagem_Erro = ex.Message;
            }
            finally
            {
                // For non-SQL Server types nothing is committed and the message stays empty, so
                // trans is still cleared.
                if (sMensagem_Erro == "")
                    trans = null;
            }
        }

        /// <summary>
        /// trans is always cleared, even when the rollback fails.
        /// </summary>
        public void RollbackTransaction(ref string sMensagem_Erro) {
            sMensagem_Erro = "";
            try
            {
                switch (connectiontype)
                {
                    case DBType.SQLServer: ((System.Data.SqlClient.SqlTransaction)trans).Rollback(); break;                    
                }
            }
            catch (Exception ex)
            {
                sMensagem_Erro = ex.Message;
            }
            finally
            {
                trans = null;
            }
        }

        /// <summary>
        /// SQL Server gets the table hint " with(nolock) ", written after a table name; other types
        /// get an empty string, so one query text serves both. The surrounding spaces let it sit
        /// between identifiers without extra padding.
        /// </summary>
        public string FormataNoLockBanco()
        {
            string sNoLock = string.Empty;
            switch (connectiontype)
            {
                case DBType.SQLServer: sNoLock = " with(nolock) "; break;
            }
            return sNoLock;

        }

        /// <summary>
        /// Gives the cap that follows SELECT: 10 yields " TOP 10 " for SQL Server and "" otherwise.
        /// Limite_Registros_Fim fills only for Oracle, so calling both gives exactly one cap for
        /// each of the two types, e.g. "" and " LIMIT 10 " for Oracle.
        /// </summary>
        public string Limite_Registros_Inicio(int iQuantidade_Registros)
        {
            string sLimite_Registros = string.Empty;
            switch (connectiontype)
            {
                case DBType.SQLServer: sLimite_Registros = " TOP " + iQuantidade_Registros + " "; break;
            }
            return sLimite_Registros;
        }

        public string Limite_Registros_Fim(int iQuantidade_Registros)
        {
            string sLimite_Registros = string.Empty;
            switch (connectiontype)
            {
                case DBType.Oracle: sLimite_Registros = " LIMIT " + iQuantidade_Registros + " "; break;
            }
            return sLimite_Registros;
        }

        /// <summary>
        /// Upper-cases the message so the phrase "CONNECTION FROM THE POOL" is found in any case. A
        /// null message throws NullReferenceException.
        /// </summary>
        public Boolean Reinicar_Thread(string sMensagem)
        {
            //Caso a Thread seja finalizada de forma bruta, os objetos SQLConnection podem ficar em um estado inconsitente.

            if (sMensagem.ToUpper().Contains("CONNECTION FROM THE POOL"))
                return true;            

            return false;                
        }
    }
}
