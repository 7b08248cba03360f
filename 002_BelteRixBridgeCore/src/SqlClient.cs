/*
 * Wraps one SQL Server connection, which the constructor opens at once. Every later command is
 * built on that same connection through GetCommand, and parameters from GetParameter or
 * GetParameterOut are added before execution. Each step writes to the shared log under event ids
 * in the 700 range, with the database and server names parsed lazily from the connection string
 * and cached. A failed open is logged and swallowed, so callers should check IsConnected. A failed
 * execution is logged as 709 and rethrown. Dispose closes the connection.
 */
using System.Data;

using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;

namespace BelteRix.Bridge.Core
{
    public class SqlClient : IDisposable
    {
        private string _connectionString;
        private string _code;
        private string _databaseName;   // automatically extracted from connstring
        private string _serverName;   // automatically extracted from connstring
        private LogEntries _log;
        private SqlConnection _connection;

        /// <summary>
        /// The connection opens before the code is stored, so Code is still null while the open is
        /// logged. A failed open leaves the object usable but not connected.
        /// </summary>
        public SqlClient(string connString, LogEntries log, string connectionCode)
        {
            _connectionString = connString;
            _log = log;

            OpenConnection();    // On Instantiation create connection

            _code = connectionCode;
        }

        public SqlConnection Connection
        {
            get { return _connection; }
        }

        public string Code
        {
            get { return _code; }
        }

        public bool IsConnected
        {
            // Check if the connection is open
            get { return _connection != null && _connection.State == ConnectionState.Open; }
        }

        public string ServerName
        {
            get
            {
                // An empty result is never reused, because the length check sends every later call
                // back to the scan.
                if (_serverName != null && _serverName.Length > 0)
                {
                    // don't scan every time - just return what we already have
                    return _serverName;
                }
                else
                {
                    // OpenConnection assigns the connection field before it logs, so the names can
                    // be read even when Open then throws.
                    if (_connection == null || _connectionString.Length == 0)
                        return string.Empty;

                    // The search is case-sensitive, and the offset 7 skips the six letters of
                    // Server plus the equals sign. For Server=db1;Database=app; pos is 0 and end
                    // is 10, so the substring from 7 of length 3 gives db1. A value with no
                    // following semicolon, or a Data Source= key instead, gives an empty string.
                    int pos = _connectionString.IndexOf("Server");
                    int end = pos >= 0 ? _connectionString.IndexOf(";", pos) : -1;
                    string result = string.Empty;
                    if (pos >= 0 && end >= pos + 7)
                        result = _connectionString.Substring(pos + 7, end - (pos + 7));

                    _serverName = result;
                    return result;
                }
            }
        }

        public string DatabaseName
        {
            get
            {
                if (_databaseName != null && _databaseName.Length > 0)
                {
                    // don't scan every time - just return what we already have
                    return _databaseName;
                }
                else
                {
                    if (_connection == null || _connectionString.Length == 0)
                        return string.Empty;

                    // The offset 9 skips Database and its equals sign. In the same example pos is
                    // 11 and end is 23, so the substring from 20 of length 3 gives app.
                    int pos = _connectionString.IndexOf("Database"); // look for Database=
                    int end = pos >= 0 ? _connectionString.IndexOf(";", pos) : -1;
                    string result = string.Empty;
                    if (pos >= 0 && end >= pos + 9)
                        result = _connectionString.Substring(pos + 9, end - (pos + 9));

                    _databaseName = result;
                    return result;
                }
            }
        }

        private bool OpenConnection()
        {
            try
            {
                // A malformed connection string throws here before the field is assigned, so after
                // construction it stays null and IsConnected is false.
                _connection = new SqlConnection(_connectionString);
                if (_connection.State != ConnectionState.Open) _connection.Open();

                _log.AddDebug(new EventId(700, null), LogEvents.EventDescription(700, DatabaseName, ServerName));
                return true;
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(701, null), LogEvents.EventDescription(701, DatabaseName, ServerName, ex.ToString()));
                return false;
            }
        }

