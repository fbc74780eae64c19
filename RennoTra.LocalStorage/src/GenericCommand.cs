/*
 * Wraps a provider IDbCommand and binds its parameters from a model object: each property of
 * Parameters becomes an @Name parameter. The binding happens lazily, on the first Execute call,
 * through CreateParameters and SetParameters in DatabaseExt. Every other IDbCommand member passes
 * straight through to the wrapped command.
 */
using System;
using System.Data;

namespace RennoTra.LocalStorage
{
    public class GenericCommand<T> : IDisposable, IDbCommand where T : new()
    {
        private readonly IDbCommand _dbCommand;
        private bool _disposed;

        public GenericCommand(IDbConnection connection)
        {
            _dbCommand = connection.CreateCommand();
        }

        public T Parameters { get; set; } = new T();
        public IDbCommand SqliteCommand => _dbCommand;

        /// <summary>
        /// Builds parameters only when the command has none, so values set on Parameters after the
        /// first execution are not copied. New parameters are created from a default T and then
        /// overwritten with the current Parameters values, with nulls sent as DBNull.
        /// </summary>
        private void PrepareParameters()
        {
            if (_dbCommand.Parameters.Count > 0) return;

            var dict = this.CreateParameters(new T());
            var props = typeof(T).GetPropertiesDict().WithoutPagingBase().Values;
            dict.SetParameters(Parameters, props);
        }
        
        public int ExecuteNonQuery()
        {
            PrepareParameters();
            return _dbCommand.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader()
        {
            PrepareParameters();
            return _dbCommand.ExecuteReader();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            PrepareParameters();
            return _dbCommand.ExecuteReader(behavior);
        }

        public object ExecuteScalar()
        {
            PrepareParameters();
            return _dbCommand.ExecuteScalar();
        }

        public string CommandText
        {
            get => _dbCommand.CommandText;
            set => _dbCommand.CommandText = value;
        }

        public IDbConnection Connection
        {
            get => _dbCommand.Connection;
            set => _dbCommand.Connection = value;
        }

        public IDbTransaction Transaction
        {
            get => _dbCommand.Transaction;
            set => _dbCommand.Transaction = value;
        }

        public int CommandTimeout
        {
            get => _dbCommand.CommandTimeout;
            set => _dbCommand.CommandTimeout = value;
        }

        public CommandType CommandType
        {
            get => _dbCommand.CommandType;
            set => _dbCommand.CommandType = value;
        }

        IDataParameterCollection IDbCommand.Parameters => _dbCommand.Parameters;

        public UpdateRowSource UpdatedRowSource
        {
            get => _dbCommand.UpdatedRowSource;
            set => _dbCommand.UpdatedRowSource = value;
        }

        /// <summary>
        /// Repeated calls are ignored, so the wrapped command is disposed only once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _dbCommand.Dispose();
        }

        public void Prepare()
        {
            _dbCommand.Prepare();
        }

        public void Cancel()
        {
            _dbCommand.Cancel();
        }

        public IDbDataParameter CreateParameter()
        {
            return _dbCommand.CreateParameter();
        }
    }
}
