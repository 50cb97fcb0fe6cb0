/*
 * Runs SQL text against a Jet OLE DB (Access) database through the System.Data.OleDb provider
 * factory. Each constructor builds one connection string, and every call reuses it. Each Execute
 * method creates its own command and connection and passes them to PrepareCommand, which attaches
 * the text and parameters and opens the connection. The non-query, scalar and data-set calls close
 * their connection before returning, but ExecuteReader hands the open connection to the reader it
 * returns.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace DotNet.Framework.Common {
    public class AccessHelper {
        private string connectionString;
        private DbProviderFactory DbFactory;
        /// <summary>
        /// A null or empty path is rejected here, but any other value goes into Data Source
        /// unchecked, so a bad path fails only when a connection opens.
        /// </summary>
        public AccessHelper(string database) {
            if(string.IsNullOrEmpty(database))
                throw new ArgumentNullException("database");
            DbFactory = DbProviderFactories.GetFactory("System.Data.OleDb");
            connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;Data Source={0}", database);
        }
        public AccessHelper(string database, string password) {
            if(string.IsNullOrEmpty(database))
                throw new ArgumentNullException("database");
            DbFactory = DbProviderFactories.GetFactory("System.Data.OleDb");
            // With Persist Security Info=True, the password stays readable in the connection's
            // ConnectionString after it opens.
            connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=True;Data Source={0};Jet OLEDB:Database Password={1}", database, password);
        }
        /// <summary>
        /// Returns a closed connection that the caller must open and dispose; no other method here
        /// uses it.
        /// </summary>
        public DbConnection GetConnection() {
            DbConnection conn = DbFactory.CreateConnection();
            conn.ConnectionString = this.connectionString;
            return conn;
        }
        public int ExecuteNonQuery(string cmdText, params OleDbParameter[] cmdParms) {
            DbCommand cmd = DbFactory.CreateCommand();
            using(DbConnection conn = DbFactory.CreateConnection()) {
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                int val = cmd.ExecuteNonQuery();
                // Clearing detaches the caller's OleDbParameter objects so they can be added to
                // another command, because a parameter belongs to only one collection at a time.
                cmd.Parameters.Clear();
                return val;
            }
        }

        public int ExecuteNonQuery(string cmdText) {
            DbCommand cmd = DbFactory.CreateCommand();
            using(DbConnection conn = DbFactory.CreateConnection()) {
                PrepareCommand(cmd, conn, cmdText, null);
                int val = cmd.ExecuteNonQuery();
                return val;
            }
        }

        public DbDataReader ExecuteReader(string cmdText, params OleDbParameter[] cmdParms) {
            DbCommand cmd = DbFactory.CreateCommand();
            DbConnection conn = DbFactory.CreateConnection();
            try {
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                // CloseConnection ties the connection to the reader: the caller must close or
                // dispose the reader, and that closes the connection.
                DbDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return rdr;
            } catch {
                // If the command fails before a reader exists, nothing else would close the
                // connection.
                conn.Close();
                throw;
            }
        }

        public DbDataReader ExecuteReader(string cmdText) {
            DbCommand cmd = DbFactory.CreateCommand();
            DbConnection conn = DbFactory.CreateConnection();
            try {
                PrepareCommand(cmd, conn, cmdText, null);
                DbDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                return rdr;
            } catch {
                conn.Close();
                throw;
            }
        }

        public DataSet ExecuteDataSet(string cmdText) {
            DbCommand cmd = DbFactory.CreateCommand();
            using(DbConnection conn = DbFactory.CreateConnection()) {
                PrepareCommand(cmd, conn, cmdText, null);
                // Fill leaves the already open connection open, and the using block closes it
                // afterwards.
                DbDataAdapter adapter = DbFactory.CreateDataAdapter();
                adapter.SelectCommand = cmd;
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        public string ExecuteScalar(string cmdText, params DbParameter[] cmdParms) {
            DbCommand cmd = DbFactory.CreateCommand();
            using(DbConnection conn = DbFactory.CreateConnection()) {
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                // Convert.ToString turns both a null result (no rows) and DBNull into an empty
                // string, so callers cannot tell them apart.
                string val = Convert.ToString(cmd.ExecuteScalar());
                cmd.Parameters.Clear();
                return val;
            }
        }

        public string ExecuteScalar(string cmdText) {
            DbCommand cmd = DbFactory.CreateCommand();
            using(DbConnection conn = DbFactory.CreateConnection()) {
                PrepareCommand(cmd, conn, cmdText, null);
                string val = Convert.ToString(cmd.ExecuteScalar());
                return val;
            }
        }

        /// <summary>
        /// OLE DB binds ? placeholders by position, so the parameter array order must match the
        /// order of the ? marks in cmdText. A null array adds no parameters, and an already open
        /// connection is not opened again.
        /// </summary>
        private void PrepareCommand(DbCommand cmd, DbConnection conn, string cmdText, DbParameter[] cmdParms) {
            conn.ConnectionString = connectionString;
            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            if(cmdParms != null) {
                foreach(DbParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
            if(conn.State != ConnectionState.Open) {
                conn.Open();
            }
        }
    }
}
