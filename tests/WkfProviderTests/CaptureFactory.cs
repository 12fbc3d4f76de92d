// Test stand-in: an ADO.NET provider that reaches no database. Each command records its SQL text
// and returns no rows, so a data provider's statements can be read without SQL Server or Jet.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace WkfProviderTests
{
    public sealed class CaptureFactory : DbProviderFactory
    {
        public static readonly CaptureFactory Instance = new CaptureFactory();
        public static readonly List<string> Commands = new List<string>();

        public override DbConnection CreateConnection() => new CaptureConnection();
        public override DbCommand CreateCommand() => new CaptureCommand();
        public override DbDataAdapter CreateDataAdapter() => new CaptureAdapter();
    }

    sealed class CaptureAdapter : DbDataAdapter
    {
    }

    sealed class CaptureConnection : DbConnection
    {
        ConnectionState meState = ConnectionState.Closed;
        public override string ConnectionString { get; set; }
        public override string Database => "";
        public override string DataSource => "";
        public override string ServerVersion => "";
        public override ConnectionState State => meState;
        public override void ChangeDatabase(string databaseName) { }
        public override void Close() { meState = ConnectionState.Closed; }
        public override void Open() { meState = ConnectionState.Open; }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new System.NotSupportedException();
        protected override DbCommand CreateDbCommand() => new CaptureCommand { Connection = this };
    }

    sealed class CaptureCommand : DbCommand
    {
        readonly OdbcCommand moParameters = new OdbcCommand();
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => moParameters.Parameters;
        protected override DbTransaction DbTransaction { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OdbcParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            CaptureFactory.Commands.Add(CommandText);
            return new DataTableReader(new DataTable());
        }

        public override int ExecuteNonQuery()
        {
            CaptureFactory.Commands.Add(CommandText);
            return 1;
        }

        public override object ExecuteScalar()
        {
            CaptureFactory.Commands.Add(CommandText);
            return null;
        }
    }
}
