/*
 * Renders a bordered "CAS Summary" box into a QuestPDF container: a centred title strip above a
 * five-column table with a header row and one body row per summary entry. The constructor pads the
 * supplied row list in place with blank entries until it holds at least seven, and Compose later
 * reads that same list to emit the cells. Each body row writes exactly five cells in column order
 * (property, three shift values, total), and odd-indexed rows get a faint grey background.
 */
using System.Collections.Generic;
using System.Linq;

using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

using WELSAVAN.Sample.Models.ShiftReport;

namespace WELSAVAN.Sample.Components.ShiftReport
{
    /// <summary>
    /// QuestPDF component that renders the CAS Summary table.
    /// Always pads to minimum 7 rows.
    /// </summary>
    public class CasSummaryTableComponent : IComponent
    {
        /// <summary>
        /// These hex colours are passed straight to QuestPDF; the white used for even body rows is
        /// written out at the row loop rather than taken from HeaderBackground, so changing
        /// HeaderBackground leaves even rows unchanged.
        /// </summary>
        private static readonly string HeaderBackground = "#FFFFFF";  // White
        private static readonly string BorderColor = "#E0E0E0";       // Light gray
        private static readonly string HeaderTextColor = "#000000";   // Black
        private static readonly string CellTextColor = "#000000";     // Black
        private static readonly string AlternateRowColor = "#FAFAFA"; // Very light gray

        /// <summary>
        /// Holds the caller's own list, not a copy, so the blank rows added in the constructor also
        /// show up in the caller's list.
        /// </summary>
        private readonly List<CasSummaryRow> _rows;
        /// <summary>
        /// This is a floor and not a cap: a list with ten entries renders all ten rows.
        /// </summary>
        private const int MinimumRows = 7;

        /// <summary>
        /// Padding happens once, here, so Compose can be called more than once without adding rows;
        /// a null list throws NullReferenceException at the Count check, and a list of three
        /// entries gains four blank CasSummaryRow objects.
        /// </summary>
        public CasSummaryTableComponent(List<CasSummaryRow> rows)
        {
            _rows = rows;

            // Pad with empty rows if fewer than minimum
            while (_rows.Count < MinimumRows)
            {
                _rows.Add(new CasSummaryRow());
            }
        }

        /// <summary>
        /// QuestPDF calls this to lay out the component; it only reads _rows, so repeated calls
        /// produce the same output.
        /// </summary>
        public void Compose(IContainer container)
        {
            // Shrink lets the bordered box take only the size its content needs instead of
            // stretching to fill the parent container.
            container
                .Shrink()
                .Border(1, Unit.Point)
                .BorderColor(BorderColor)
                .Column(column =>
                {
                    // Title (bold, centered)
                    column.Item()
                        .BorderBottom(1, Unit.Point)
                        .BorderColor(BorderColor)
                        .Padding(2, Unit.Point)
                        .Row(row =>
                        {
                            // A single relative item spans the full row width, which is what lets
                            // AlignCenter centre the title across the whole table.
                            row.RelativeItem(1)
                                .Text("CAS Summary")
                                .FontSize(8)
                                .Bold()
                                .FontColor(HeaderTextColor)
                                .AlignCenter();
                        });

                    // QuestPDF places table cells left to right and wraps after the last defined
                    // column, so every header and body row must add exactly five cells or later
                    // values shift into the wrong columns.
                    column.Item().Table(table =>
                    {
                        // Define columns
                        table.ColumnsDefinition(columns =>
                        {
                            // The weights add up to 12, so the property column gets 4/12 (a third)
                            // of the width and each of the other four columns gets 2/12 (a sixth).
                            columns.RelativeColumn(4);      // Property (flexible width)
                            columns.RelativeColumn(2);      // Shift 1
                            columns.RelativeColumn(2);      // Shift 2
                            columns.RelativeColumn(2);      // Shift 3
                            columns.RelativeColumn(2);      // TOTAL
                        });

                        // Header row
                        table.Header(header =>
                        {
                            // Empty cell above the property column
                            header.Cell()
                                .Background(HeaderBackground)
                                .BorderBottom(1, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point);

                            // The four labelled header cells are right-aligned so they line up
                            // over the right-aligned value cells beneath them.
                            header.Cell()
                                .Background(HeaderBackground)
                                .BorderBottom(1, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text("S1")
                                .FontSize(7)
                                .FontColor(HeaderTextColor);

                            header.Cell()
                                .Background(HeaderBackground)
                                .BorderBottom(1, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text("S2")
                                .FontSize(7)
                                .FontColor(HeaderTextColor);

                            header.Cell()
                                .Background(HeaderBackground)
                                .BorderBottom(1, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text("S3")
                                .FontSize(7)
                                .FontColor(HeaderTextColor);

                            header.Cell()
                                .Background(HeaderBackground)
                                .BorderBottom(1, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text("Total")
                                .FontSize(7)
                                .FontColor(HeaderTextColor);
                        });

                        // Data rows with alternating backgrounds
                        foreach (var (row, index) in _rows.Select((r, i) => (r, i)))
                        {
                            // Indexes come from the Select projection, starting at zero, so with
                            // seven rows the rows at indexes 1, 3 and 5 are shaded and the rest
                            // stay white.
                            var isAlternate = (index % 2) == 1;
                            var background = isAlternate ? AlternateRowColor : "#FFFFFF";

                            // Property cell (left aligned)
                            table.Cell()
                                .Background(background)
                                .BorderBottom(0.5f, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignLeft()
                                .Text(row.PropertyName ?? "")
                                .FontSize(7)
                                .FontColor(CellTextColor);

                            // Value cells (right aligned)
                            table.Cell()
                                .Background(background)
                                .BorderBottom(0.5f, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text(row.S1 ?? "")
                                .FontSize(7)
                                .FontColor(CellTextColor);

                            // The null fallback means padded rows, whose properties are unset,
                            // render as empty cells that still carry the background and bottom
                            // border.
                            table.Cell()
                                .Background(background)
                                .BorderBottom(0.5f, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text(row.S2 ?? "")
                                .FontSize(7)
                                .FontColor(CellTextColor);

                            table.Cell()
                                .Background(background)
                                .BorderBottom(0.5f, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text(row.S3 ?? "")
                                .FontSize(7)
                                .FontColor(CellTextColor);

                            // Total is printed exactly as supplied; nothing here adds up S1, S2
                            // and S3.
                            table.Cell()
                                .Background(background)
                                .BorderBottom(0.5f, Unit.Point)
                                .BorderColor(BorderColor)
                                .Padding(3, Unit.Point)
                                .AlignRight()
                                .Text(row.Total ?? "")
                                .FontSize(7)
                                .FontColor(CellTextColor);
                        }
                    });
                });
        }
    }
}
