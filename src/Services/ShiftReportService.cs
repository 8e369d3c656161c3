using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using WELSAVAN.Core.API.Models;
using WELSAVAN.Core.API.Services;
using WELSAVAN.Sample.Components.ShiftReport;
using WELSAVAN.Sample.Models.ShiftReport;

namespace WELSAVAN.Sample.Services
{
    /// <summary>
    /// Reads the shift report from the DORVATOR procedures and composes its PDF. The database keeps
    /// times in UTC: ShiftInfo keeps them so, while the times the report shows are in Eastern time.
    /// </summary>
    public class ShiftReportService : IShiftReportService
    {
        private static readonly TimeZoneInfo EstTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        private readonly IExecutionService _executionService;

        public ShiftReportService(IExecutionService executionService)
        {
            this._executionService = executionService ?? throw new ArgumentNullException(nameof(executionService));
        }

        public Task<ShiftInfo> GetShiftInfoByDateAndShiftAsync(DateTime productionDate, string productionShift, int? assetId = null)
        {
            var tables = this.Execute("GetShiftInfoByDateAndShift",
                ("ProductionDate", productionDate), ("ProductionShift", productionShift), ("AssetId", assetId));
            return Task.FromResult(FirstRow<ShiftInfo>(tables)!);
        }

        public async Task<ShiftReportData> GetAllReportData(ShiftReportConfig config)
        {
            var shiftInfo = await this.GetShiftInfo(config.ShiftId)
                ?? throw new InvalidOperationException("No data available for this shift");
            return this.ReadReportData(shiftInfo, config);
        }

        private ShiftReportData ReadReportData(ShiftInfo shiftInfo, ShiftReportConfig config)
        {
            var tables = this.Execute("GetShiftReportData",
                ("ShiftId", config.ShiftId), ("AssetId", config.AssetId), ("IncludeExternalHeats", config.IncludeExternalHeats));

            var processes = Rows<ProcessData>(tables[3]);
            processes.ForEach(p => { p.Start = ToEastern(p.Start); p.End = ToEastern(p.End); });
            var subEvents = Rows<SubEventData>(tables[4]);
            subEvents.ForEach(s => { s.Start = ToEastern(s.Start); s.End = ToEastern(s.End); });

            return new ShiftReportData
            {
                ShiftInfo = shiftInfo,
                EafSummary = Rows<EafSummaryRow>(tables[0]),
                CasSummary = Rows<CasSummaryRow>(tables[1]),
                QualitySummary = Rows<QualitySummaryRow>(tables[2]),
                GanttData = new GanttData
                {
                    Processes = processes,
                    SubEvents = subEvents,
                    ShiftStart = ToEastern(shiftInfo.CurrentStart),
                    ShiftEnd = ToEastern(shiftInfo.CurrentEnd)
                },
                HeatsData = Rows<HeatRow>(tables[5]),
                ProductionData = Rows<ProductionRow>(tables[6]),
                MissedChemistries = Rows<MissedChemistryRow>(tables[7]),
                Delays = tables[8].Rows
                    .GroupBy(row => ToText(row["Asset"]))
                    .ToDictionary(group => group.Key, group => group.Select(Map<DelayRow>).ToList()),
                Logbook = Rows<LogbookRow>(tables[9]),
                Settings = Rows<Setting>(tables[10])
            };
        }

        public Task<IDocument> GenerateShiftReportPdf(ShiftReportData data)
        {
            // Checked before the components pad the lists with blank rows.
            if (data.ProductionData == null || data.ProductionData.Count == 0)
            {
                throw new InvalidOperationException("No production data available for this shift");
            }

            IDocument document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4.Landscape());
                    page.Margin(5, Unit.Millimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10));

                    page.Content().Column(column =>
                    {
                        column.Spacing(5);
                        column.Item().Component(new ShiftNavigatorComponent(data.ShiftInfo!));
                        column.Item().Row(row =>
                        {
                            row.RelativeItem().Component(new EafSummaryTableComponent(data.EafSummary));
                            row.ConstantItem(5);
                            row.RelativeItem().Component(new CasSummaryTableComponent(data.CasSummary));
                            row.ConstantItem(5);
                            row.RelativeItem().Component(new QualitySummaryTableComponent(data.QualitySummary));
                            row.ConstantItem(5);
                            row.RelativeItem().Component(new ProductionSummaryTableComponent(data.ProductionData));
                        });
                        column.Item().Component(new GanttComponent(data.GanttData!));
                        column.Item().Component(new HeatsTableComponent(data.HeatsData!, data.Settings!));
                        column.Item().Component(new MissedChemistriesTableComponent(data.MissedChemistries));
                        column.Item().Component(new DelaysTableComponent(data.Delays));
                        column.Item().Component(new LogbookTableComponent(data.Logbook!));
                    });
                });
            });
            return Task.FromResult(document);
        }

        public async Task<bool> ValidateShiftData(int shiftId)
        {
            var shiftInfo = await this.GetShiftInfo(shiftId);
            return shiftInfo != null
                && this.ReadReportData(shiftInfo, new ShiftReportConfig { ShiftId = shiftId }).ProductionData!.Count > 0;
        }

        public Task<ShiftInfo> GetShiftInfo(int? shiftId = null)
        {
            return Task.FromResult(FirstRow<ShiftInfo>(this.Execute("GetShiftInfo", ("ShiftId", shiftId)))!);
        }

        public Task<bool> GetShiftEmail(int shiftId)
        {
            var row = this.Execute("GetShiftEmail", ("ShiftId", shiftId))[0].Rows.FirstOrDefault();
            return Task.FromResult(row != null && Convert.ToBoolean(row["ShiftEmail"]));
        }

        private List<ResultTable> Execute(string procedure, params (string Name, object? Value)[] parameters)
        {
            return this._executionService.ExecuteWithoutUser(new ExecuteRequest
            {
                Method = "DORVATOR." + procedure,
                Parameters = parameters.Select(p => new Parameter { Name = p.Name, Value = p.Value }).ToList()
            }).Tables;
        }

        private static T? FirstRow<T>(List<ResultTable> tables) where T : new()
        {
            var row = tables.FirstOrDefault()?.Rows.FirstOrDefault();
            return row == null ? default : Map<T>(row);
        }

        private static List<T> Rows<T>(ResultTable table) where T : new()
        {
            return table.Rows.Select(Map<T>).ToList();
        }

        /// <summary>
        /// Sets each property from the column of the same name; a missing column or NULL leaves it
        /// unset.
        /// </summary>
        private static T Map<T>(Dictionary<string, object> row) where T : new()
        {
            var item = new T();
            foreach (var property in typeof(T).GetProperties())
            {
                if (!row.TryGetValue(property.Name, out var value) || value == null)
                {
                    continue;
                }

                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(item, type == typeof(string)
                    ? ToText(value)
                    : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
            return item;
        }

        /// <summary>
        /// A time shown as text on the report is the Eastern clock time of the stored UTC time.
        /// </summary>
        private static string ToText(object value)
        {
            return value is DateTime time
                ? ToEastern(time).ToString("HH:mm", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }

        private static DateTime ToEastern(DateTime utc)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), EstTimeZone);
        }
    }
}
