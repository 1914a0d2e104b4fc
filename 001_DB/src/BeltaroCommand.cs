/*
 * Wraps a SQL Server SqlCommand in an untyped field, so callers can run statements on a
 * BeltaroConnection without using SqlClient types. Each member switches on connectiontype, and
 * only the SQLServer case touches the command. For any other type, setters only store the value
 * and the execute methods return a fallback. Failures are not thrown: constructors and execute
 * methods clear sMensagem_Erro on entry and put the exception message there, so callers must check
 * it. The connection's pending transaction is taken at construction, so BeginTransaction must come
 * before creating the commands that belong to it.
 */
using System;
using System.Data;

namespace DB {
  public class BeltaroCommand
  {
      protected BeltaroConnection.DBType connectiontype;
      protected object conn;
      protected object cmd;
      protected object dr;
      protected string strSQL;
      protected CommandType tipo;

      public BeltaroConnection.DBType ConnectionType
      {
          get { return connectiontype; }
          set { connectiontype = value; }
      }

      public string SQL
      {
          get { return strSQL; }
          set
          {
              strSQL = value;
              switch (connectiontype)
              {
                  // Only the SQLServer case copies the text into the command. After the
                  // parameterless constructor cmd is null, so setting ConnectionType to SQLServer
                  // and then SQL throws NullReferenceException.
                  case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlCommand)cmd).CommandText = strSQL; break;                
              }
          }
      }

      public CommandType CommandType
      {
          get { return tipo; }
          set
          {
              tipo = value;
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlCommand)cmd).CommandType = value; break;                
              }
          }
      }

      public int CommandTimeout
      {
          get
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer: return ((System.Data.SqlClient.SqlCommand)cmd).CommandTimeout;
              }
              return 0;
          }
          set
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlCommand)cmd).CommandTimeout = value; break;                  
              }
          }
      }

      /// <summary>
      /// Leaves cmd null and connectiontype at 0, which is neither SQLServer nor Oracle.
      /// ExecuteNonQuery then returns -2, and the reader and scalar methods return null with an
      /// empty message.
      /// </summary>
      public BeltaroCommand()
      {
      }

      /// <summary>
      /// dirconn is read before the try, so a null connection throws to the caller instead of
      /// filling sMensagem_Erro. The command keeps the SqlConnection object that dirconn.Connection
      /// holds now, so Open must come first; a later reopen creates a new object this command never
      /// sees.
      /// </summary>
      public BeltaroCommand(string sql, BeltaroConnection dirconn, ref string sMensagem_Erro)
      {
          sMensagem_Erro = "";
          connectiontype = dirconn.ConnectionType;
          strSQL = sql;
          try
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer:
                      // A pending transaction is attached here only. Later BeginTransaction or
                      // Commit calls do not reach commands already built. The timeout is 600
                      // seconds, against the SqlClient default of 30.
                      if (dirconn.Transaction == null)
                          cmd = new System.Data.SqlClient.SqlCommand(strSQL, (System.Data.SqlClient.SqlConnection)dirconn.Connection);
                      else
                          cmd = new System.Data.SqlClient.SqlCommand(strSQL, (System.Data.SqlClient.SqlConnection)dirconn.Connection, (System.Data.SqlClient.SqlTransaction)dirconn.Transaction);

                      ((System.Data.SqlClient.SqlCommand)cmd).CommandTimeout = 600;
                      break;
                  
              }
          }
          catch (Exception oErro)
          {
              sMensagem_Erro = oErro.Message;
          }
      }

      /// <summary>
      /// strSQL is still null when this SqlCommand is created, so the statement text must be
      /// supplied afterwards through the SQL property.
      /// </summary>
      public BeltaroCommand(BeltaroConnection dirconn, ref string sMensagem_Erro)
      {
          sMensagem_Erro = "";
          try
          {
              connectiontype = dirconn.ConnectionType;

              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer:
                      if (dirconn.Transaction == null)
                          cmd = new System.Data.SqlClient.SqlCommand(strSQL, (System.Data.SqlClient.SqlConnection)dirconn.Connection);
                      else
                          cmd = new System.Data.SqlClient.SqlCommand(strSQL, (System.Data.SqlClient.SqlConnection)dirconn.Connection, (System.Data.SqlClient.SqlTransaction)dirconn.Transaction);

                      ((System.Data.SqlClient.SqlCommand)cmd).CommandTimeout = 600;
                      break;
                  
              }
          }
          catch (Exception oErro)
          {
              sMensagem_Erro = oErro.Message;
          }
      }

      /// <summary>
      /// Returns the SqlClient affected-row count, which is -1 for a SELECT. It returns -2 when the
      /// type is not SQL Server, and -3 when execution throws.
      /// </summary>
      public int ExecuteNonQuery(ref string sMensagem_Erro)
      {
          sMensagem_Erro = "";
          try
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer: return ((System.Data.SqlClient.SqlCommand)cmd).ExecuteNonQuery();
                  
                  default:
                      sMensagem_Erro = "Tipo de Conexão não definida";
                      return -2;

              }
          }
          catch (Exception oErro)
          {
              sMensagem_Erro = oErro.Message;
              return -3;
          }
      }

      public BeltaroDataReader ExecuteReader(ref string sMensagem_Erro)
      {
          sMensagem_Erro = "";
          BeltaroDataReader dreader = null;
          try
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer: 
                      // For a non-SQL Server type dreader stays null and the message stays empty,
                      // so only sMensagem_Erro separates this from a failure. Closing this reader
                      // leaves the connection open.
                      dreader = new BeltaroDataReader(((System.Data.SqlClient.SqlCommand)cmd).ExecuteReader());                       
                      break;                  
              }
              return dreader;
          }
          catch (Exception oErro)
          {
              sMensagem_Erro = oErro.Message;
              return null;
          }
      }

      public BeltaroDataReader ExecuteReaderClose(ref string sMensagem_Erro)
      {
          sMensagem_Erro = "";
          BeltaroDataReader dreader = null;
          try
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer:
                      // CommandBehavior.CloseConnection makes closing the reader close the
                      // SqlConnection too. BeltaroConnection's IsOpen stays true, and its next
                      // Open finds the connection closed and creates a new one.
                      dreader = new BeltaroDataReader(((System.Data.SqlClient.SqlCommand)cmd).ExecuteReader(CommandBehavior.CloseConnection)); 
                      break;                  
              }
              return dreader;
          }
          catch (Exception oErro)
          {
              sMensagem_Erro = oErro.Message;
              return null;
          }
      }

      public object ExecuteScalar(ref string sMensagem_Erro)
      {
          sMensagem_Erro = "";
          object value= null;
          try
          {
              switch (connectiontype)
              {
                  // A null return can mean no row, an error or a non-SQL Server type, and only
                  // sMensagem_Erro tells them apart. A NULL cell gives DBNull.Value instead.
                  case BeltaroConnection.DBType.SQLServer: value = ((System.Data.SqlClient.SqlCommand)cmd).ExecuteScalar(); break;                  
              }
              return value;
          }
          catch (Exception oErro)
          {
              sMensagem_Erro = oErro.Message;
              return null;
          }            
      }

      /// <summary>
      /// Prepare has no try block, so SqlClient exceptions reach the caller directly.
      /// </summary>
      public void Prepare() 
      {            
            switch (connectiontype)
            {
                case BeltaroConnection.DBType.SQLServer: ((System.Data.SqlClient.SqlCommand)cmd).Prepare();break;                
            }            
      }
  }
}
