/*
 * Wraps a data reader in an untyped field and reads the current row by index or column name, with
 * typed getters and bulk copies into arrays, hashtables, lists and DataTables. The constructor
 * sets the type only for a SqlDataReader; otherwise connectiontype stays 0 and members fall back
 * to -1, false, null or a "not found" string. Typed getters parse the value's ToString and return
 * a default such as 0 or DateTime.MinValue on any failure, so a NULL column and a real zero look
 * alike. Read must position the reader before values are read.
 */
using System;
using System.Data;
using System.Collections;

namespace DB {
  public class BeltaroDataReader
  {
      protected BeltaroConnection.DBType connectiontype;
      protected object dr;

      public BeltaroConnection.DBType ConnectionType {

          get { return connectiontype; }
          set { connectiontype = value; }

      }

      public int FieldCount {
          get { 
              switch(connectiontype){ 
                  case BeltaroConnection.DBType.SQLServer : return ((System.Data.SqlClient.SqlDataReader)dr).FieldCount;
              }
              return -1;
          }
      }

      public bool HasRows
      {
          get
          {
              switch (connectiontype)
              {
                  case BeltaroConnection.DBType.SQLServer : return ((System.Data.SqlClient.SqlDataReader)dr).HasRows;
              }
              return false;
          }
      }

      public BeltaroDataReader(object dreader) {
            dr = dreader;
            
            // The test compares exact runtime types, and a null dreader throws here because
            // GetType is called on it.
            if(dreader.GetType() == typeof(System.Data.SqlClient.SqlDataReader)) { connectiontype = BeltaroConnection.DBType.SQLServer; }
      }

      public Boolean Read()
      {
            switch (connectiontype)
            {
                case BeltaroConnection.DBType.SQLServer: return ((System.Data.SqlClient.SqlDataReader)dr).Read();
            }
          return false;
      }

      /// <summary>
      /// Calls Read x times whatever it returns, so running past the last row still gives true;
      /// false comes only when Read throws. Zero or negative x reads nothing.
      /// </summary>
      public Boolean Skip(int x)
      {
          try
          {
              for (int i = 0; i < x; i++) this.Read();
              return true;
          }
          catch
          {
              return false;
          }
      }

      public object GetValue(int i) {
            switch (connectiontype) {
                case BeltaroConnection.DBType.SQLServer:
                          // HasRows is true for any non-empty result whether or not Read was
                          // called, so this exception fires only on an empty result. Reading
                          // before Read on a non-empty result reaches the SqlDataReader indexer,
                          // which throws its own error. A NULL cell returns DBNull.Value.
                          if (((System.Data.SqlClient.SqlDataReader)dr).HasRows){
                              return ((System.Data.SqlClient.SqlDataReader)dr)[i];
                          }
                          else{
                              throw new System.Exception("Tentativa de leitura sem atualização do ponteiro. Provavel causa: faltar do comando Read()");
                          } 

                default: return "Campo não encontrado";
            }
      }

      public object GetValue(string campo)
      {
          //verifica se a coluna está em tabela com dois separadores V1 -> Tabela.Coluna
          if (campo.Contains("."))
          {
              // Only the part after the last dot is kept: "T.Col" becomes "Col" and "a.b.c"
              // becomes "c".
              string[] aTabela_Coluna = campo.Split(new char[] { '.' });
              campo = aTabela_Coluna[aTabela_Coluna.Length - 1];
          }
          switch (connectiontype)
          {
              case BeltaroConnection.DBType.SQLServer:
                  if (((System.Data.SqlClient.SqlDataReader)dr).HasRows)
                  {
                      return ((System.Data.SqlClient.SqlDataReader)dr)[campo];
                  }
                  // On an empty result GetString(campo) gets null and throws
                  // NullReferenceException, which the typed getters turn into their default. An
                  // unknown name makes the indexer throw IndexOutOfRangeException.
                  return null;
          }
          return "Campo não encontrado";
      }

      /// <summary>
      /// DBNull.Value converts to an empty string, so a NULL column reads as "".
      /// </summary>
      public string GetString(int i) {
          return this.GetValue(i).ToString();
      }

      public string GetString(string campo)
      {
          return this.GetValue(campo).ToString();
      }

      public string GetName(int i) {
            switch (connectiontype) {
                case BeltaroConnection.DBType.SQLServer : return ((System.Data.SqlClient.SqlDataReader)dr).GetName(i);
            }
            return "Campo não encontrado";
      }

      public System.Type GetFieldType(int i) {
            switch (connectiontype) {
                case BeltaroConnection.DBType.SQLServer : return ((System.Data.SqlClient.SqlDataReader)dr).GetFieldType(i);
            }
            return null;
      }

      /// <summary>
      /// No dot stripping here. It returns int.MinValue when the text is "" (NULL) or unparsable,
      /// e.g. "12.5". A missing column throws, because the indexer is outside the try.
      /// </summary>
      public int GetIntValue(string campo) {
            string r="";
            int er = int.MinValue;
            switch (connectiontype) {
                case BeltaroConnection.DBType.SQLServer: r = ((System.Data.SqlClient.SqlDataReader)dr)[campo].ToString(); break;                
            }
            try { if(r!="")er = int.Parse(r); } catch { }
            return er;
      }

      public int GetInteger(string campo)
      {
          // Any failure, including "" from NULL or "12.5", returns 0.
          try { return Convert.ToInt32(this.GetString(campo)); }
          catch { return 0; }
      }

