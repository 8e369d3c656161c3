/*
 * Runs the shift report endpoints and IShiftReportService against the TestApp fixture, which xUnit
 * shares across every test in this class. SeedShift inserts one shift with its summaries, heats,
 * processes, sub-events, delays and logbook. Each test then reads the PDF, the JSON preview or the
 * validation result for that shift and checks the text, JSON or colours. Because the database is
 * shared, each test seeds its own production date. The missing cases use ids that nothing seeds,
 * such as 876543 and 765432.
 */
using System.Net;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using UglyToad.PdfPig;
using WELSAVAN.Sample.Services;

namespace WELSAVAN.Sample.Tests;

public class ShiftReportTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;
    private readonly HttpClient _client;

    /// <summary>
    /// xUnit builds a new instance of this class for each test, so every test gets its own client
    /// over the one shared app.
    /// </summary>
    public ShiftReportTests(TestApp app)
    {
        _app = app;
        _client = app.CreateClient();
    }

    /// <summary>
    /// A day shift from 11:00 to 23:00 UTC (06:00 to 18:00 Eastern in winter) with an EAF 1 heat
    /// that is cast, an EAF 2 heat, an external EAF 1 heat, sub-events, delays and a logbook entry.
    /// </summary>
    private int SeedShift(DateTime day, bool withHeats = true)
    {
        // Every seeded time is start plus whole or fractional hours, so all heats, processes and
        // delays fall inside the 12-hour shift.
        var start = day.AddHours(11);
        // ProductionShift 1 is the shift number that the PDF URLs carry after the date, as in
        // /pdf/20260120/1.
        var shiftId = _app.Insert("Shifts", new { ProductionDate = day, ProductionShift = 1, Shift = "Day", Crew = "A", Start = start, End = start.AddHours(12) });
        // A shift without heats is what the validate and refused tests use as a shift that has no
        // production.
        if (!withHeats)
        {
            return shiftId;
        }

        // Summary values are strings, and the PDF test expects each row's values in this column
        // order, for example "Power kWh 41000 39000 80000".
        _app.Insert("EafSummaries", new { ShiftId = shiftId, PropertyName = "Power kWh", Eaf1 = "41000", Eaf2 = "39000", Total = "80000" });
        _app.Insert("CasSummaries", new { ShiftId = shiftId, PropertyName = "Argon min", S1 = "11", S2 = "12", S3 = "13", Total = "36" });
        _app.Insert("QualitySummaries", new { ShiftId = shiftId, PropertyName = "Rejected billets", Value = "3" });

        // heat1 is tapped at start plus 2 hours, 13:00 UTC. Its TTT of 150 is over the limit of
        // 120 in the settings test, while heat2's 100 is not.
        var heat1 = _app.Insert("Heats", new
        {
            ShiftId = shiftId, HeatName = "1H100", GradeName = "A36", ProgrammedGrade = "A36", TapTime = start.AddHours(2),
            Ladle = "L7", TTT = 150, PowerOn = 40, Section = "5x5", Billets = 12, Tons = 110.5m
        });
        var heat2 = _app.Insert("Heats", new
        {
            ShiftId = shiftId, HeatName = "2H200", GradeName = "1018", ProgrammedGrade = "1018", TapTime = start.AddHours(3),
            Ladle = "L8", TTT = 100, PowerOn = 38, Section = "6x6", Billets = 10, Tons = 105m
        });
        // The external heat shares grade A36 and section 5x5 with heat1. The previews list it only
        // when includeExternalHeats=true, and the PDF's grade summary leaves it out.
        var external = _app.Insert("Heats", new
        {
            ShiftId = shiftId, IsExternal = true, HeatName = "1X300", GradeName = "A36", TapTime = start.AddHours(5),
            Section = "5x5", Billets = 11, Tons = 100m
        });
        // The tests treat asset 11 as EAF 1, 12 as EAF 2 and 13 as the caster. Filtering on 12
        // leaves only EAF 2 delays, and the six delays on 11 are the ones listed under EAF 1.
        // heat1 runs on 11 and then 13, heat2 on 12, and the external heat on 11.
        _app.Insert("Processes", new { HeatId = heat1, AssetId = 11, LadleName = "L7", Start = start.AddHours(1), End = start.AddHours(2) });
        _app.Insert("Processes", new { HeatId = heat1, AssetId = 13, LadleName = "L7", Start = start.AddHours(3), End = start.AddHours(4) });
        _app.Insert("Processes", new { HeatId = heat2, AssetId = 12, LadleName = "L8", Start = start.AddHours(2), End = start.AddHours(3) });
        _app.Insert("Processes", new { HeatId = external, AssetId = 11, LadleName = "L9", Start = start.AddHours(4), End = start.AddHours(5) });
        // Sub-events are seeded on assets 11 and 13 only, so the preview filtered to asset 12 must
        // have none.
        _app.Insert("SubEvents", new { AssetId = 11, EventCode = "H", Start = start.AddHours(1), End = start.AddHours(1.5), Color = "#FFAA00" });
        _app.Insert("SubEvents", new { AssetId = 13, EventCode = "D", Start = start.AddHours(3.5), End = start.AddHours(3.7), Color = "#CC0000" });
        _app.Insert("MissedChemistries", new { HeatId = heat1, CompatibleGrades = "A572", Sample = "2", Elements = "C 0.31 > 0.29" });
        // Six EAF 1 delays of 1 to 6 minutes: the one-minute delay is not among the five longest.
        for (int minutes = 1; minutes <= 6; minutes++)
        {
            // Delay k starts at start plus k hours and lasts k minutes. That gives durations of 60
            // to 360 seconds, of which the preview keeps 360, 300, 240, 180 and 120.
            _app.Insert("Delays", new { AssetId = 11, Start = start.AddHours(minutes), End = start.AddHours(minutes).AddMinutes(minutes), Category = "Mechanical", Code = $"M{minutes}" });
        }
        // One delay each on EAF 2 and the caster. The caster's 30-minute delay carries the comment
        // "Tundish change" that the PDF test looks for.
        _app.Insert("Delays", new { AssetId = 12, Start = start.AddHours(1), End = start.AddHours(1).AddMinutes(4), Category = "Electrical", Code = "E1", Comments = "Electrode slip" });
        _app.Insert("Delays", new { AssetId = 13, Start = start.AddHours(2), End = start.AddHours(2).AddMinutes(30), Category = "Operational", Code = "T1", Comments = "Tundish change" });
        // The content is Markdown. The preview returns it as written, while the PDF shows the bold
        // word as plain "Water".
        _app.Insert("Logbook", new { ShiftId = shiftId, Asset = "EAF 1", Title = "Roof leak", Content = "**Water** on roof", Author = "Ruiz" });
        return shiftId;
    }

    /// <summary>
    /// EnsureSuccessStatusCode throws on any non-2xx status, so this helper only serves valid
    /// queries; the refused test calls the client directly.
    /// </summary>
    private async Task<JsonElement> Preview(string query)
    {
        var response = await _client.GetAsync($"/api/shift-reports/shift-report/preview?{query}");
        response.EnsureSuccessStatusCode();
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// The heat names in the order the report lists them, which the tests compare with exact
    /// arrays.
    /// </summary>
    private static string[] Heats(JsonElement report)
    {
        return report.GetProperty("heatsData").EnumerateArray().Select(h => h.GetProperty("heat").GetString()!).ToArray();
    }

    [Fact]
    public async Task Pdf_by_date_and_shift_holds_every_section()
    {
        var shiftId = SeedShift(new DateTime(2026, 1, 20));
        // A second logbook entry with a quote, a fenced code block and a thematic break, all in
        // one cell, to check how the PDF renders Markdown blocks.
        _app.Insert("Logbook", new { ShiftId = shiftId, Asset = "Caster", Title = "Notes", Content = "> Mold level\n\n```\nvalve 3 open\n```\n\n---\n\nAfter break", Author = "Lee" });

        // The date is given as yyyyMMdd and followed by the production shift number.
        var response = await _client.GetAsync("/api/shift-reports/pdf/20260120/1");

        Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
        // The file name is built from the production date as MM-dd-yyyy, the shift name and the
        // crew, and the disposition is inline.
        Assert.Equal(("inline", "Shift Report - 01-20-2026 Day-A.pdf"), (response.Content.Headers.ContentDisposition?.DispositionType, response.Content.Headers.ContentDisposition?.FileNameStar));
        var pdf = await response.Content.ReadAsByteArrayAsync();
        var text = TestApp.PdfText(pdf);
        Assert.Contains("Day Shift | Crew A", text);
        Assert.Contains("Power kWh 41000 39000 80000", text);
        Assert.Contains("Argon min 11 12 13 36", text);
        Assert.Contains("Rejected billets 3", text);
        // Only heat1 counts for A36 in 5x5: one heat, 12 billets and 110.50 tons. Had the external
        // heat been counted, the row would read 2 heats and 23 billets.
        Assert.Contains("A36 5x5 1 12 110.50", text);
        // Tapped at 13:00 UTC, 08:00 Eastern.
        Assert.Contains("1H100 A36 L7 08:00 150 40", text);
        // The missed chemistry row: heat, grade, compatible grades, sample and elements.
        Assert.Contains("1H100 A36 A572 2 C 0.31 > 0.29", text);
        Assert.Contains("Tundish change", text);
        Assert.Contains("EAF 1 Roof leak Water on roof Ruiz", text);
        // Quotes, code blocks and thematic breaks show their content, not the name of their type.
        Assert.Contains("Caster Notes Mold level Lee valve 3 open After break", text);
        // PdfPig reopens the same bytes, and at least one page must carry an image.
        using var document = PdfDocument.Open(pdf);
        Assert.Contains(document.GetPages(), page => page.GetImages().Any());
    }

    [Fact]
    public async Task Preview_gives_the_report_data()
    {
        var shiftId = SeedShift(new DateTime(2026, 2, 3));

        // No assetId and no includeExternalHeats, so heatsData is expected to hold only the two
        // internal heats, in tap order.
        var report = await Preview($"shiftId={shiftId}");

        Assert.Equal(shiftId, report.GetProperty("shiftInfo").GetProperty("currentShiftId").GetInt32());
        Assert.Equal(new[] { "1H100", "2H200" }, Heats(report));
        Assert.Equal("**Water** on roof", report.GetProperty("logbook")[0].GetProperty("content").GetString());
    }

    [Fact]
    public async Task Validate_tells_whether_the_shift_has_production()
    {
        var withProduction = SeedShift(new DateTime(2026, 2, 10));
        var withoutProduction = SeedShift(new DateTime(2026, 2, 11), withHeats: false);

        // A shift with heats gives true, and a shift with no heats gives false. An id with no
        // shift also gives false rather than an error.
        foreach (var (shiftId, expected) in new[] { (withProduction, true), (withoutProduction, false), (876543, false) })
        {
            var response = await _client.GetAsync($"/api/shift-reports/shift-report/validate/{shiftId}");
            var result = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            Assert.Equal(expected, result.GetProperty("isValid").GetBoolean());
        }
    }

    [Fact]
    public async Task Service_gives_the_shifts_around_a_shift_and_its_email_flag()
    {
        // These shifts lie in 2001, far from the 2026 shifts of the other tests, so first, second
        // and third have no other neighbours. started began a minute before now and is the running
        // shift, and coming begins 11 hours later.
        var first = _app.Insert("Shifts", new { ProductionDate = new DateTime(2001, 3, 1), ProductionShift = 1, Shift = "Day", Crew = "B", Start = new DateTime(2001, 3, 1, 11, 0, 0), End = new DateTime(2001, 3, 1, 23, 0, 0) });
        var second = _app.Insert("Shifts", new { ProductionDate = new DateTime(2001, 3, 1), ProductionShift = 2, Shift = "Night", Crew = "C", Start = new DateTime(2001, 3, 1, 23, 0, 0), End = new DateTime(2001, 3, 2, 11, 0, 0), ShiftEmail = true });
        var third = _app.Insert("Shifts", new { ProductionDate = new DateTime(2001, 3, 2), ProductionShift = 1, Shift = "Day", Crew = "D", Start = new DateTime(2001, 3, 2, 11, 0, 0), End = new DateTime(2001, 3, 2, 23, 0, 0) });
        var now = DateTime.UtcNow;
        var started = _app.Insert("Shifts", new { ProductionDate = now.Date, ProductionShift = 1, Shift = "Day", Crew = "A", Start = now.AddMinutes(-1), End = now.AddHours(11) });
        var coming = _app.Insert("Shifts", new { ProductionDate = now.Date.AddDays(1), ProductionShift = 1, Shift = "Day", Crew = "B", Start = now.AddHours(11), End = now.AddHours(23) });
        // The service is resolved from a scope of its own, since a service registered as scoped
        // cannot be taken from the root provider.
        using var scope = _app.Services.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IShiftReportService>();

        var info = await service.GetShiftInfo(second);
        Assert.Equal((second, 2, "Night", "C"), (info.CurrentShiftId, info.CurrentProductionShift, info.CurrentShift, info.CurrentCrew));
        Assert.Equal(new DateTime(2001, 3, 1, 23, 0, 0), info.CurrentStart);
        // LastShiftId is the running shift even when the shift asked about lies in the past.
        Assert.Equal((first, third, started), (info.PreviousShiftId, info.NextShiftId, info.LastShiftId));
        // Without an id, the service reports the running shift as current, with the next one after
        // it.
        var current = await service.GetShiftInfo();
        Assert.Equal((started, coming, started), (current.CurrentShiftId, current.NextShiftId, current.LastShiftId));
        // An id with no shift gives null rather than throwing.
        Assert.Null(await service.GetShiftInfo(765432));

        // Only second was inserted with ShiftEmail set. A shift without it and an unknown id both
        // give false.
        Assert.True(await service.GetShiftEmail(second));
        Assert.False(await service.GetShiftEmail(first));
        Assert.False(await service.GetShiftEmail(765432));
    }

    [Fact]
    public async Task Requests_without_a_report_are_refused()
    {
        SeedShift(new DateTime(2026, 2, 17), withHeats: false);

        // 2026-02-17 is not in yyyyMMdd form, so the request is refused as bad. 20260218 has no
        // shift, and 20260217 has a shift without heats, so both give NotFound. shiftId=0 is
        // refused as bad.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("/api/shift-reports/pdf/2026-02-17/1")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/shift-reports/pdf/20260218/1")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/shift-reports/pdf/20260217/1")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("/api/shift-reports/shift-report/preview?shiftId=0")).StatusCode);
    }

    [Fact]
    public async Task Asset_and_external_heat_filters_and_the_five_longest_delays()
    {
        var shiftId = SeedShift(new DateTime(2026, 2, 24));

        var all = await Preview($"shiftId={shiftId}");
        var delays = all.GetProperty("delays");
        // Delays come as one property per asset name, in the order EAF 1, EAF 2, Caster.
        Assert.Equal(new[] { "EAF 1", "EAF 2", "Caster" }, delays.EnumerateObject().Select(p => p.Name));
        Assert.Equal(new[] { "360", "300", "240", "180", "120" }, delays.GetProperty("EAF 1").EnumerateArray().Select(d => d.GetProperty("duration").GetString()));
        // The longest EAF 1 delay starts at 17:00 UTC, 12:00 Eastern; the Gantt axis is in Eastern time too.
        Assert.Equal("12:00", delays.GetProperty("EAF 1")[0].GetProperty("start").GetString());
        // Gantt times are written without an offset. shiftStart is 11:00 UTC shown as 06:00. The
        // first process, heat1 on asset 11 from start plus 1 hour, begins at 12:00 UTC and is
        // shown as 07:00.
        Assert.Equal("2026-02-24T06:00:00", all.GetProperty("ganttData").GetProperty("shiftStart").GetString());
        Assert.Equal("2026-02-24T07:00:00", all.GetProperty("ganttData").GetProperty("processes")[0].GetProperty("start").GetString());

        // With assetId=12, only heat2 is left, with its processes on asset 12 and its delays under
        // EAF 2.
        var eaf2 = await Preview($"shiftId={shiftId}&assetId=12");
        Assert.Equal(new[] { "2H200" }, Heats(eaf2));
        Assert.All(eaf2.GetProperty("ganttData").GetProperty("processes").EnumerateArray(), p => Assert.Equal(12, p.GetProperty("assetId").GetInt32()));
        Assert.Empty(eaf2.GetProperty("ganttData").GetProperty("subEvents").EnumerateArray());
        Assert.Equal(new[] { "EAF 2" }, eaf2.GetProperty("delays").EnumerateObject().Select(p => p.Name));

        var withExternal = await Preview($"shiftId={shiftId}&includeExternalHeats=true");
        // The external heat comes last: it is tapped at start plus 5 hours, after heat1 at plus 2
        // and heat2 at plus 3. Its process on asset 11 joins the Gantt processes.
        Assert.Equal(new[] { "1H100", "2H200", "1X300" }, Heats(withExternal));
        Assert.Contains(withExternal.GetProperty("ganttData").GetProperty("processes").EnumerateArray(), p => p.GetProperty("heatName").GetString() == "1X300");
        // The unfiltered preview from above must not hold the external heat's process.
        Assert.DoesNotContain(all.GetProperty("ganttData").GetProperty("processes").EnumerateArray(), p => p.GetProperty("heatName").GetString() == "1X300");
    }

    [Fact]
    public async Task Heat_limits_come_from_the_settings()
    {
        SeedShift(new DateTime(2026, 3, 3));
        // The Settings row sets the TTT limit that the PDF colours against.
        _app.Insert("Settings", new { SettingName = "SHIFTREPORT_MAX_TTT", Value = "120" });

        var response = await _client.GetAsync("/api/shift-reports/pdf/20260303/1");

        using var document = PdfDocument.Open(await response.Content.ReadAsByteArrayAsync());
        var words = document.GetPages().SelectMany(page => page.GetWords()).ToList();
        // TTT 150 is over the limit of 120 and turns red; TTT 100 stays black.
        Assert.Equal((0.8, 0.0, 0.0), words.Single(w => w.Text == "150").Letters[0].Color.ToRGBValues());
        Assert.Equal((0.0, 0.0, 0.0), words.Single(w => w.Text == "100").Letters[0].Color.ToRGBValues());
    }
}
