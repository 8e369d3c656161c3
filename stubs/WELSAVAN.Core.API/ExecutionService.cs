// Replacement for the WELSAVAN Core API's execution service, which can't be had here: runs the named
// stored procedure on MariaDB through MySqlConnector.
using System.Data;
using MySqlConnector;
using WELSAVAN.Core.API.Models;

namespace WELSAVAN.Core.API.Services;

public interface IExecutionService
{
    ExecuteResponse ExecuteWithoutUser(ExecuteRequest request);
}

public class ExecutionService : IExecutionService
{
    private readonly string _connectionString;

    public ExecutionService(string connectionString)
    {
        _connectionString = connectionString;
    }

    public ExecuteResponse ExecuteWithoutUser(ExecuteRequest request)
    {
        using var connection = new MySqlConnection(_connectionString);
        connection.Open();
        using var command = new MySqlCommand(request.Method, connection) { CommandType = CommandType.StoredProcedure };
        // Parameters are bound to the procedure's parameters by name.
        foreach (var parameter in request.Parameters)
        {
            command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
        }

        var response = new ExecuteResponse();
        using var reader = command.ExecuteReader();
        do
        {
            var table = new ResultTable();
            while (reader.Read())
            {
                var row = new Dictionary<string, object>();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[reader.GetName(i)] = reader.IsDBNull(i) ? null! : reader.GetValue(i);
                }
                table.Rows.Add(row);
            }
            response.Tables.Add(table);
        } while (reader.NextResult());
        return response;
    }
}