      public bool GetBoolean(string campo)
      {
          // Bit columns render as "True" or "False", so the first test handles them. Otherwise the
          // text must convert to exactly 1: "1" gives true, "0" or "2" false, and "False" or other
          // non-numbers throw and give false.
          try { return this.GetString(campo).ToUpper() == "TRUE" || Convert.ToInt32(this.GetString(campo)) == 1; }
          catch { return false; }
      }

      public double GetDouble(string campo)
      {
          try { return Convert.ToDouble(this.GetString(campo)); }
          catch { return 0; }
      }

      public decimal GetDecimal(string campo)
      {
          try { return Convert.ToDecimal(this.GetString(campo)); }
          catch { return 0; }
      }

      public long GetLong(string campo)
      {
          try { return Convert.ToInt64(this.GetString(campo)); }
          catch { return 0; }
      }

      public DateTime GetDate(string campo)
      {
          // A NULL column gives "" and therefore DateTime.MinValue.
          try { return Convert.ToDateTime(this.GetString(campo)); }
          catch { return DateTime.MinValue; }
      }

      public string[] GetRowTitles()
      {
            string[] strtitles = new string[FieldCount];

            for (int i = 0; i < strtitles.Length; i++)
            {
                strtitles[i] = this.GetName(i);
            }
            return strtitles;
      }

      public Hashtable GetHashValues()
      {
          int cont = this.FieldCount;
          // Hashtable.Add throws ArgumentException on a duplicate key, so two columns with the
          // same name make this throw. Values may be DBNull.Value.
          Hashtable dados = new Hashtable(cont);
          for (int i=0;i<cont;i++){
              dados.Add(this.GetName(i), this.GetValue(i));
          }
          return dados;
      }

      public Hashtable GetHashValues_ToUpper()
      {
          int cont = this.FieldCount;
          Hashtable dados = new Hashtable(cont);
          for (int i = 0; i < cont; i++)
          {
              // Upper-casing also collides names that differ only in case, such as "Id" and "ID".
              dados.Add(this.GetName(i).ToUpper(), this.GetValue(i));
          }
          return dados;
      }

      public ArrayList GetArrayValues()
      {
          ArrayList dados = new ArrayList(FieldCount);
          // ArrayList(n) sets Capacity to n and the adds never exceed it, so the loop runs
          // FieldCount times.
          for (int i = 0; i < dados.Capacity; i++)
          {
              dados.Add(GetValue(i));
          }
          return dados;
      }

      public DataTable GetDataTable()
      {
          DataTable dt = new DataTable();
          // The first Read tests for rows and positions on the first one; an empty result returns
          // a table with no columns. The reader ends past its last row and is not closed.
          if (this.Read())
          {

              for (int i = 0; i < FieldCount; i++)
              {
                  dt.Columns.Add(GetName(i), GetFieldType(i));
              }
              do
              {
                  DataRow dr = dt.NewRow();
                  for (int i = 0; i < FieldCount; i++)
                  {
                      dr[i] = this.GetValue(i);
                  }
                  dt.Rows.Add(dr);
              }
              while (Read());
          }
          return dt;
      }

      /// <summary>
      /// Skips start rows, then copies up to end rows. With start 2 and end 3, rows 3 to 5 are
      /// copied.
      /// </summary>
      public DataTable GetDataTable(int start , int end)
      {
          DataTable dt = new DataTable();

          // Skipped rows are read and discarded. When start passes the last row, the next Read is
          // false and an empty table comes back.
          for (int i = 0; i < start; i++)
          {
              this.Read();
          }
          
          
          if (this.Read())
          {
              
              for (int i = 0; i < FieldCount; i++)
              {
                  dt.Columns.Add(GetName(i), GetFieldType(i));
              }

              // contador counts copied rows and is tested before Read, so end 3 stops after the
              // third row without reading a fourth. Because this is a do-while, end 0 or 1 still
              // copies one row.
              int contador=1;
              do
              {
                  DataRow dr = dt.NewRow();
                  for (int i = 0; i < FieldCount; i++)
                  {
                      dr[i] = this.GetValue(i);
                  }
                  dt.Rows.Add(dr);
              }
              while (contador++ < end && Read());
          }
          return dt;
      }

      public string[] GetRowValues()
      {
            string[] strvalues = new string[FieldCount];

            for (int i = 0; i < strvalues.Length; i++)
            {
                switch (connectiontype) {
                    // Reads the indexer directly with no HasRows check, so NULL becomes "".
                    case BeltaroConnection.DBType.SQLServer: strvalues[i] = ((System.Data.SqlClient.SqlDataReader)dr)[i].ToString();break;
                    
                }
            }
            return strvalues;
      }


      public void Close() {
            switch (connectiontype) {
                // For a reader from ExecuteReaderClose, closing also closes the SqlConnection.
                case BeltaroConnection.DBType.SQLServer : ((System.Data.SqlClient.SqlDataReader)dr).Close();break;               

            }
      }

      /* Métodos que pegam o valor do campo com o nome especificado
       */

      public string String(string campo) {
          // Value returns null for an unknown column, so ToString throws NullReferenceException.
          return this.Value(campo).ToString();
      }

      public int Int(string campo) {
          // int.Parse throws on "" from a NULL column and on text such as "12.5".
          return int.Parse(this.Value(campo).ToString());
      }

      /// <summary>
      /// Names are trimmed and compared exactly and case-sensitively, with no dot stripping; the
      /// first match wins. Column titles are rebuilt on every call.
      /// </summary>
      public object Value(string campo) {
          string[] fields = GetRowTitles();
        
          for(int i=0;i<FieldCount;i++){
            if (fields[i].Trim() == campo) return this.GetValue(i);
          }
          //se campo não foi achado
          return null;
          
      }

  }
}
