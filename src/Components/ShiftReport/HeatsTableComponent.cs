/*
 * Renders a bordered QuestPDF table titled "Heats", with seventeen columns and one row per heat.
 * The constructor pads the row list with empty rows so the table has at least eight rows. Compose
 * writes the title bar, the column widths, the header cells and then every row's cells through
 * AddDataCell. AddDataCell asks GetCellColor whether the value breaks a limit, and GetCellColor
 * looks each limit up by name with GetSetting. A value that breaks its limit is drawn in red and
 * bold.
 */
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace WELSAVAN.Sample.Components.ShiftReport;

public class HeatsTableComponent : IComponent
{
    /// <summary>
    /// Held by reference, so the padding rows the constructor adds go into the caller's own list.
    /// </summary>
    private readonly List<HeatRow> _rows;
    /// <summary>
    /// Named limit values read by GetSetting; may be null, in which case every limit falls back to
    /// its default.
    /// </summary>
    private readonly List<Setting> _settings;
    /// <summary>
    /// Lower bound on drawn rows; for example, three real heats become eight rows, the last five of
    /// them blank.
    /// </summary>
    private const int MinimumRows = 8;
    
    // Standard colors
    private static readonly string HeaderBackground = "#FFFFFF";
    private static readonly string BorderColor = "#E0E0E0";
    private static readonly string HeaderTextColor = "#000000";
    private static readonly string CellTextColor = "#000000";
    /// <summary>
    /// Background of odd-indexed rows (the second, fourth and so on) in Compose.
    /// </summary>
    private static readonly string AlternateRowColor = "#FAFAFA";
    private static readonly string ExceededLimitColor = "#CC0000"; // Red for exceeded limits

    /// <summary>
    /// rows must not be null, because its Count is read straight away; a list already holding eight
    /// or more rows is left unchanged.
    /// </summary>
    public HeatsTableComponent(List<HeatRow> rows, List<Setting> settings)
    {
        _rows = rows;
        _settings = settings;
        
        // Ensure we have at least the minimum number of rows
        while (_rows.Count < MinimumRows)
        {
            // A default HeatRow gives a row of blank cells in the normal text color, because
            // AddDataCell turns null values into empty strings.
            _rows.Add(new HeatRow());
        }
    }

    private string GetSetting(string key, string defaultValue)
    {
        // The first setting whose name matches exactly wins, so later duplicates are ignored; a
        // missing setting, a null Value or a null list all give defaultValue.
        return _settings?.FirstOrDefault(s => s.SettingName == key)?.Value ?? defaultValue;
    }

    /// <summary>
    /// Picks red for a value outside its limit and the normal text color otherwise; columnName
    /// chooses the rule, and an empty name (AddDataCell's default) falls through to the normal
    /// color.
    /// </summary>
    private string GetCellColor(string value, string columnName, string? actualProgrammedGrade = null)
    {
        if (columnName == "Grade")
        {
            // With no programmed grade to compare against, no grade is flagged.
            if (string.IsNullOrEmpty(actualProgrammedGrade)) return CellTextColor;
            // Plain string comparison, so it is case-sensitive and "A36" against "a36" is flagged;
            // an empty Grade against a set programmed grade is also flagged.
            return value != actualProgrammedGrade ? ExceededLimitColor : CellTextColor;
        }

        // Blank or non-numeric values (parsed with the current culture) are never flagged, so text
        // such as "--" stays in the normal color.
        if (string.IsNullOrEmpty(value) || !double.TryParse(value, out var numericValue))
            return CellTextColor;

        switch (columnName)
        {
            case "TTT":
                {
                    // A setting value must parse as a double, or double.Parse throws and the whole
                    // render fails; the same holds for every limit below.
                    var max = double.Parse(GetSetting("SHIFTREPORT_MAX_TTT", "180"));
                    // Strictly greater than the limit: with the default 180, "185" turns red but
                    // "180" does not.
                    return numericValue > max ? ExceededLimitColor : CellTextColor;
                }
            case "PowerOn":
                {
                    var max = double.Parse(GetSetting("SHIFTREPORT_MAX_POWER_ON", "140"));
                    return numericValue > max ? ExceededLimitColor : CellTextColor;
                }
            case "Duration":
                {
                    var max = double.Parse(GetSetting("SHIFTREPORT_MAX_DURATION", "120"));
                    return numericValue > max ? ExceededLimitColor : CellTextColor;
                }
            case "TapTemp":
                {
                    var max = double.Parse(GetSetting("SHIFTREPORT_MAX_TAPTEMP", "3900"));
                    return numericValue > max ? ExceededLimitColor : CellTextColor;
                }
            case "TrimTemp":
                {
                    var max = double.Parse(GetSetting("SHIFTREPORT_MAX_TRIMTEMP", "3300"));
                    return numericValue > max ? ExceededLimitColor : CellTextColor;
                }
            case "LastSuperheat":
                {
                    // The only lower bound: with the default 30, "25" is flagged and "30" is not.
                    var min = double.Parse(GetSetting("SHIFTREPORT_MIN_SUPERHEAT", "30"));
                    return numericValue < min ? ExceededLimitColor : CellTextColor;
                }
            default:
                return CellTextColor;
        }
    }

