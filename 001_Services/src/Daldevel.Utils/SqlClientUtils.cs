using System;
using System.Data;
using System.Data.SqlClient;

namespace Daldevel.Utils
{
    /// <summary>
    /// One-shot SQL Server commands on a connection string.
    /// </summary>
    public static class SqlClientUtils
    {
        private static SqlCommand CreateCommand(SqlConnection connection, string sql, IDbDataParameter[] parameters)
        {
            SqlCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (IDbDataParameter parameter in parameters)
                {
                    SqlParameter sqlParameter = parameter as SqlParameter ?? new SqlParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value);
                    command.Parameters.Add(sqlParameter);
                }
            }
            return command;
        }

        /// <summary>
        /// Runs a query and returns the first column of its first row converted to <typeparamref name="T"/> (default when none).
        /// </summary>
        public static T ExecuteScalar<T>(string sql, string connectionString, IDbDataParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (SqlCommand command = CreateCommand(connection, sql, parameters))
                {
                    object value = command.ExecuteScalar();
                    if (value == null || value == DBNull.Value)
                    {
                        return default(T);
                    }
                    if (value is T)
                    {
                        return (T)value;
                    }
                    return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Runs a query and returns all its result sets.
        /// </summary>
        public static DataSet GetDataSet(string sql, string connectionString, IDbDataParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (SqlCommand command = CreateCommand(connection, sql, parameters))
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    DataSet result = new DataSet();
                    adapter.Fill(result);
                    return result;
                }
            }
        }
    }
}
