using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using UglyToad.PdfPig;

// The tests share one database, and the shift tests read "the latest shift", so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELSAVAN.Sample.Tests;

/// <summary>
/// The real program on the test host, over the database that db/start.sh loads.
/// </summary>
public class TestApp : WebApplicationFactory<Program>
{
    /// <summary>
    /// Inserts one row with its values as parameters and returns its id.
    /// </summary>
    public int Insert(string table, object values)
    {
        var properties = values.GetType().GetProperties();
        using var connection = new MySqlConnection(Services.GetRequiredService<IConfiguration>().GetConnectionString("DORVATOR"));
        connection.Open();
        using var command = new MySqlCommand(
            $"INSERT INTO {table} ({string.Join(", ", properties.Select(p => $"`{p.Name}`"))}) " +
            $"VALUES ({string.Join(", ", properties.Select(p => "@" + p.Name))}); SELECT LAST_INSERT_ID();", connection);
        foreach (var property in properties)
        {
            command.Parameters.AddWithValue("@" + property.Name, property.GetValue(values));
        }
        return Convert.ToInt32(command.ExecuteScalar());
    }

    /// <summary>
    /// The words of every page, in the order a PDF reader finds them.
    /// </summary>
    public static string PdfText(byte[] pdf)
    {
        using var document = PdfDocument.Open(pdf);
        return string.Join(" ", document.GetPages().SelectMany(page => page.GetWords()).Select(word => word.Text));
    }
}
