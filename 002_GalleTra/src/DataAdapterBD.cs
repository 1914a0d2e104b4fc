/*
 * Fills a DataSet from a BeltaroDataAdapter without letting exceptions escape. Fill runs the SQL
 * Server adapter for that connection type and reports failures through sMensagem.
 */
using System;
using DB;
using System.Data;

namespace GalleTra
{
    public class DataAdapterBD:BeltaroDataAdapter
    {

        protected static int iNumberOfInstances = 0;


        public static int NumberOfInstances { get { return iNumberOfInstances; } }

        public DataAdapterBD(string sql, BeltaroConnection dirconn) : base(sql, dirconn)
        {

        }
        /// <summary>
        /// Preenche o DataSet com o resultado do comando.
        /// </summary>
        /// <param name="ds"></param>
        public void Fill(DataSet ds, ref string sMensagem)
        {
            // An empty message after the call means success, so callers test it instead of
            // catching.
            sMensagem = string.Empty;
            try
            {
                switch (this.connectiontype)
                {
                    case BeltaroConnection.DBType.SQLServer:
                    (this.da as System.Data.SqlClient.SqlDataAdapter).Fill(ds);
                    break;
                }
            }
            catch (Exception e)
            {
                sMensagem = e.Message;
            }
        }

    }



}
