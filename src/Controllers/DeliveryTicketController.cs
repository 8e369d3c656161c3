/*
 * Serves a delivery ticket PDF for one process. GenerateDeliveryTicket runs the GetDeliveryTicket
 * call through the execution service. It maps the first row of the first result table into a
 * DeliveryTicketData and every row of the second into ProductBatch items, then hands the result to
 * QuestPDF. ComposeContent lays the same ticket out twice side by side on a landscape A4 page;
 * each copy is built by ComposeColumnContent from a DeliveryTicketComponent for the heat details
 * and a ProductBatchesComponent for the batch table. The Get*Value helpers turn missing or
 * unparsable cells into an empty string, zero or DateTime.MinValue.
 */
using Microsoft.AspNetCore.Mvc;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using WELSAVAN.Core.API.Services;
using WELSAVAN.Core.API.Models;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading.Tasks;

namespace WELSAVAN.Sample.Controllers
{
    public class DeliveryTicketController : Controller
    {
        // EST TimeZone cache
        private static readonly TimeZoneInfo EstTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        private IExecutionService _executionService;

        public DeliveryTicketController(IExecutionService executionService)
        {
            _executionService = executionService;
        }

        [HttpGet("delivery-ticket/{processId}")]
        public async Task<IActionResult> GenerateDeliveryTicket(int processId)
        {
            // The request carries only ProcessId, and the code below relies on result table 0
            // holding the heat and table 1 holding the batches.
            ExecuteResponse spResponse = _executionService.ExecuteWithoutUser(new ExecuteRequest
            {
                Method = "DORVATOR.GetDeliveryTicket",
                Parameters = new List<Parameter>
                    {
                        new Parameter
                        {
                            Name = "ProcessId",
                            Value = processId
                        }
                    }
            });

            // Starts as an empty object so that a response with no tables or no heat row still
            // yields a ticket: its strings stay null and both dates stay DateTime.MinValue, which
            // the heat component prints as N/A.
            DeliveryTicketData deliveryTicketData = new DeliveryTicketData();

            List<ProductBatch> productBatches = new List<ProductBatch>();

            if (spResponse.Tables != null && spResponse.Tables.Count > 0)
            {
                var heatTable = spResponse.Tables[0];
                // The batch table is optional; with a single result table the ticket prints an
                // empty batch table under its header.
                var productBatchTable = spResponse.Tables.Count > 1 ? spResponse.Tables[1] : null;

                if (heatTable != null && heatTable.Rows.Count > 0)
                {
                    // Only the first heat row is used; any further rows are ignored.
                    var row = heatTable.Rows[0];
                    deliveryTicketData = new DeliveryTicketData
                    {
                        HeatName = GetStringValue(row, "HeatName"),
                        GradeName = GetStringValue(row, "GradeName"),
                        MoldSizeName = GetStringValue(row, "MoldSizeName"),
                        CastDate = GetDateTimeValue(row, "CastDate"),
                        TapTime = GetDateTimeValue(row, "TapTime"),
                        CasterForeman = GetStringValue(row, "CasterForeman"),
                        Melter = GetStringValue(row, "Melter"),
                        LabTech = GetStringValue(row, "LabTech"),
                        Sequence = GetStringValue(row, "Sequence")
                    };
                }

                if (productBatchTable != null)
                {
                    // Each row is a dictionary keyed by column name, read through the helpers so a
                    // missing column gives a default value instead of an exception.
                    foreach (var row in productBatchTable.Rows)
                    {
                        productBatches.Add(new ProductBatch
                        {
                            ProductBatchId = GetIntValue(row, "ProductBatchId"),
                            Length = GetDecimalValue(row, "Length"),
                            SectionName = GetStringValue(row, "SectionName"),
                            SectionId = GetIntValue(row, "SectionId"),
                            Pieces = GetIntValue(row, "Pieces"),
                            Weight = GetDecimalValue(row, "Weight"),
                            Timestamp = GetDateTimeValue(row, "Timestamp"),
                            ReportedBy = GetStringValue(row, "ReportedBy")
                        });
                    }
                }
            }

            // Assigned outside the table checks so ProductBatches is never null, even when nothing
            // came back, because ProductBatchesComponent enumerates it.
            deliveryTicketData.ProductBatches = productBatches;
            var pdf = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4.Landscape()); // Landscape Mode
                    page.Margin(5, Unit.Millimetre); // Minimal Margins
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10));

                    // The whole ticket is composed into this single page's content area by
                    // ComposeContent, using the one shared data object.
                    page.Content().Element(compose => ComposeContent(compose, deliveryTicketData));
                });
            });
            // The PDF is first written to a new temporary file of its own, then read back, and the
            // file is deleted when it is closed, so requests for the same processId never share it.
            var pdfPath = Path.GetTempFileName();
            pdf.GeneratePdf(pdfPath);

            // Create MemoryStream from PDF file
            var memoryStream = new MemoryStream();
            // DeleteOnClose removes the temp file when the using block closes the stream, and
            // FileShare.None keeps other openers out while it is copied into memory.
            using (var stream = new FileStream(pdfPath, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose))
            {
                await stream.CopyToAsync(memoryStream);
            }

            // The copy left the position at the end; without rewinding, the response body would be
            // empty.
            memoryStream.Position = 0;

            // Return PDF as FileStreamResult
            return new FileStreamResult(memoryStream, "application/pdf");
        }

        // Method to safely retrieve string values
        private string GetStringValue(Dictionary<string, object> dict, string key)
        {
            // Null values and absent keys both become an empty string, so this helper never
            // returns null.
            return dict.TryGetValue(key, out var value) ? value?.ToString() ?? "" : "";
        }

        // Method to safely retrieve int values
        private int GetIntValue(Dictionary<string, object> dict, string key)
        {
            // Parses the value's text with the current culture: a stored 12 or "12" gives 12,
            // while "12.5", "abc", null or a missing key give 0, so a real zero and bad data look
            // the same.
            return dict.TryGetValue(key, out var value) && int.TryParse(value?.ToString(), out int result) ? result : 0;
        }

        // Method to safely retrieve decimal values
        private decimal GetDecimalValue(Dictionary<string, object> dict, string key)
        {
            // Same rule as GetIntValue with 0m as the fallback; because it parses text, the
            // decimal separator in the value must match the current culture.
            return dict.TryGetValue(key, out var value) && decimal.TryParse(value?.ToString(), out decimal result) ? result : 0m;
        }

        // Method to safely retrieve DateTime values
        private DateTime GetDateTimeValue(Dictionary<string, object> dict, string key)
        {
            // DateTime.MinValue marks a missing or unparsable date, and DeliveryTicketComponent
            // tests for exactly this value to print N/A.
            return dict.TryGetValue(key, out var value) && DateTime.TryParse(value?.ToString(), out DateTime result) ? result : DateTime.MinValue;
        }

        private void ComposeContent(IContainer container, DeliveryTicketData deliveryTicketData)
        {
            // The two relative items share the width equally after 21 points of fixed spacers and
            // rule (10 + 1 + 10), so each ticket copy gets half of what remains.
            container.Row(row =>
            {
                row.RelativeItem()
                           .Column(column => ComposeColumnContent(column, deliveryTicketData));
                row.ConstantItem(10); // Space between columns
                row.ConstantItem(1).Border(1).BorderColor(Colors.Black); // Vertical line
                row.ConstantItem(10); // Space between line and next column
                row.RelativeItem()
                           .Column(column => ComposeColumnContent(column, deliveryTicketData));
            });
        }

        /// <summary>
        /// Builds one complete ticket copy from top to bottom; it runs once per half of the page
        /// and creates fresh components from the same data each time.
        /// </summary>
        private void ComposeColumnContent(ColumnDescriptor column, DeliveryTicketData deliveryTicketData)
        {
            column.Item().AlignCenter().Text("NORTHRIDGE FORGE COMPANY").Bold().FontSize(16);
            column.Item().AlignCenter().Text("MELTSHOP DELIVERY TICKET").Bold().FontSize(14);
            column.Item().Height(5);
            column.Item().LineHorizontal(0.5f).LineColor(Colors.Black); // Horizontal line
            column.Item().Height(15);
            // HeatName is concatenated as is, so a missing heat row prints the label with nothing
            // after it.
            column.Item().AlignCenter().Text("Heat No:     " + deliveryTicketData.HeatName).Bold().FontSize(14);
            column.Item().Height(10);
            column.Item().Component(new DeliveryTicketComponent(deliveryTicketData));
            column.Item().Height(20);
            // The batch table's fixed columns total 300 points (60 + 50 + 60 + 60 + 70), so it is
            // centered within the half-page column.
            column.Item().AlignCenter().Component(new ProductBatchesComponent(deliveryTicketData.ProductBatches));
        }

        /// <summary>
        /// Holds the heat fields read from the first result table plus the batch list; dates hold
        /// DateTime.MinValue when absent.
        /// </summary>
        public class DeliveryTicketData
        {
            public string HeatName { get; set; }
            public string GradeName { get; set; }
            public string MoldSizeName { get; set; }
            public DateTime CastDate { get; set; }
            public DateTime TapTime { get; set; }
            public string CasterForeman { get; set; }
            public string Melter { get; set; }
            public string LabTech { get; set; }
            public string Sequence { get; set; }
            public List<ProductBatch> ProductBatches { get; set; }
        }

        /// <summary>
        /// One row of the second result table; Length is in inches, as InchesToFeetAndInches reads
        /// it, and Weight is printed to two decimals.
        /// </summary>
        public class ProductBatch
        {
            public int ProductBatchId { get; set; }
            public decimal Length { get; set; }
            public string SectionName { get; set; }
            public int SectionId { get; set; }
            public int Pieces { get; set; }
            public decimal Weight { get; set; }
            public DateTime Timestamp { get; set; }
            public string ReportedBy { get; set; }
        }

        /// <summary>
        /// Renders the heat details as a two-column label/value table whose eight rows follow the
        /// order of the AddRow calls.
        /// </summary>
        public class DeliveryTicketComponent : IComponent
        {
            private DeliveryTicketData _data;

            public DeliveryTicketComponent(DeliveryTicketData data)
            {
                _data = data;
            }

            public void Compose(IContainer container)
            {
                container.Column(column =>
                {
                    column.Spacing(5);
                    column.Item().Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.ConstantColumn(100); // First column fixed width
                            columns.RelativeColumn();    // Second column takes remaining space
                        });

                        AddRow(table, "GRADE", _data.GradeName);
                        AddRow(table, "MOLD SIZE", _data.MoldSizeName);
                        AddRow(table, "CASTER", _data.CasterForeman);
                        // The slashes in this format take the current culture's date separator;
                        // CastDate is printed as stored, with no time zone conversion.
                        AddRow(table, "CAST DATE", _data.CastDate == DateTime.MinValue ? "N/A" : _data.CastDate.ToString("MM/dd/yyyy"));
                        // TapTime is treated as UTC and shifted to Eastern time, including
                        // daylight saving, then shown on a 12-hour clock with AM/PM.
                        AddRow(table, "TAP TIME", _data.TapTime == DateTime.MinValue ? "N/A" : TimeZoneInfo.ConvertTimeFromUtc(_data.TapTime, EstTimeZone).ToString("hh:mm tt"));
                        // Only Melter has a null fallback; since GetStringValue never returns
                        // null, N/A appears here only when no heat row was read, and an empty
                        // string prints as blank.
                        AddRow(table, "MELTER", _data.Melter ?? "N/A");
                        AddRow(table, "LAB TECH", _data.LabTech);
                        AddRow(table, "SEQUENCE", _data.Sequence);
                    });
                });
            }

            /// <summary>
            /// Each call adds one label cell and one value cell, which together fill exactly one
            /// row of the two-column table, because cells are placed in order.
            /// </summary>
            private void AddRow(TableDescriptor table, string label, string value)
            {
                table.Cell().Border(0.5f).BorderColor(Colors.Black).PaddingVertical(5).PaddingLeft(10).AlignMiddle().Text(label).FontSize(10);
                table.Cell().Border(0.5f).BorderColor(Colors.Black).PaddingVertical(5).AlignCenter().AlignMiddle().Text(value).FontSize(10);
            }
        }

        /// <summary>
        /// Renders the batch list as a five-column table under a bold header row, one row per batch
        /// in list order.
        /// </summary>
        public class ProductBatchesComponent : IComponent
        {
            private List<ProductBatch> _productBatches;

            public ProductBatchesComponent(List<ProductBatch> productBatches)
            {
                _productBatches = productBatches;
            }

            public void Compose(IContainer container)
            {
                container.Column(column =>
                {
                    column.Spacing(5);
                    column.Item().AlignCenter().Element(ComposeTable);
                });
            }

            private void ComposeTable(IContainer container)
            {
                container.Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(60);  // Length
                        columns.ConstantColumn(50);  // Pieces
                        columns.ConstantColumn(60);  // Section
                        columns.ConstantColumn(60);  // Weight
                        columns.ConstantColumn(70);  // Weight/Pc
                    });

                    // Header Row
                    table.Header(header =>
                    {
                        AddHeaderCell(header, "Length");
                        AddHeaderCell(header, "Pieces");
                        AddHeaderCell(header, "Section");
                        AddHeaderCell(header, "Weight");
                        AddHeaderCell(header, "Weight/Pc");
                    });

                    // Product Batch Rows
                    foreach (var batch in _productBatches)
                    {
                        // Each batch must add exactly five cells, one per defined column, or later
                        // rows shift out of alignment.
                        AddCell(table, InchesToFeetAndInches(batch.Length));
                        AddCell(table, batch.Pieces.ToString());
                        AddCell(table, batch.SectionName);
                        AddCell(table, batch.Weight.ToString("0.00"));
                        // Weight per piece is computed rather than stored: Weight 1234.50 over 5
                        // pieces gives 246.90, and zero pieces prints N/A instead of dividing by
                        // zero.
                        AddCell(table, batch.Pieces == 0 ? "N/A" : (batch.Weight / batch.Pieces).ToString("0.00"));
                    }
                });
            }

            /// <summary>
            /// Header cells come from table.Header and use a black border, bold text and a larger
            /// size than body cells.
            /// </summary>
            private void AddHeaderCell(TableCellDescriptor table, string text)
            {
                table.Cell()
                    .Border(1).BorderColor(Colors.Black)
                    .PaddingVertical(5)
                    .AlignCenter()
                    .AlignMiddle()
                    .Text(text)
                    .Bold()
                    .FontSize(12);
            }

            private void AddCell(TableDescriptor table, string text)
            {
                table.Cell()
                    .Border(1).BorderColor(Colors.Grey.Medium) // Lighter border
                    .PaddingVertical(5)
                    .AlignCenter()
                    .AlignMiddle()
                    .Text(text)
                    .FontSize(10);
            }


            /// <summary>
            /// Splits a length in inches into whole feet and whole inches, dropping any fraction:
            /// 150 gives 12'6", and 150.9 also gives 12'6" because both casts truncate.
            /// </summary>
            private string InchesToFeetAndInches(decimal inches)
            {
                int feet = (int)(inches / 12);
                int remainingInches = (int)(inches % 12);

                return $"{feet}'{remainingInches}\"";
            }

        }
    }
}
