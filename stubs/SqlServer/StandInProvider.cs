// A stand-in for SQL Server: the ADO.NET provider classes (factory, connection, command,
// parameters, data adapter, transaction) over one shared StandInDatabase.
namespace SqlServerStandIn
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    public class StandInFactory : DbProviderFactory
    {
        public StandInFactory(StandInDatabase database)
        {
            Database = database;
        }

        public StandInDatabase Database { get; }

        public override DbConnection CreateConnection()
        {
            return new StandInConnection(Database);
        }

        public override DbCommand CreateCommand()
        {
            return new StandInCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new StandInParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new StandInDataAdapter();
        }
    }

    public class StandInDataAdapter : DbDataAdapter
    {
    }

    public class StandInConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        public StandInConnection(StandInDatabase database)
        {
            StandInDatabase = database;
        }

        internal StandInDatabase StandInDatabase { get; }

        /// <summary>Given by the database when the connection is first opened.</summary>
        public int Number { get; private set; }

        public override string ConnectionString { get; set; }

        /// <summary>
        /// Always StandIn, where SqlConnection gives the database named in the connection string or
        /// the one switched to.
        /// </summary>
        public override string Database
        {
            get { return "StandIn"; }
        }

        public override string DataSource
        {
            get { return "StandIn"; }
        }

        public override string ServerVersion
        {
            get { return "0"; }
        }

        public override ConnectionState State
        {
            get { return state; }
        }

        /// <summary>
        /// Does nothing, where SqlConnection switches to the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
        }

        /// <summary>
        /// Never reads ConnectionString and never fails, unlike SqlConnection, which connects to
        /// the server the string names.
        /// </summary>
        public override void Open()
        {
            if (Number == 0)
            {
                Number = StandInDatabase.NextConnection();
            }
            state = ConnectionState.Open;
        }

        public override void Close()
        {
            state = ConnectionState.Closed;
        }

        /// <summary>
        /// Works on a closed connection too, where SqlConnection throws InvalidOperationException.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new StandInTransaction(this, isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }
    }

    public class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection connection;
        private readonly IsolationLevel isolationLevel;

        public StandInTransaction(StandInConnection connection, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.isolationLevel = isolationLevel;
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return isolationLevel; }
        }

        /// <summary>
        /// Commit and Rollback do nothing, so a rolled-back transaction leaves its recorded
        /// commands and handed-out numbers in place, where SqlTransaction ends the transaction on
        /// the server.
        /// </summary>
        public override void Commit()
        {
        }

        public override void Rollback()
        {
        }
    }

    public class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection parameters = new StandInParameterCollection();

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection { get; set; }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        private StandInDatabase Target
        {
            get
            {
                StandInConnection connection = (StandInConnection)DbConnection;
                if (connection == null || connection.State != ConnectionState.Open)
                {
                    throw new InvalidOperationException("The command needs an open connection.");
                }
                return connection.StandInDatabase;
            }
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        public override int ExecuteNonQuery()
        {
            return Target.Execute(this);
        }

        public override object ExecuteScalar()
        {
            DataTable table = Target.Read(this).Tables[0];
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }

        protected override DbParameter CreateDbParameter()
        {
            return new StandInParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Target.Read(this).CreateDataReader();
        }
    }

    public class StandInParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; } = "";

        public override int Size { get; set; }

        public override string SourceColumn { get; set; } = "";

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }

    public class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        public override int Count
        {
            get { return items.Count; }
        }

        public override object SyncRoot
        {
            get { return items; }
        }

        public override int Add(object value)
        {
            items.Add((DbParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                Add(value);
            }
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(object value)
        {
            return items.Contains((DbParameter)value);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return items.IndexOf((DbParameter)value);
        }

        public override int IndexOf(string parameterName)
        {
            return items.FindIndex(item => string.Equals(item.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            items.Insert(index, (DbParameter)value);
        }

        public override void Remove(object value)
        {
            items.Remove((DbParameter)value);
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            items.RemoveAt(IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return items[IndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            items[index] = value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            items[IndexOf(parameterName)] = value;
        }
    }
}
