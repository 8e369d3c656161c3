/*
 * Renders a bordered Missed Chemistries block for a QuestPDF document: a centered title strip over
 * a five-column table of chemistry rows. The constructor pads the row list to at least four
 * entries. Compose then writes a header row and five centered text cells per row, shading every
 * second row.
 */
using WELSAVAN.Sample.Helpers;
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace WELSAVAN.Sample.Components.ShiftReport
{
    public class MissedChemistriesTableComponent : IComponent
    {
        private static readonly string HeaderBackground = "#FFFFFF";
        private static readonly string BorderColor = "#E0E0E0";
        private static readonly string HeaderTextColor = "#000000";
        private static readonly string CellTextColor = "#000000";
        private static readonly string AlternateRowColor = "#FAFAFA";

        /// <summary>
        /// This is the same list object the caller passed, so the blank rows appended below are
        /// visible to the caller too.
        /// </summary>
        private readonly List<MissedChemistryRow> _rows;
        private const int MinimumRows = 4;

        public MissedChemistriesTableComponent(List<MissedChemistryRow> rows)
        {
            _rows = rows;

            // Example: an empty list gets 4 blank MissedChemistryRow objects, so the table always
            // shows at least four rows; longer lists are left as they are. A null list throws on
            // the Count check.
            while (_rows.Count < MinimumRows)
            {
                _rows.Add(new MissedChemistryRow());
            }
        }

        public void Compose(IContainer container)
        {
            // Shrink makes the bordered block only as large as its content rather than filling the
            // available space.
            container
                .Shrink()
                .Border(1)
                .BorderColor(BorderColor)
                .Column(column =>
                {
                    // Create header row
                    column.Item().BorderBottom(1).BorderColor(BorderColor).Padding(2).Row(row =>
                    {
                        row.RelativeItem().Text("Missed Chemistries")
                            .FontSize(11)
                            .Bold()
                            .FontColor(HeaderTextColor)
                            .AlignCenter();
                    });

                    // QuestPDF fills table cells in the order they are added, left to right and
                    // then onto the next row, so each row's cells below must match this column
                    // order.
                    column.Item().Table(table =>
                    {
                        // Define columns
                        table.ColumnsDefinition(columns =>
                        {
                            // The widths sum to 13: Elements gets 5/13, about 38% of the width;
                            // Compatible Grades 3/13; Heat and Grade 2/13 each; Sample 1/13.
                            columns.RelativeColumn(2);  // Heat
                            columns.RelativeColumn(2);  // Grade
                            columns.RelativeColumn(3);  // Compatible Grades
                            columns.RelativeColumn(1);  // Sample
                            columns.RelativeColumn(5);  // Elements
                        });

                        // Header
                        table.Header(header =>
                        {
                            // The header row is defined through table.Header, so QuestPDF repeats
                            // it if the table continues on another page. Each of the five headers
                            // uses padding 3, and the title strip above uses padding 2.
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text("Heat").FontSize(7).FontColor(HeaderTextColor);
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text("Grade").FontSize(7).FontColor(HeaderTextColor);
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text("Compatible Grades").FontSize(7).FontColor(HeaderTextColor);
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text("Sample").FontSize(7).FontColor(HeaderTextColor);
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text("Elements").FontSize(7).FontColor(HeaderTextColor);
                        });

                        // Data rows
                        var rowIndex = 0;
                        foreach (var chemRow in _rows)
                        {
                            // The index is zero-based, so with the minimum 4 rows, indexes 1 and 3
                            // get the light shade and indexes 0 and 2 stay white.
                            var isAlternate = rowIndex % 2 == 1;
                            var bgColor = isAlternate ? AlternateRowColor : "#FFFFFF";

                            // Five cells are added per iteration in the column order above, and
                            // null fields print as empty text so padded rows keep their borders
                            // and shading. Adding or skipping a cell here would push every later
                            // cell into the wrong column.
                            table.Cell().Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text(chemRow.Heat ?? "").FontSize(7).FontColor(CellTextColor);

                            table.Cell().Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text(chemRow.Grade ?? "").FontSize(7).FontColor(CellTextColor);

                            table.Cell().Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text(chemRow.CompatibleGrades ?? "").FontSize(7).FontColor(CellTextColor);

                            table.Cell().Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text(chemRow.Sample ?? "").FontSize(7).FontColor(CellTextColor);

                            table.Cell().Background(bgColor).BorderBottom(0.5f).BorderColor(BorderColor)
                                .Padding(3).AlignCenter().Text(chemRow.Elements ?? "").FontSize(7).FontColor(CellTextColor);

                            rowIndex++;
                        }
                    });
                });
        }
    }
}
