/*
 * Renders an EAF summary as a bordered QuestPDF block: a centred title bar above a four-column
 * table of property name, EAF 1, EAF 2 and Total. The constructor pads the row list to a fixed
 * minimum, and Compose then lays out the header and one shaded or plain table row per entry. The
 * list is stored by reference, not copied, so the padding also grows the caller's list.
 */
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace WELSAVAN.Sample.Components.ShiftReport;

public class EafSummaryTableComponent : IComponent
{
    private readonly List<EafSummaryRow> _rows;

    private static readonly string HeaderBackground = "#FFFFFF";
    private static readonly string BorderColor = "#E0E0E0";
    private static readonly string HeaderTextColor = "#000000";
    private static readonly string CellTextColor = "#000000";
    private static readonly string AlternateRowColor = "#FAFAFA";
    /// <summary>
    /// Floor on the number of table rows, so the table keeps at least this height even when little
    /// data is supplied.
    /// </summary>
    private const int MinimumRows = 7;

    public EafSummaryTableComponent(List<EafSummaryRow> rows)
    {
        _rows = rows;
        // Appends blank rows in place until the count reaches the minimum: an empty list gains 7
        // rows, 3 rows gain 4, and a list of 10 is left unchanged.
        while (_rows.Count < MinimumRows)
        {
            _rows.Add(new EafSummaryRow());
        }
    }

    public void Compose(IContainer container)
    {
        // Shrink sizes the bordered block to its content rather than stretching it to fill the
        // available space.
        container.Shrink().Border(1).BorderColor(BorderColor).Column(column =>
        {
            column.Item().BorderBottom(1).BorderColor(BorderColor).Padding(2).Row(row =>
            {
                row.RelativeItem().Text("EAF Summary")
                    .FontSize(8).Bold().FontColor(HeaderTextColor).AlignCenter();
            });

            column.Item().Table(table =>
            {
                // Relative widths 3:2:2:2 give the property column 3/9, one third of the width,
                // and each number column 2/9.
                table.ColumnsDefinition(columns =>
                {
                    columns.RelativeColumn(3);  // Property
                    columns.RelativeColumn(2);  // EAF-1
                    columns.RelativeColumn(2);  // EAF-2
                    columns.RelativeColumn(2);  // Total
                });

                table.Header(header =>
                {
                    // This header cell is left without text: it sits above the property-name
                    // column.
                    header.Cell().Background(HeaderBackground)
                        .BorderBottom(1).BorderColor(BorderColor)
                        .Padding(3);
                    header.Cell().Background(HeaderBackground)
                        .BorderBottom(1).BorderColor(BorderColor)
                        .Padding(3).AlignRight()
                        .Text("EAF 1").FontColor(HeaderTextColor).FontSize(7);
                    header.Cell().Background(HeaderBackground)
                        .BorderBottom(1).BorderColor(BorderColor)
                        .Padding(3).AlignRight()
                        .Text("EAF 2").FontColor(HeaderTextColor).FontSize(7);
                    header.Cell().Background(HeaderBackground)
                        .BorderBottom(1).BorderColor(BorderColor)
                        .Padding(3).AlignRight()
                        .Text("Total").FontColor(HeaderTextColor).FontSize(7);
                });

                // Cells fill the table left to right, four per row, so each entry must add exactly
                // four cells or later rows shift across columns.
                foreach (var (row, index) in _rows.Select((r, i) => (r, i)))
                {
                    // Odd indexes (1, 3, 5) get the alternate shade, so the second, fourth and
                    // sixth rows are shaded.
                    bool isAlternate = index % 2 == 1;
                    string bgColor = isAlternate ? AlternateRowColor : "#FFFFFF";

                    // Null values are shown as empty text instead of being passed to Text as null.
                    table.Cell()
                        .Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                        .Padding(3).AlignLeft()
                        .Text(row.PropertyName ?? "")
                        .FontColor(CellTextColor).FontSize(7);
                    table.Cell()
                        .Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                        .Padding(3).AlignRight()
                        .Text(row.Eaf1 ?? "")
                        .FontColor(CellTextColor).FontSize(7);
                    table.Cell()
                        .Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                        .Padding(3).AlignRight()
                        .Text(row.Eaf2 ?? "")
                        .FontColor(CellTextColor).FontSize(7);
                    table.Cell()
                        .Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                        .Padding(3).AlignRight()
                        .Text(row.Total ?? "")
                        .FontColor(CellTextColor).FontSize(7);
                }
            });
        });
    }
}
