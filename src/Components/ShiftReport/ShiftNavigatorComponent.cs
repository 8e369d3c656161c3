/*
 * Draws one bordered banner line with the production date, the shift name and the crew, all read
 * from the ShiftInfo given to the constructor and joined by vertical bars.
 */
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace WELSAVAN.Sample.Components.ShiftReport
{
    public class ShiftNavigatorComponent : IComponent
    {
        // Color definitions
        private static readonly string BackgroundColor = "#FFFFFF";
        private static readonly string BorderColor = "#E0E0E0";
        private static readonly string TextColor = "#000000";

        private readonly ShiftInfo _shiftInfo;

        public ShiftNavigatorComponent(ShiftInfo shiftInfo)
        {
            // shiftInfo must not be null, because Compose reads its properties.
            _shiftInfo = shiftInfo;
        }

        public void Compose(IContainer container)
        {
            var shiftText = GetShiftText(_shiftInfo.CurrentProductionShift);
            var crewText = $"Crew {_shiftInfo.CurrentCrew}";
            // The format gives the month name, weekday name, two-digit day and four-digit year,
            // with names taken from the current culture.
            var dateText = _shiftInfo.CurrentProductionDate.ToString("MMMM dddd dd, yyyy");

            container.Border(1).BorderColor(BorderColor).Background(BackgroundColor).Padding(5)
                .Row(row =>
                {
                    row.RelativeItem()
                        .AlignCenter()
                        .Text($"{dateText} | {shiftText} | {crewText}")
                        .FontSize(15)
                        .FontColor(TextColor);
                });
        }

        /// <summary>
        /// Only 1 maps to "Day Shift" and only 2 to "Night Shift"; 0, negatives or any other number
        /// give "Unknown Shift" rather than an error.
        /// </summary>
        private string GetShiftText(int shift)
        {
            return shift switch
            {
                1 => "Day Shift",
                2 => "Night Shift",
                _ => "Unknown Shift"
            };
        }
    }
}
