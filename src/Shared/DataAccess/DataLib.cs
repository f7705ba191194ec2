/*
 * Every public execute call funnels into Run. Run takes the given connection or the held one, and
 * builds a command with its type, text, optional transaction and parameters. It runs the delegate
 * the caller passes (adapter fill, non-query, scalar or reader load), clears the parameters and
 * disposes the command. The GetDataTable overloads go through GetTable, which loads a reader into
 * a DataTable and may rename it. Parameters come from CreateParameter, built by the same factory
 * as the commands.
 */
namespace Bralerio.Shared.DataAccess
{
    #region References
    using System;
    using System.Data;
    using System.Data.Common;
    #endregion

    /// <summary>
    /// ADO.NET helper of the data-access layer: runs commands over the provider factory and
    /// connection string it is given. A DataLib holds one connection for its life: a call given
    /// no connection runs on it and leaves it open, so a procedure sees the #temp tables made
    /// on GetConnection()'s connection; a call given a connection or transaction runs on that.
    /// </summary>
    public class DataLib
    {
        #region Class-Level Declarations
        private readonly DbProviderFactory factory;
        private readonly string connectionString;
        private readonly string dbInUse;
        /// <summary>
        /// Made on the first GetConnection call and kept for the DataLib's life; nothing here
        /// closes or disposes it.
        /// </summary>
        private DbConnection connection;
        #endregion

        #region Constructor
        public DataLib(DbProviderFactory providerFactory, string connectionString, string dbInUse)
        {
            this.factory = providerFactory;
            this.connectionString = connectionString;
            this.dbInUse = dbInUse;
        }
        #endregion

        /// <summary>Name of the database in use.</summary>
        public string DBInUse
        {
            get { return dbInUse; }
        }

        #region Parameters and connections
        public IDbDataParameter CreateParameter(string name, DbType dbType, object value)
        {
            IDbDataParameter parameter = factory.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            // A null value is sent as DBNull.Value, so a null argument reaches the database as SQL
            // NULL.
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        /// <summary>Returns this DataLib's connection, made on first use and opened when it is not open.</summary>
        public IDbConnection GetConnection()
        {
            if (connection == null)
            {
                connection = factory.CreateConnection();
                connection.ConnectionString = connectionString;
            }
            // A connection that is not open is opened here, so callers never open it themselves.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            return connection;
        }
        #endregion

        #region Execute
        public DataSet ExecuteDataset(CommandType commandType, string commandText, params IDbDataParameter[] parameters)
        {
            return Run(null, null, commandType, commandText, parameters, command =>
            {
                DbDataAdapter adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = (DbCommand)command;
                DataSet dataSet = new DataSet();
                // Fill runs SelectCommand on the already open connection and leaves it open. Each
                // result set of the batch becomes one table of dataSet.
                adapter.Fill(dataSet);
                return dataSet;
            });
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] parameters)
        {
            return ExecuteNonQuery(null, commandType, commandText, parameters);
        }

        public int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText, params IDbDataParameter[] parameters)
        {
            // A null connection falls through to the held connection in Run. CommonLib passes the
            // connection it made its temp table on.
            return Run(connection, null, commandType, commandText, parameters, command => command.ExecuteNonQuery());
        }

        public object ExecuteScalar(CommandType commandType, string commandText, params IDbDataParameter[] parameters)
        {
            return Run(null, null, commandType, commandText, parameters, command => command.ExecuteScalar());
        }

        public DataTable GetDataTable(string commandText)
        {
            return GetDataTable(commandText, CommandType.Text);
        }

        public DataTable GetDataTable(string commandText, CommandType commandType)
        {
            // These overloads pass no parameters, so any filter value must already be in
            // commandText.
            return GetTable(null, null, commandType, commandText, null);
        }

        public DataTable GetDataTable(string commandText, string tableName)
        {
            return GetTable(null, null, CommandType.Text, commandText, tableName);
        }

        public DataTable GetDataTable(IDbConnection connection, string commandText, string tableName)
        {
            return GetTable(connection, null, CommandType.Text, commandText, tableName);
        }

        public DataTable GetDataTable(IDbTransaction transaction, string commandText)
        {
            // The command runs on the transaction's connection; a null transaction throws here.
            return GetTable(transaction.Connection, transaction, CommandType.Text, commandText, null);
        }
        #endregion

        #region Private methods
        private DataTable GetTable(IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, string tableName)
        {
            DataTable dataTable = Run(connection, transaction, commandType, commandText, null, command =>
            {
                DataTable table = new DataTable();
                using (IDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            });
            // Without tableName, the loaded table keeps its default name.
            if (tableName != null)
            {
                dataTable.TableName = tableName;
            }
            return dataTable;
        }

        private T Run<T>(IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] parameters, Func<IDbCommand, T> execute)
        {
            if (connection == null)
            {
                connection = GetConnection();
            }
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandType = commandType;
                command.CommandText = commandText;
                // Only the transaction overload of GetDataTable passes a transaction; every other
                // call sets null.
                command.Transaction = transaction;
                if (parameters != null)
                {
                    foreach (IDbDataParameter parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                }
                // execute receives the ready command and decides how it runs and what it returns.
                T result = execute(command);
                // Clearing detaches the caller's parameter objects from this command so they can
                // be added to another command. SqlClient rejects a parameter that is still held by
                // another collection.
                command.Parameters.Clear();
                return result;
            }
        }
        #endregion
    }
}