    /// <summary>
    /// Builds everything inside one outer border, with the title row first and the table below it.
    /// </summary>
    public void Compose(IContainer container)
    {
        // Shrink makes the box take only the size its content needs, so the border wraps the table
        // rather than the whole space on offer.
        container
            .Shrink()
            .Border(1)
            .BorderColor(BorderColor)
            .Column(column =>
            {
                column.Item()
                    .BorderBottom(1)
                    .BorderColor(BorderColor)
                    .Padding(2)
                    .Row(row =>
                    {
                        row.RelativeItem()
                            .Text("Heats")
                            .FontSize(11)
                            .Bold()
                            .FontColor(HeaderTextColor)
                            .AlignCenter();
                    });

                // The table fills cells left to right in the order they are added. The seventeen
                // column widths, the seventeen header cells and the seventeen AddDataCell calls
                // per row must stay in the same order and count, or values land under the wrong
                // headings.
                column.Item().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // Relative widths share the available width in proportion; for example, a
                        // 1.5 column is one and a half times as wide as a 1 column.
                        columns.RelativeColumn(1.1f); // Heat
                        columns.RelativeColumn(1.5f); // Grade
                        columns.RelativeColumn(1);    // Ladle
                        columns.RelativeColumn(1.5f);    // EAF Tap
                        columns.RelativeColumn(1);    // TTT
                        columns.RelativeColumn(1.1f);    // Power On
                        columns.RelativeColumn(1);    // Tap Temp
                        columns.RelativeColumn(1.6f);    // Trim Temp
                        columns.RelativeColumn(1.5f);    // Ladle Open
                        columns.RelativeColumn(1.5f);    // Ladle Close
                        columns.RelativeColumn(1.5f);    // Duration
                        columns.RelativeColumn(1.5f);    // Section
                        columns.RelativeColumn(1.5f);    // Length
                        columns.RelativeColumn(1.5f);    // Sequence
                        columns.RelativeColumn(1.6f);    // Last Superheat
                        columns.RelativeColumn(1);    // Tons
                        columns.RelativeColumn(1);    // Scrap
                    });

                    // Header
                    table.Header(header =>
                    {
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Heat").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Grade").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Ladle").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("EAF Tap").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("TTT").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Power On").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Tap Temp").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Trim Temp").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Ladle Open").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Ladle Close").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Duration").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Section").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Length").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Sequence").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Last Superheat").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Tons").FontColor(HeaderTextColor).FontSize(7);
                        header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor).Padding(3).AlignCenter().Text("Scrap [tons]").FontColor(HeaderTextColor).FontSize(7);
                    });

                    // Data rows
                    foreach (var (row, index) in _rows.Select((row, index) => (row, index)))
                    {
                        // Zero-based, so the first row gets the white background and the second
                        // gets AlternateRowColor.
                        var isAlternateRow = index % 2 == 1;
                        var backgroundColor = isAlternateRow ? AlternateRowColor : "#FFFFFF";

                        AddDataCell(table, row.Heat, backgroundColor);
                        // Only Grade passes a comparison value; the actual grade is checked
                        // against the row's programmed grade.
                        AddDataCell(table, row.Grade, backgroundColor, "Grade", row.ProgrammedGrade);
                        AddDataCell(table, row.Ladle, backgroundColor);
                        AddDataCell(table, row.EafTap, backgroundColor);
                        // These column names must match the case labels in GetCellColor exactly,
                        // or the value is never checked against a limit.
                        AddDataCell(table, row.TTT, backgroundColor, "TTT");
                        AddDataCell(table, row.PowerOn, backgroundColor, "PowerOn");
                        AddDataCell(table, row.TapTemp, backgroundColor, "TapTemp");
                        AddDataCell(table, row.TrimTemp, backgroundColor, "TrimTemp");
                        AddDataCell(table, row.LadleOpen, backgroundColor);
                        AddDataCell(table, row.LadleClose, backgroundColor);
                        AddDataCell(table, row.Duration, backgroundColor, "Duration");
                        AddDataCell(table, row.Section, backgroundColor);
                        AddDataCell(table, row.Length, backgroundColor);
                        AddDataCell(table, row.Sequence, backgroundColor);
                        AddDataCell(table, row.LastSuperheat, backgroundColor, "LastSuperheat");
                        // Columns with no name passed are never colored, whatever their value.
                        AddDataCell(table, row.Tons, backgroundColor);
                        AddDataCell(table, row.Scrap, backgroundColor);
                    }
                });
            });
    }

    /// <summary>
    /// Adds one cell to the table in the next column position. It computes the text color first,
    /// because that color also decides whether the text is bold.
    /// </summary>
    private void AddDataCell(TableDescriptor table, string? value, string background, string columnName = "", string? actualProgrammedGrade = null)
    {
        // Null is mapped to "" here so that GetCellColor treats a missing value as blank rather
        // than failing on null.
        var textColor = GetCellColor(value ?? "", columnName, actualProgrammedGrade);

        // Bold is tied to the red color, so any value GetCellColor flags, whether a broken limit
        // or a grade mismatch, is shown in red and bold.
        bool isBold = textColor == ExceededLimitColor;

        var cell = table.Cell()
            .Background(background)
            .BorderBottom(0.5f)
            .BorderColor(BorderColor)
            .Padding(3)
            .AlignCenter();

        if (isBold)
        {
            // The flagged branch builds the text as a span so that color, size and weight are all
            // set on the same run of text.
            cell.Text(text =>
            {
                text.Span(value ?? "")
                    .FontColor(textColor)
                    .FontSize(7)
                    .Bold();
            });
        }
        else
        {
            cell.Text(value ?? "")
                .FontColor(textColor)
                .FontSize(7);
        }
    }
}
