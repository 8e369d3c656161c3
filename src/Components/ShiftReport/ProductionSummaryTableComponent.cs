/*
 * Renders a bordered "Production Summary" block in a QuestPDF document: a bold title bar above a
 * five-column table of grade, section, heats, billets and tons. The constructor takes the caller's
 * row list and pads it in place with empty ProductionRow entries, so the table always shows at
 * least five rows. Compose then writes a header row and one row of cells per entry, shading every
 * second row. Null fields print as blank cells, so padded entries appear as empty ruled lines.
 */
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace WELSAVAN.Sample.Components.ShiftReport
{
    public class ProductionSummaryTableComponent : IComponent
    {
        // Color definitions
        private static readonly string HeaderBackground = "#FFFFFF";
        private static readonly string BorderColor = "#E0E0E0";
        private static readonly string HeaderTextColor = "#000000";
        private static readonly string CellTextColor = "#000000";
        private static readonly string AlternateRowColor = "#FAFAFA";

        /// <summary>
        /// Holds the same list object the caller passed, so the blank rows the constructor adds are
        /// also visible to the caller afterwards.
        /// </summary>
        private readonly List<ProductionRow> _rows;
        /// <summary>
        /// Sets the least number of rows drawn: with 3 input rows the constructor appends 2 blank
        /// ones so 5 are drawn, while lists of 5 or more are left unchanged and never truncated.
        /// </summary>
        private const int MinimumRows = 5;

        public ProductionSummaryTableComponent(List<ProductionRow> rows)
        {
            // rows must not be null, or the Count check in the loop below throws a
            // NullReferenceException.
            _rows = rows;
            // Pad to minimum rows
            while (_rows.Count < MinimumRows)
            {
                _rows.Add(new ProductionRow());
            }
        }

        public void Compose(IContainer container)
        {
            // Shrink lets the outer border wrap the table's natural size instead of stretching to
            // fill the space the parent offers.
            container.Shrink().Border(1).BorderColor(BorderColor).Column(column =>
            {
                column.Item().BorderBottom(1).BorderColor(BorderColor).Padding(2)
                    .Row(row =>
                    {
                        row.RelativeItem()
                            .Text("Production Summary")
                            .FontSize(11)
                            .Bold()
                            .FontColor(HeaderTextColor)
                            .AlignCenter();
                    });

                // Cells fill this table left to right, five per row, so each data row must add
                // exactly five cells in column order or values land under the wrong headings.
                column.Item().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // Widths are relative: the weights 2, 2, 1, 2, 2 sum to 9, so Heats gets
                        // 1/9 of the width and each other column 2/9.
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(2);
                    });

                    // Header
                    table.Header(header =>
                    {
                        // Cells added inside Header form the header row, which QuestPDF repeats at
                        // the top of each page if the table breaks across pages.
                        header.Cell()
                            .Background(HeaderBackground)
                            .BorderBottom(1)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text("Grade")
                            .FontSize(7)
                            .FontColor(HeaderTextColor);

                        header.Cell()
                            .Background(HeaderBackground)
                            .BorderBottom(1)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text("Section")
                            .FontSize(7)
                            .FontColor(HeaderTextColor);

                        header.Cell()
                            .Background(HeaderBackground)
                            .BorderBottom(1)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text("Heats")
                            .FontSize(7)
                            .FontColor(HeaderTextColor);

                        header.Cell()
                            .Background(HeaderBackground)
                            .BorderBottom(1)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text("Billets")
                            .FontSize(7)
                            .FontColor(HeaderTextColor);

                        header.Cell()
                            .Background(HeaderBackground)
                            .BorderBottom(1)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text("Tons")
                            .FontSize(7)
                            .FontColor(HeaderTextColor);
                    });

                    // Data rows
                    foreach (var (row, index) in _rows.Select((row, index) => (row, index)))
                    {
                        // Odd indexes get the light grey shade: rows 0, 2 and 4 stay white and
                        // rows 1 and 3 turn grey, counting padded rows too.
                        var isAlternateRow = index % 2 == 1;
                        var rowColor = isAlternateRow ? AlternateRowColor : "#FFFFFF";

                        // A null field becomes empty text, so blank padding rows still render a
                        // full row of bordered cells.
                        table.Cell()
                            .Background(rowColor)
                            .BorderBottom(0.5f)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text(row.Grade ?? "")
                            .FontSize(7)
                            .FontColor(CellTextColor);

                        table.Cell()
                            .Background(rowColor)
                            .BorderBottom(0.5f)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text(row.Section ?? "")
                            .FontSize(7)
                            .FontColor(CellTextColor);

                        table.Cell()
                            .Background(rowColor)
                            .BorderBottom(0.5f)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text(row.Heats ?? "")
                            .FontSize(7)
                            .FontColor(CellTextColor);

                        table.Cell()
                            .Background(rowColor)
                            .BorderBottom(0.5f)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text(row.Billets ?? "")
                            .FontSize(7)
                            .FontColor(CellTextColor);

                        // This fifth cell completes the row; the next entry's first cell starts a
                        // new table row.
                        table.Cell()
                            .Background(rowColor)
                            .BorderBottom(0.5f)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignCenter()
                            .Text(row.Tons ?? "")
                            .FontSize(7)
                            .FontColor(CellTextColor);
                    }
                });
            });
        }
    }
}
