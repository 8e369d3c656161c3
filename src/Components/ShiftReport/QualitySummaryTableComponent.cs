/*
 * Renders a bordered "Quality Summary" block as a two-column table of left-aligned property names
 * and right-aligned values. The constructor pads the caller's list in place with empty
 * QualitySummaryRow entries up to seven, so the caller's list grows too. Compose draws a header
 * row that labels only the value column, then one row per entry with alternate rows shaded.
 */
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace WELSAVAN.Sample.Components.ShiftReport
{
    public class QualitySummaryTableComponent : IComponent
    {
        // Color definitions
        private static readonly string HeaderBackground = "#FFFFFF";
        private static readonly string BorderColor = "#E0E0E0";
        private static readonly string HeaderTextColor = "#000000";
        private static readonly string CellTextColor = "#000000";
        private static readonly string AlternateRowColor = "#FAFAFA";

        private readonly List<QualitySummaryRow> _rows;
        /// <summary>
        /// With 4 input rows, three blank rows are appended so seven are drawn; longer lists are
        /// kept whole.
        /// </summary>
        private const int MinimumRows = 7;

        public QualitySummaryTableComponent(List<QualitySummaryRow> rows)
        {
            // A null list throws at the Count check below.
            _rows = rows;
            // Pad to minimum rows
            while (_rows.Count < MinimumRows)
            {
                _rows.Add(new QualitySummaryRow());
            }
        }

        public void Compose(IContainer container)
        {
            container.Shrink().Border(1).BorderColor(BorderColor).Column(column =>
            {
                column.Item().BorderBottom(1).BorderColor(BorderColor).Padding(2)
                    .Row(row =>
                    {
                        row.RelativeItem()
                            .Text("Quality Summary")
                            .FontSize(8)
                            .Bold()
                            .FontColor(HeaderTextColor)
                            .AlignCenter();
                    });

                column.Item().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // Weights 3 and 2 give the property column 60% of the width and the value
                        // column 40%.
                        columns.RelativeColumn(3); // Property
                        columns.RelativeColumn(2); // Value
                    });

                    // Header
                    table.Header(header =>
                    {
                        // This empty header cell keeps its place in the grid; without it "Value"
                        // would fall into the property column and every later cell would shift by
                        // one.
                        header.Cell()
                            .Background(HeaderBackground)
                            .BorderBottom(1)
                            .BorderColor(BorderColor)
                            .Padding(3);

                        header.Cell()
                            .Background(HeaderBackground)
                            .BorderBottom(1)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignRight()
                            .Text("Value")
                            .FontSize(7)
                            .FontColor(HeaderTextColor);
                    });

                    // Data rows
                    foreach (var (item, index) in _rows.Select((r, i) => (r, i)))
                    {
                        // Shading follows index parity: indexes 1, 3 and 5 are grey and 0, 2, 4
                        // and 6 white.
                        var isAlternateRow = index % 2 == 1;
                        var rowColor = isAlternateRow ? AlternateRowColor : "#FFFFFF";

                        table.Cell()
                            .Background(rowColor)
                            .BorderBottom(0.5f)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .AlignLeft()
                            .Text(item.PropertyName ?? "")
                            .FontSize(7)
                            .FontColor(CellTextColor);

                        // The extra right padding adds to the uniform 3, keeping right-aligned
                        // values further from the border than the names sit from the left edge.
                        table.Cell()
                            .Background(rowColor)
                            .BorderBottom(0.5f)
                            .BorderColor(BorderColor)
                            .Padding(3)
                            .PaddingRight(4)
                            .AlignRight()
                            .Text(item.Value ?? "")
                            .FontSize(7)
                            .FontColor(CellTextColor);
                    }
                });
            });
        }
    }
}
