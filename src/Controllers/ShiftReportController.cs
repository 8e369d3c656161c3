/*
 * Exposes three shift report endpoints backed by IShiftReportService. The PDF endpoint resolves a
 * yyyyMMdd date and a shift value to a shift id through the service, then loads the report data
 * with a ShiftReportConfig. The service builds a QuestPDF document from that data, which is
 * returned inline with a generated file name. The preview endpoint returns the same report data as
 * JSON for a known shift id, and the validate endpoint wraps the service's yes/no check in a
 * ValidationResult. Each endpoint logs its input, answers bad input with 400 and answers
 * unexpected exceptions with a logged 500.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using QuestPDF.Fluent;
using WELSAVAN.Core.API.Services;
using WELSAVAN.Core.API.Models;
using WELSAVAN.Sample.Services;
using WELSAVAN.Sample.Models.ShiftReport;

namespace WELSAVAN.Sample.Controllers
{
    [ApiController]
    [Route("api/shift-reports")]
    public class ShiftReportController : Controller
    {
        private readonly IShiftReportService _shiftReportService;
        private readonly ILogger<ShiftReportController> _logger;
        /// <summary>
        /// Used here only to turn the shift's UTC start into the Eastern date shown in the PDF file
        /// name.
        /// </summary>
        private static readonly TimeZoneInfo EstTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        public ShiftReportController(IShiftReportService shiftReportService, ILogger<ShiftReportController> logger)
        {
            // Null dependencies fail at construction rather than on the first request.
            this._shiftReportService = shiftReportService ?? throw new ArgumentNullException(nameof(shiftReportService));
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        [HttpGet("pdf/{dateParam}/{shiftParam}")]
        [ProducesResponseType(typeof(FileResult), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GenerateShiftReportByDateShift(
            [FromRoute] string dateParam,
            [FromRoute] string shiftParam,
            [FromQuery] int? assetId = null,
            [FromQuery] bool includeExternalHeats = false)
        {
            this._logger.LogInformation(
                "Generating shift report by date/shift: date={DateParam}, shift={ShiftParam}, assetId={AssetId}",
                dateParam, shiftParam, assetId);

            try
            {
                // Validate date format yyyyMMdd
                if (!DateTime.TryParseExact(dateParam, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate))
                {
                    return BadRequest("Invalid date format, expected 'yyyyMMdd'.");
                }

                // Resolve shift ID by date and shift
                var shiftInfo = await this._shiftReportService.GetShiftInfoByDateAndShiftAsync(parsedDate, shiftParam, assetId);
                // A zero or negative CurrentShiftId counts as no match, the same as a null result,
                // and gives 404.
                if (shiftInfo == null || shiftInfo.CurrentShiftId <= 0)
                {
                    return NotFound("No shift found for the provided date and shift.");
                }

                var shiftId = shiftInfo.CurrentShiftId;

                // Built the same way as in the preview endpoint, so both endpoints request
                // identical data for the same shift and options.
                var config = new ShiftReportConfig
                {
                    ShiftId = shiftId,
                    AssetId = assetId,
                    IncludeExternalHeats = includeExternalHeats
                };

                // Fetch report data
                var data = await this._shiftReportService.GetAllReportData(config);

                // Generate PDF document
                var document = await this._shiftReportService.GenerateShiftReportPdf(data);
                using var memoryStream = new MemoryStream();
                // The document is rendered fully into memory; ToArray below copies the bytes, so
                // disposing this stream when the method ends does not affect the response.
                document.GeneratePdf(memoryStream);
                memoryStream.Position = 0;

                // Filename matches preview page naming
                var fileName = $"Shift Report - {TimeZoneInfo.ConvertTimeFromUtc(data.ShiftInfo.CurrentStart, EstTimeZone):MM-dd-yyyy} {data.ShiftInfo.CurrentShift}-{data.ShiftInfo.CurrentCrew}.pdf";
                // Inline to enable native iframe preview; server headers override blob content-disposition
                // Quoted, with a UTF-8 filename* for non-ASCII shift or crew text.
                var contentDisposition = new ContentDispositionHeaderValue("inline");
                contentDisposition.SetHttpFileName(fileName);
                // File is called without a download name, which leaves Content-Disposition as set
                // here; passing a name would replace it with an attachment header.
                this.Response.Headers["Content-Disposition"] = new StringValues(contentDisposition.ToString());
                return File(memoryStream.ToArray(), "application/pdf");
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex,
                    "Error generating shift report by date/shift. date={DateParam}, shift={ShiftParam}, assetId={AssetId}",
                    dateParam, shiftParam, assetId);

                // Matching is on message text, so any exception from any step carrying either
                // phrase becomes a 404 with its message, while all others give a generic 500
                // without details.
                if (ex.Message.Contains("No data available for this shift") ||
                    ex.Message.Contains("No production data available for this shift"))
                {
                    return NotFound(ex.Message);
                }

                return StatusCode(500, "An error occurred while generating the shift report.");
            }
        }

        [HttpGet("shift-report/preview")]
        [ProducesResponseType(typeof(ShiftReportData), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> GetShiftReportData(
            [Required][FromQuery] int shiftId,
            [FromQuery] int? assetId = null,
            [FromQuery] bool includeExternalHeats = false)
        {
            this._logger.LogInformation("Fetching shift report data. ShiftId: {ShiftId}, AssetId: {AssetId}, IncludeExternalHeats: {IncludeExternalHeats}",
                shiftId, assetId, includeExternalHeats);

            // Checked before the try block, so it returns 400 without calling the service.
            if (shiftId <= 0)
            {
                return BadRequest("Invalid shift ID");
            }

            try
            {
                var config = new ShiftReportConfig
                {
                    ShiftId = shiftId,
                    AssetId = assetId,
                    IncludeExternalHeats = includeExternalHeats
                };

                var reportData = await this._shiftReportService.GetAllReportData(config);
                // Sent as serialized ShiftReportData; unlike the PDF endpoint, every service
                // exception here maps to 500, including no-data messages.
                return Ok(reportData);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Error fetching shift report data for ShiftId: {ShiftId}", shiftId);
                return StatusCode(500, "An error occurred while fetching the shift report data. Please try again or contact support if the problem persists.");
            }
        }

        [HttpGet("shift-report/validate/{shiftId}")]
        [ProducesResponseType(typeof(ValidationResult), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 500)]
        public async Task<IActionResult> ValidateShiftReport([FromRoute] int shiftId)
        {
            this._logger.LogInformation("Validating shift report for ShiftId: {ShiftId}", shiftId);

            if (shiftId <= 0)
            {
                return BadRequest("Invalid shift ID");
            }

            try
            {
                // A false result is still a 200 with IsValid false and an explanatory message;
                // only exceptions produce 500.
                var isValid = await this._shiftReportService.ValidateShiftData(shiftId);

                return Ok(new ValidationResult
                {
                    IsValid = isValid,
                    Message = isValid ? "Shift report data is valid" : "Shift report data is incomplete or invalid"
                });
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Error validating shift report for ShiftId: {ShiftId}", shiftId);
                return StatusCode(500, "An error occurred while validating the shift report. Please try again or contact support if the problem persists.");
            }
        }
    }

    /// <summary>
    /// Response body of the validate endpoint. Inside this namespace this class is found before the
    /// DataAnnotations ValidationResult brought in by the using directives, so the controller's
    /// references resolve to it.
    /// </summary>
    public class ValidationResult
    {
        public bool IsValid { get; set; }
        public string? Message { get; set; }
    }
}
