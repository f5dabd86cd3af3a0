/*
 * A single shared instance offers two ways to reach the database. BeginTran opens a connection
 * held in con and starts a transaction in trans; createCommand and the doExecuteQuery overloads
 * bind to those fields. Commit or Rollback then finishes the transaction and closes the
 * connection. doSqlQuery, doSqlExec and doSqlQueryCount pass SQL to mm50simple.mm40Database and do
 * not use con or trans.
 */
namespace mm60PlgSv連合会取り込み
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    
    #region Database処理
    internal class clsDataBase
    {
        /// <summary>
        /// Created once when the class loads; the private constructor leaves getInstance as the
        /// only way to reach it, so all callers share the connection and transaction fields.
        /// </summary>
        private static clsDataBase instance = new clsDataBase();
        
        /// <summary>
        /// A CommandTimeout of 0 lets commands run without a time limit.
        /// </summary>
        private const int TIME_OUT = 0;
        
        private const string CON_STRING = "Data Source=localhost\\MULTIMARKER2010;" +
                                          "Initial Catalog=multimarker;" +
                                          "User ID=checkup;" +
                                          "Password=YOUR_PASSWORD;" +
                                          "Connection Timeout=0";
        
        private SqlConnection con = null;
        
        private SqlTransaction trans = null;
        
        private clsDataBase()
        {
        }
        
        public static clsDataBase getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Opens a connection only when none is held, so repeated calls reuse it until
        /// CloseConnection clears the field.
        /// </summary>
        private void CreateConnection()
        {
            if (con == null)
            {
                con = new SqlConnection(CON_STRING);
                con.Open();
            }
        }
        
        private void CloseConnection()
        {
            if (con != null)
            {
                con.Close();
                con = null;
            }
        }
        
        public void BeginTran()
        {
            CreateConnection();
            trans = con.BeginTransaction();
        }

        /// <summary>
        /// SqlTransaction.Connection becomes null once the transaction is committed or rolled back,
        /// so this check keeps a second Commit or Rollback from acting on a finished transaction.
        /// The connection is closed only when the commit actually ran.
        /// </summary>
        public void Commit()
        {
            if (trans.Connection != null)
            {
                trans.Commit();
                CloseConnection();
            }
        }

        public void Rollback()
        {
            if (trans.Connection != null)
            {
                trans.Rollback();
                CloseConnection();
            }
        }
        
        /// <summary>
        /// Runs on the connection and transaction current at the time of the call, so BeginTran
        /// must have opened them first.
        /// </summary>
        public int doExecuteQuery(string sql)
        {
            SqlCommand command = new SqlCommand(sql, con, trans);
            command.CommandTimeout = TIME_OUT;
            return command.ExecuteNonQuery();
        }
        
        /// <summary>
        /// The command captures con and trans as they are now; a command created before BeginTran
        /// does not take part in the later transaction.
        /// </summary>
        public SqlCommand createCommand(string sql)
        {
            SqlCommand command = new SqlCommand(sql, con, trans);
            command.CommandTimeout = TIME_OUT;
            return command;
        }
        
        /// <summary>
        /// Each parameter is added as NVarChar the first time its name is seen, and later calls
        /// only set its value, so one command can be reused in a loop. An empty string is sent as
        /// NULL.
        /// </summary>
        public int doExecuteQuery(SqlCommand command, Dictionary<string, string> bindParams)
        {
            string bindName = "";
            foreach(KeyValuePair<string, string> item in bindParams)
            {
                bindName = "@" + item.Key;
                
                if (!command.Parameters.Contains(bindName))
                    command.Parameters.Add(bindName, SqlDbType.NVarChar);
                
                if (item.Value.Length == 0)
                    command.Parameters[bindName].Value = SqlString.Null;
                else
                    command.Parameters[bindName].Value = item.Value;
            }
            
            return command.ExecuteNonQuery();
        }
        
        // "value"をbindParamsのkeyとして使っているものに対し;
        // keyをデータタイプの文字列としたバージョン;
        public int doExecuteQuery(SqlCommand command, Dictionary<string, KeyValuePair<string, string>> bindParams)
        {
            string bindName = "";
            foreach(KeyValuePair<string, KeyValuePair<string, string>> item in bindParams)
            {
                bindName = "@" + item.Key;
                
                if (!command.Parameters.Contains(bindName))
                {
                    // The SQL type is fixed when the parameter is first added; a later call that
                    // gives another type name for the same key keeps the first type.
                    switch (item.Value.Key)
                    {
                        case "int":
                            command.Parameters.Add(bindName, SqlDbType.Int);
                            break;
                        case "bigint":
                            command.Parameters.Add(bindName, SqlDbType.BigInt);
                            break;
                        case "datetime":
                            command.Parameters.Add(bindName, SqlDbType.DateTime);
                            break;
                        default:
                            command.Parameters.Add(bindName, SqlDbType.NVarChar);
                            break;
                    }
                }
                
                // An empty value is sent as NULL whatever the type name.
                if (item.Value.Value.Length == 0)
                {
                    command.Parameters[bindName].Value = SqlString.Null;
                }
                else
                {
                    switch (item.Value.Key)
                    {
                        case "int":
                            // Parsed as double and then cast, so any fraction is cut toward zero:
                            // "12.7" becomes 12.
                            command.Parameters[bindName].Value = (int)double.Parse(item.Value.Value);
                            break;
                        case "bigint":
                            // Parsed as decimal, which holds any bigint value exactly.
                            command.Parameters[bindName].Value = decimal.Parse(item.Value.Value);
                            break;
                        case "datetime":
                            command.Parameters[bindName].Value = DateTime.Parse(item.Value.Value);
                            break;
                        default:
                            command.Parameters[bindName].Value = item.Value.Value;
                            break;
                    }
                }
            }
            
            return command.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Builds a new command on each call, so parameters never carry over from earlier calls;
        /// AddWithValue infers each parameter's type from its value.
        /// </summary>
        public int doExecuteQuery(string sql, Dictionary<string, string> bindParams)
        {
            SqlCommand command = new SqlCommand(sql, con, trans);
            command.CommandTimeout = TIME_OUT;
            
            foreach(KeyValuePair<string, string> item in bindParams)
            {
                if (item.Value.Length == 0)
                    command.Parameters.AddWithValue("@"+item.Key, SqlString.Null);
                else
                    command.Parameters.AddWithValue("@"+item.Key, item.Value);
            }
            
            return command.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Reads the first column of the first row, such as the count(*) that existsTable asks for.
        /// </summary>
        public int doSqlQueryCount(string sql)
        {
            DataTable dt = doSqlQuery(sql);
            return mm50simple.mm40Database.sqlCInt(dt.Rows[0][0]);
        }
        
        public DataTable doSqlQuery(string sql)
        {
            return mm50simple.mm40Database.doSqlQuery(sql);
        }
        
        public int doSqlExec(string sql)
        {
            return mm50simple.mm40Database.doSqlExec(sql);
        }
    }
    #endregion
}
