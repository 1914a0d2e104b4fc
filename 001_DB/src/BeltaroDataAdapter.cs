/*
 * Fills a DataSet from a SELECT through a SQL Server SqlDataAdapter, switching on the connection
 * type like BeltaroCommand; for other types construction and Fill do nothing. Unlike
 * BeltaroCommand, exceptions reach the caller instead of a message string.
 */
using System.Data;


namespace DB {
  public class BeltaroDataAdapter
  {
      protected BeltaroConnection.DBType connectiontype;
      protected string strSQL;
      protected object da;

      public BeltaroConnection.DBType ConnectionType {

          get { return connectiontype; }
          set { connectiontype = value; }

      }

      public string SQL {

          get { return strSQL; }
          set { strSQL = value;
                switch (connectiontype)
                {
                    case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlDataAdapter)da).SelectCommand.CommandText = strSQL; break;                   
                }
          }

      }

      public int CommandTimeout
      {
          get
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer: return ((System.Data.SqlClient.SqlDataAdapter)da).SelectCommand.CommandTimeout;
              }
              return 0;
          }
          set
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlDataAdapter)da).SelectCommand.CommandTimeout = value; break;                  
              }
          }
      }

      public BeltaroDataAdapter(string sql, BeltaroConnection dirconn) {
          connectiontype = dirconn.ConnectionType;
          strSQL = sql;

            switch (connectiontype) {
                // Only the connection is passed, not dirconn's transaction. The SelectCommand
                // keeps the SqlClient default timeout of 30 seconds unless CommandTimeout is set.
                case BeltaroConnection.DBType.SQLServer: da = new System.Data.SqlClient.SqlDataAdapter(strSQL, (System.Data.SqlClient.SqlConnection)dirconn.Connection); break;                
            }

      }

      /// <summary>
      /// Fill opens a closed connection itself and closes it afterwards, so it works before
      /// BeltaroConnection.Open. Rows go into a table with the adapter's default name.
      /// </summary>
      public void Fill(DataSet ds) {
            switch (connectiontype) {
                case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlDataAdapter)da).Fill(ds); break;               
            }
      }

      public void Fill(DataSet ds, string table) {

            switch (connectiontype) {
                // The table argument names the DataTable that receives the rows, creating it in ds
                // when absent.
                case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlDataAdapter)da).Fill(ds, table); break;                
            }
      }
    }
}