        private void CloseConnection()
        {
            // CloseConnection only closes an open connection; the else branch also runs when the
            // connection could not even be created.
            if (_connection != null && _connection.State == ConnectionState.Open)
            {
                _connection.Close();
                _log.AddDebug(new EventId(702, null), LogEvents.EventDescription(702, _connection.DataSource));
            }
            else
                _log.AddDebug(new EventId(703, null), LogEvents.EventDescription(703, _connection?.DataSource));
        }

        public SqlCommand GetCommand(string commandText, CommandType commandType)
        {
            try
            {
                // The command is bound to the shared connection. Nothing here checks that the
                // connection is open, so a closed connection fails only when the command runs.
                SqlCommand command = new SqlCommand(commandText, _connection);
                command.CommandType = commandType;

                _log.AddDebug(new EventId(704, null), LogEvents.EventDescription(704, commandText, DatabaseName, ServerName));
                return command;
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(705, null), LogEvents.EventDescription(705, commandText, DatabaseName, ServerName, ex.ToString()));
                // The Execute and GetDataReader methods use the returned command straight away, so
                // a null here reaches their catch block as an exception and is logged again as
                // 709.
                return null;
            }
        }

        public SqlParameter GetParameter(string parameter, object value)
        {
            // Creates an input parameter.

            SqlParameter sp = new SqlParameter(parameter, value != null ? value : DBNull.Value);

            // A null value is sent as DBNull.Value so the server receives SQL NULL, and the log
            // shows the text null for it.
            sp.Direction = ParameterDirection.Input;
            _log.AddDebug(new EventId(706, null), LogEvents.EventDescription(706, parameter, (value != null) ? value.ToString() : "null"));
            return sp;
        }

        public SqlParameter GetParameterOut(string parameter, SqlDbType type,
                                            object value = null, ParameterDirection parameterDirection = ParameterDirection.InputOutput)
        {
            // Creates a parameter with the given direction.
            SqlParameter sp = new SqlParameter(parameter, type);

            // set size for the string types. The size will default to 1 if unset.
            if (type == SqlDbType.NVarChar || type == SqlDbType.VarChar || type == SqlDbType.NText || type == SqlDbType.Text)
                sp.Size = -1;

            // Size -1 above gives the string types their max length. With the default InputOutput
            // direction the procedure both reads and overwrites the value, so read sp.Value after
            // execution, and with a reader only after the reader is closed.
            sp.Direction = parameterDirection;

            if (value != null)
                sp.Value = value;
            else
                sp.Value = DBNull.Value;

            _log.AddDebug(new EventId(707, null), LogEvents.EventDescription(707, parameter));
            return sp;
        }

        public int ExecuteNonQuery(string procedureName)
        {
            // Defaults to a stored procedure, so the name must be a procedure, not SQL text.
            return ExecuteNonQuery(procedureName, CommandType.StoredProcedure);
        }

        public int ExecuteNonQuery(string procedureName, CommandType commandType)
        {
            int result = -1;
            try
            {
                // The result is the row count the server reports, which is -1 for procedures that
                // run SET NOCOUNT ON.
                result = GetCommand(procedureName, commandType).ExecuteNonQuery();
                _log.AddInformation(new EventId(708, null), LogEvents.EventDescription(708, procedureName, DatabaseName, ServerName, result.ToString()));
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(709, null), LogEvents.EventDescription(709, procedureName, DatabaseName, ServerName, ex.ToString()));
                throw;
            }
            return result;
        }

        public int ExecuteNonQuery(string procedureName, List<System.Data.Common.DbParameter> parameters, CommandType commandType = CommandType.StoredProcedure)
        {
            int result = -1;
            try
            {
                var command = GetCommand(procedureName, commandType);
                // A null or empty list runs the command without parameters. An added parameter
                // belongs to this command, so the same objects cannot be added to a second command
                // while still attached here.
                if (parameters != null && parameters.Count > 0)
                {
                    command.Parameters.AddRange(parameters.ToArray());
                }
                result = command.ExecuteNonQuery();
                _log.AddInformation(new EventId(708, null), LogEvents.EventDescription(708, procedureName, DatabaseName, ServerName, result.ToString()));
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(709, null), LogEvents.EventDescription(709, procedureName, DatabaseName, ServerName, ex.ToString()));
                throw;
            }
            return result;
        }

        public object? ExecuteScalar(string procedureName)
        {
            return ExecuteScalar(procedureName, CommandType.StoredProcedure);
        }

        public object? ExecuteScalar(string procedureName, CommandType commandType = CommandType.StoredProcedure)
        {
            object? result = null;
            try
            {
                // Returns the first column of the first row, or null when there are no rows. A SQL
                // NULL comes back as DBNull.Value and is logged as empty text, not as null.
                result = GetCommand(procedureName, commandType).ExecuteScalar();
                _log.AddInformation(new EventId(708, null), LogEvents.EventDescription(708, procedureName, DatabaseName, ServerName, (result != null) ? result.ToString() : "null"));
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(709, null), LogEvents.EventDescription(709, procedureName, DatabaseName, ServerName, ex.ToString()));
                throw;
            }
            return result;
        }

        /// <summary>
        /// This overload takes SqlParameter rather than DbParameter, so a List&lt;SqlParameter&gt;
        /// built from GetParameter and GetParameterOut fits here without conversion.
        /// </summary>
        public object? ExecuteScalar(string procedureName, List<SqlParameter> parameters, CommandType commandType = CommandType.StoredProcedure)
        {
            object? result = null;
            try
            {
                var command = GetCommand(procedureName, commandType);
                if (parameters != null && parameters.Count > 0)
                {
                    command.Parameters.AddRange(parameters.ToArray());
                }
                result = command.ExecuteScalar();
                _log.AddInformation(new EventId(708, null), LogEvents.EventDescription(708, procedureName, DatabaseName, ServerName, (result != null) ? result.ToString() : "null"));
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(709, null), LogEvents.EventDescription(709, procedureName, DatabaseName, ServerName, ex.ToString()));
                throw;
            }
            return result;
        }

        public SqlDataReader GetDataReader(string procedureName)
        {
            return GetDataReader(procedureName, CommandType.StoredProcedure);
        }

        public SqlDataReader GetDataReader(string procedureName, CommandType commandType = CommandType.StoredProcedure)
        {
            SqlDataReader result;
            try
            {
                // The open reader keeps the shared connection busy until it is closed. Another
                // command on this client fails in the meantime unless the connection string
                // enables multiple active result sets.
                result = GetCommand(procedureName, commandType).ExecuteReader();
                _log.AddInformation(new EventId(710, null), LogEvents.EventDescription(710, procedureName, DatabaseName, ServerName));
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(709, null), LogEvents.EventDescription(709, procedureName, DatabaseName, ServerName, ex.ToString()));
                throw;
            }
            return result;
        }

        public SqlDataReader GetDataReader(string procedureName, List<System.Data.Common.DbParameter> parameters, CommandType commandType = CommandType.StoredProcedure)
        {
            SqlDataReader result;
            try
            {
                var command = GetCommand(procedureName, commandType);
                if (parameters != null && parameters.Count > 0)
                {
                    command.Parameters.AddRange(parameters.ToArray());
                }
                result = command.ExecuteReader();
                _log.AddInformation(new EventId(710, null), LogEvents.EventDescription(710, procedureName, DatabaseName, ServerName));
            }
            catch (Exception ex)
            {
                _log.AddError(new EventId(709, null), LogEvents.EventDescription(709, procedureName, DatabaseName, ServerName, ex.ToString()));
                throw;
            }
            return result;
        }

        /// <summary>
        /// Disposing only closes the connection, logging 702, or 703 when nothing was open to
        /// close.
        /// </summary>
        public void Dispose()
        {
            CloseConnection();
        }
    }
}
