/*
 * Renders a bordered logbook block for a QuestPDF document: a centered title strip above a
 * four-column table of logbook rows. The constructor pads the row list so the table never shows
 * fewer than a fixed number of rows. Compose then writes a header row and four cells per row,
 * shading every second row. It uses AddDataCell for the plain-text columns and AddMarkdownCell for
 * the content column.
 */
using WELSAVAN.Sample.Helpers;
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace WELSAVAN.Sample.Components.ShiftReport
{
    public class LogbookTableComponent : IComponent
    {
        private static readonly string HeaderBackground = "#FFFFFF";
        private static readonly string BorderColor = "#E0E0E0";
        private static readonly string HeaderTextColor = "#000000";
        private static readonly string CellTextColor = "#000000";
        private static readonly string AlternateRowColor = "#FAFAFA";

        /// <summary>
        /// Holds the caller's list itself, not a copy, so the blank rows the constructor appends
        /// also show up in the caller's list.
        /// </summary>
        private readonly List<LogbookRow> _rows;
        private const int MinimumRows = 5;

        public LogbookTableComponent(List<LogbookRow> rows)
        {
            // A null list throws on the Count check below. Example: 3 rows get 2 empty LogbookRow
            // objects appended, giving 5; 7 rows are left as they are, so MinimumRows is a floor,
            // never a cap.
            _rows = rows;

            // Ensure we always have at least MinimumRows
            while (_rows.Count < MinimumRows)
            {
                _rows.Add(new LogbookRow());
            }
        }

        public void Compose(IContainer container)
        {
            // Shrink sizes the bordered block to its content instead of stretching it over all the
            // space the parent offers.
            container
                .Shrink()
                .Border(1)
                .BorderColor(BorderColor)
                .Column(column =>
                {
                    // Create header row
                    column.Item().BorderBottom(1).BorderColor(BorderColor).Padding(5).Row(row =>
                    {
                        row.RelativeItem().Text("Logbook")
                            .FontSize(11)
                            .Bold()
                            .FontColor(HeaderTextColor)
                            .AlignCenter();
                    });

                    // QuestPDF places table cells in call order, filling a row left to right
                    // before moving to the next, so the four cells added per row below must follow
                    // the column order defined here.
                    column.Item().Table(table =>
                    {
                        // Define columns
                        table.ColumnsDefinition(columns =>
                        {
                            // The relative widths sum to 10, so Content gets 6/10 of the table
                            // width, Title 2/10, and Asset and Author 1/10 each.
                            columns.RelativeColumn(1); // Asset
                            columns.RelativeColumn(2); // Title
                            columns.RelativeColumn(6); // Content
                            columns.RelativeColumn(1); // Author
                        });

                        // Header
                        table.Header(header =>
                        {
                            // Cells declared in table.Header form the header row that QuestPDF
                            // repeats if the table runs onto another page; there is one cell per
                            // defined column.
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(5).AlignCenter().Text("Asset").FontSize(7).FontColor(HeaderTextColor);
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(5).AlignCenter().Text("Title").FontSize(7).FontColor(HeaderTextColor);
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(5).AlignCenter().Text("Content").FontSize(7).FontColor(HeaderTextColor);
                            header.Cell().Background(HeaderBackground).BorderBottom(1).BorderColor(BorderColor)
                                .Padding(5).AlignCenter().Text("Author").FontSize(7).FontColor(HeaderTextColor);
                        });

                        // Data rows
                        var rowIndex = 0;
                        foreach (var logbookRow in _rows)
                        {
                            // The index is zero-based, so the 2nd, 4th and later even-numbered
                            // rows get the light shade; with 5 rows, indexes 1 and 3 are shaded
                            // and the rest stay white.
                            var isAlternate = rowIndex % 2 == 1;
                            var bgColor = isAlternate ? AlternateRowColor : "#FFFFFF";

                            // Asset - Single line
                            AddDataCell(table, logbookRow.Asset, bgColor, center: true);

                            // Title - Single line
                            AddDataCell(table, logbookRow.Title, bgColor, center: true);

                            // Content - Multiline with Markdown
                            AddMarkdownCell(table, logbookRow.Content, bgColor);

                            // Author - Single line
                            AddDataCell(table, logbookRow.Author, bgColor, center: true);

                            rowIndex++;
                        }
                    });
                });
        }

        /// <summary>
        /// Null values become an empty string, so padded rows still draw as blank cells with their
        /// border and background. Alignment is applied to the text descriptor returned by Text,
        /// after the styling chain.
        /// </summary>
        private static void AddDataCell(TableDescriptor table, string? value, string background, bool center)
        {
            var cell = table.Cell()
                .Background(background)
                .BorderBottom(0.5f)
                .BorderColor(BorderColor)
                .Padding(5)
                .Text(value ?? "")
                .FontSize(7)
                .FontColor(CellTextColor);

            if (center)
                cell.AlignCenter();
            else
                cell.AlignLeft();
        }

        /// <summary>
        /// The cell text is built by MarkdownHelper.RenderMarkdown, which receives the text
        /// descriptor, the value with null turned into an empty string, the cell color and font
        /// size 7, matching the plain cells.
        /// </summary>
        private static void AddMarkdownCell(TableDescriptor table, string? value, string background)
        {
            table.Cell()
                .Background(background)
                .BorderBottom(0.5f)
                .BorderColor(BorderColor)
                .Padding(5)
                .AlignLeft()
                .Text(text =>
                {
                    MarkdownHelper.RenderMarkdown(text, value ?? "", CellTextColor, 7);
                });
        }
    }
}
