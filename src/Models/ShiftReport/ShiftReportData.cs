/*
 * Plain data holders for a shift report. ShiftInfo carries four parallel groups of fields, for the
 * current, previous, next and last shift, each with an id, production date, shift number, shift
 * and crew labels, and start and end times. ShiftReportData bundles that shift info with the row
 * lists and settings for each report section. SubEventData describes one timed event on an asset,
 * with an optional delay link, color and comments.
 */
namespace WELSAVAN.Sample.Models.ShiftReport;

public class ShiftInfo
{
    public int CurrentShiftId { get; set; }
    public DateTime CurrentProductionDate { get; set; }
    public int CurrentProductionShift { get; set; }
    public string? CurrentShift { get; set; }
    public string? CurrentCrew { get; set; }
    public DateTime CurrentStart { get; set; }
    public DateTime CurrentEnd { get; set; }

    public int PreviousShiftId { get; set; }
    public DateTime PreviousProductionDate { get; set; }
    public int PreviousProductionShift { get; set; }
    public string? PreviousShift { get; set; }
    public string? PreviousCrew { get; set; }
    public DateTime PreviousStart { get; set; }
    public DateTime PreviousEnd { get; set; }

    public int NextShiftId { get; set; }
    public DateTime NextProductionDate { get; set; }
    public int NextProductionShift { get; set; }
    public string? NextShift { get; set; }
    public string? NextCrew { get; set; }
    public DateTime NextStart { get; set; }
    public DateTime NextEnd { get; set; }

    public int LastShiftId { get; set; }
    public DateTime LastProductionDate { get; set; }
    public int LastProductionShift { get; set; }
    public string? LastShift { get; set; }
    public string? LastCrew { get; set; }
    public DateTime LastStart { get; set; }
    public DateTime LastEnd { get; set; }
}

/// <summary>
/// The list and dictionary properties not marked nullable have no initializer, so they stay null
/// until a caller assigns them.
/// </summary>
public class ShiftReportData
{
    public ShiftInfo? ShiftInfo { get; set; }
    public List<EafSummaryRow> EafSummary { get; set; }
    public List<CasSummaryRow> CasSummary { get; set; }
    public List<QualitySummaryRow> QualitySummary { get; set; }
    public GanttData? GanttData { get; set; }
    public List<HeatRow>? HeatsData { get; set; }
    public List<ProductionRow>? ProductionData { get; set; }
    public List<MissedChemistryRow> MissedChemistries { get; set; }
    /// <summary>
    /// Each string key maps to its own list of delay rows, so every key forms a separate group.
    /// </summary>
    public Dictionary<string, List<DelayRow>> Delays { get; set; }
    public List<LogbookRow>? Logbook { get; set; }
    public List<Setting>? Settings { get; set; }

}

public class SubEventData
{
    public int AssetId { get; set; }
    /// <summary>
    /// A null DelayId lets an event carry no delay.
    /// </summary>
    public int? DelayId { get; set; }
    public string? EventCode { get; set; }
    /// <summary>
    /// Start and End are non-nullable, so an unset value reads as DateTime.MinValue.
    /// </summary>
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public string? Color { get; set; }
    public string? Comments { get; set; }
    public string? DelayCodeName { get; set; }
}
