using System;
using System.Threading.Tasks;
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Infrastructure;

namespace WELSAVAN.Sample.Services
{
    public interface IShiftReportService
    {
        /// <summary>
        /// Here the shift is passed as a string, while ShiftInfo.CurrentProductionShift is read as
        /// an int.
        /// </summary>
        Task<ShiftInfo> GetShiftInfoByDateAndShiftAsync(
            DateTime productionDate,
            string productionShift,
            int? assetId = null);

        /// <summary>
        /// Get all report data based on configuration flags
        /// </summary>
        Task<ShiftReportData> GetAllReportData(ShiftReportConfig config);

        /// <summary>
        /// Generate PDF report from data
        /// </summary>
        Task<IDocument> GenerateShiftReportPdf(ShiftReportData data);

        /// <summary>
        /// Validate that all required data is present before generating report
        /// </summary>
        Task<bool> ValidateShiftData(int shiftId);

        /// <summary>
        /// With no shiftId given, which shift comes back is up to the implementation.
        /// </summary>
        Task<ShiftInfo> GetShiftInfo(int? shiftId = null);
        Task<bool> GetShiftEmail(int shiftId);
    }
}
