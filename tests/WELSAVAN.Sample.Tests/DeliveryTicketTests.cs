/*
 * Checks the delivery ticket endpoint end to end. A heat, one process and two product batches are
 * inserted through the shared TestApp fixture, the PDF for the process is fetched, and its
 * extracted text is searched for the heading fields and one row per batch. An unknown process id
 * must still get a successful response, with its fields shown as N/A.
 */
namespace WELSAVAN.Sample.Tests;

public class DeliveryTicketTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;

    public DeliveryTicketTests(TestApp app)
    {
        _app = app;
    }

    [Fact]
    public async Task Ticket_shows_the_heat_and_its_batches()
    {
        // Insert returns the new row's id, which links the process to the heat and the batches to
        // the process.
        var heatId = _app.Insert("Heats", new
        {
            HeatName = "1D4711", GradeName = "A36-DT", MoldSizeName = "130x130", CastDate = new DateTime(2026, 1, 15),
            TapTime = new DateTime(2026, 1, 15, 18, 30, 0), CasterForeman = "Ortega", Melter = "Brandt",
            LabTech = "Kaur", Sequence = "S-12"
        });
        var processId = _app.Insert("Processes", new { HeatId = heatId, AssetId = 13, Start = new DateTime(2026, 1, 15, 19, 0, 0), End = new DateTime(2026, 1, 15, 20, 0, 0) });
        // 150.7 inches is 12 feet 6.7 inches, and the row expects 12'6". 10000 over 4 pieces gives
        // the 2500.00 per piece that the row expects. The second batch has no pieces, so its
        // per-piece weight is expected as N/A.
        _app.Insert("ProductBatches", new { ProcessId = processId, Length = 150.7m, SectionName = "5x5", SectionId = 1, Pieces = 4, Weight = 10000m, Timestamp = DateTime.UtcNow, ReportedBy = "Ortega" });
        _app.Insert("ProductBatches", new { ProcessId = processId, Length = 240m, SectionName = "6x6", SectionId = 2, Pieces = 0, Weight = 0m, Timestamp = DateTime.UtcNow, ReportedBy = "Ortega" });

        var client = _app.CreateClient();
        var response = await client.GetAsync($"/delivery-ticket/{processId}");

        Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
        var text = TestApp.PdfText(await response.Content.ReadAsByteArrayAsync());
        Assert.Contains("Heat No: 1D4711", text);
        Assert.Contains("GRADE A36-DT", text);
        // 18:30 UTC in January is 13:30 Eastern.
        Assert.Contains("TAP TIME 01:30 PM", text);
        Assert.Contains("12'6\" 4 5x5 10000.00 2500.00", text);
        Assert.Contains("20'0\" 0 6x6 0.00 N/A", text);

        // Requests for the same ticket at once, as from a double click, each get the whole ticket.
        var responses = await Task.WhenAll(Enumerable.Range(0, 8).Select(_ => client.GetAsync($"/delivery-ticket/{processId}")));
        foreach (var concurrent in responses)
        {
            Assert.Contains("Heat No: 1D4711", TestApp.PdfText(await concurrent.Content.ReadAsByteArrayAsync()));
        }
    }

    [Fact]
    public async Task Unknown_process_gives_the_empty_ticket()
    {
        var response = await _app.CreateClient().GetAsync("/delivery-ticket/987654");

        // EnsureSuccessStatusCode throws on a non-2xx status, so an unknown id must not be
        // answered with an error status.
        response.EnsureSuccessStatusCode();
        var text = TestApp.PdfText(await response.Content.ReadAsByteArrayAsync());
        Assert.Contains("CAST DATE N/A", text);
        Assert.Contains("TAP TIME N/A", text);
        Assert.Contains("MELTER N/A", text);
    }
}
