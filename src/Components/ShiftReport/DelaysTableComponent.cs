/*
 * Renders a "Top 5 Delays" box holding one small table per asset, each headed by a coloured label
 * band. A fixed map of three asset keys decides which lists from the supplied dictionary are drawn
 * and what label and colour they get. The constructor fills in any missing asset with an empty
 * list and pads every asset's list in place to at least five rows. Compose walks the asset map,
 * and for each asset it builds column widths, then calls AddHeader and AddDataRows. Those emit six
 * cells per row through AddDataCell, with the raw seconds value turned into minutes and seconds by
 * FormatDuration.
 */
using System.Collections.Generic;
using System.Linq;

using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

using WELSAVAN.Sample.Models.ShiftReport;

namespace WELSAVAN.Sample.Components.ShiftReport
{
    /// <summary>
    /// QuestPDF component that renders the Delays (Port Stoppages) section.
    /// Shows 3 tables (EAF 1, EAF 2, Caster) with delays for each asset.
    /// Always pads each asset table to minimum 5 rows.
    /// </summary>
    public class DelaysTableComponent : IComponent
    {
        /// <summary>
        /// The white for even data rows is written out inside AddDataRows rather than taken from
        /// HeaderBackground.
        /// </summary>
        private static readonly string HeaderBackground = "#FFFFFF";  // White
        private static readonly string BorderColor = "#E0E0E0";       // Light gray
        private static readonly string HeaderTextColor = "#000000";   // Black
        private static readonly string CellTextColor = "#000000";     // Black
        private static readonly string AlternateRowColor = "#FAFAFA"; // Very light gray

        /// <summary>
        /// The caller's dictionary itself, which the constructor changes by adding keys and
        /// appending blank rows.
        /// </summary>
        private readonly Dictionary<string, List<DelayRow>> _delaysByAsset;
        /// <summary>
        /// Only the keys in this map are rendered; any other entry in the supplied dictionary is
        /// ignored. The label is the band text and the colour its background.
        /// </summary>
        private readonly Dictionary<string, (string label, string color)> _assetInfo;
        /// <summary>
        /// A floor only: although the title says five, an asset with more delays renders every row.
        /// </summary>
        private const int MinimumRows = 5;

        /// <summary>
        /// A null dictionary throws NullReferenceException at the first ContainsKey call.
        /// </summary>
        public DelaysTableComponent(Dictionary<string, List<DelayRow>> delaysByAsset)
        {
            _delaysByAsset = delaysByAsset;
            _assetInfo = new Dictionary<string, (string label, string color)>
            {
                { "EAF 1", ("EAF 1", "#dae8fc") },
                { "EAF 2", ("EAF 2", "#d5e8d4") },
                { "Caster", ("Caster", "#f8cfcc") }
            };

            // Pad each asset with empty rows if fewer than minimum
            foreach (var assetName in _assetInfo.Keys)
            {
                // Adding a missing key here ensures the later _delaysByAsset[assetName] lookup in
                // Compose cannot throw KeyNotFoundException; an asset with no delays gets five
                // blank rows.
                if (!_delaysByAsset.ContainsKey(assetName))
                {
                    _delaysByAsset[assetName] = new List<DelayRow>();
                }

                // For example, an asset with two delays gains three blank DelayRow objects, giving
                // five.
                while (_delaysByAsset[assetName].Count < MinimumRows)
                {
                    _delaysByAsset[assetName].Add(new DelayRow());
                }
            }
        }

        /// <summary>
        /// Only reads the padded data, so it can be called repeatedly without changing it.
        /// </summary>
        public void Compose(IContainer container)
        {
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
                            row.RelativeItem(1)
                                .Text("Top 5 Delays")
                                .FontSize(11)
                                .Bold()
                                .FontColor(HeaderTextColor)
                                .AlignCenter();
                        });

                    // Create tables for each asset
                    column.Item().Column(assetColumn =>
                    {
                        // Deconstructs each key/value pair into the asset key and its label and
                        // colour tuple.
                        foreach (var (assetName, (label, color)) in _assetInfo)
                        {
                            assetColumn.Item().Column(innerColumn =>
                            {
                                // Asset label/header
                                innerColumn.Item()
                                    .Background(color)
                                    .Padding(5, Unit.Point)
                                    .Text(label)
                                    .FontSize(11)
                                    .FontColor(HeaderTextColor)
                                    .Medium()
                                    .AlignCenter();

                                // Asset table
                                innerColumn.Item()
                                    .Border(1, Unit.Point)
                                    .BorderColor(BorderColor)
                                    .Table(table =>
                                    {
                                        // Define columns
                                        table.ColumnsDefinition(columns =>
                                        {
                                            // The weights add up to 13, so Duration gets 1/13 of
                                            // the width while Code and Comments get 3/13 each.
                                            columns.RelativeColumn(2);      // Start
                                            columns.RelativeColumn(2);      // End
                                            columns.RelativeColumn(1);      // Duration
                                            columns.RelativeColumn(2);      // Category
                                            columns.RelativeColumn(3);      // Code
                                            columns.RelativeColumn(3);      // Comments
                                        });

                                        // Header row
                                        AddHeader(table);

                                        // Data rows with alternating backgrounds
                                        AddDataRows(table, _delaysByAsset[assetName]);
                                    });
                            });

                            // Add spacing between asset tables (except after last)
                            if (assetName != _assetInfo.Keys.Last())
                            {
                                // Compares against the last key so the 10-point spacer appears
                                // only between tables and never after the final one.
                                assetColumn.Item().Height(10, Unit.Point);
                            }
                        }
                    });
                });
        }

        /// <summary>
        /// The six labels must match ColumnsDefinition in count and order, since QuestPDF fills
        /// header cells left to right.
        /// </summary>
        private static void AddHeader(TableDescriptor table)
        {
            var headers = new[] { "Start", "End", "Duration", "Category", "Code", "Comments" };

            table.Header(header =>
            {
                foreach (var headerText in headers)
                {
                    header.Cell()
                        .Background(HeaderBackground)
                        .BorderBottom(1, Unit.Point)
                        .BorderColor(BorderColor)
                        .Padding(5, Unit.Point)
                        .AlignCenter()
                        .Text(text =>
                        {
                            text.Span(headerText)
                                .FontSize(7)
                                .FontColor(HeaderTextColor);
                        });
                }
            });
        }

        /// <summary>
        /// Emits six cells per row in the same order as the columns; odd indexes (1, 3, ...) get
        /// the grey background.
        /// </summary>
        private static void AddDataRows(TableDescriptor table, List<DelayRow> rows)
        {
            foreach (var (row, index) in rows.Select((r, i) => (r, i)))
            {
                var isAlternate = (index % 2) == 1;
                var background = isAlternate ? AlternateRowColor : "#FFFFFF";

                AddDataCell(table, row.Start, background);
                AddDataCell(table, row.End, background);

                // Format duration
                int? durationSeconds = null;
                // Duration is read as whole seconds; null, empty, decimal or non-numeric text
                // fails the parse, leaves durationSeconds null and renders a blank cell.
                if (int.TryParse(row.Duration, out var seconds))
                {
                    durationSeconds = seconds;
                }
                AddDataCell(table, FormatDuration(durationSeconds), background);

                AddDataCell(table, row.Category, background);
                AddDataCell(table, row.Code, background);
                AddDataCell(table, row.Comments, background);
            }
        }

        /// <summary>
        /// Zero or negative values render blank. Otherwise the value splits into whole minutes and
        /// leftover seconds with no hour unit: 125 gives "2m 5s" and 3725 gives "62m 5s".
        /// </summary>
        private static string FormatDuration(int? totalSeconds)
        {
            if (!totalSeconds.HasValue || totalSeconds.Value <= 0)
                return "";

            var minutes = totalSeconds.Value / 60;
            var seconds = totalSeconds.Value % 60;

            return $"{minutes}m {seconds}s";
        }

        /// <summary>
        /// A null value becomes an empty span, so the cell still draws its background and border.
        /// </summary>
        private static void AddDataCell(TableDescriptor table, string? value, string background)
        {
            table.Cell()
                .Background(background)
                .BorderBottom(0.5f, Unit.Point)
                .BorderColor(BorderColor)
                .Padding(5, Unit.Point)
                .AlignCenter()
                .Text(text =>
                {
                    text.Span(value ?? "")
                        .FontSize(7)
                        .FontColor(CellTextColor);
                });
        }
    }
}
