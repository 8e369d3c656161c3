/*
 * Draws a shift Gantt chart into a SkiaSharp bitmap and hands it to a QuestPDF container as a PNG.
 * The constructor stores process bars, sub-events and a time window that ends one hour after the
 * data's shift end. Compose lays out one row each for the asset ids 11, 12 and 13, taken from
 * GetAllAssetGroups. Each row gets a coloured label square, process bars in its upper part, and
 * sub-event rectangles on horizontal sub-lines chosen by GetSubLineIndex. Every time becomes an x
 * position through its fraction of the window. Items cut off by the window are drawn with square
 * corners and no border on that side, using CreateRoundedRectPath and DrawBorder.
 */
using WELSAVAN.Sample.Models.ShiftReport;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace WELSAVAN.Sample.Components.ShiftReport;

/// <summary>
/// Keeps only the input lists and window bounds, and Compose draws a fresh bitmap on each call, so
/// the component can be composed more than once.
/// </summary>
public class GanttComponent : IComponent
{
    /// <summary>
    /// Processes whose AssetId is not 11, 12 or 13 are never drawn, because GetAllAssetGroups
    /// selects only those ids.
    /// </summary>
    private readonly List<ProcessData> _processes;
    /// <summary>
    /// Grouped per AssetId in GetAllAssetSubEvents; only events whose code maps to a sub-line for
    /// their asset are drawn.
    /// </summary>
    private readonly List<SubEventData> _subEvents;
    private readonly DateTime _shiftStart;
    /// <summary>
    /// Holds the data's end plus one hour, not the raw value; all clipping and x mapping in Compose
    /// use this extended end.
    /// </summary>
    private readonly DateTime _shiftEnd;

    // Define a fixed row height.
    private const float ROW_HEIGHT = 115f;
    // Fixed spacing between axis groups (i.e. space below each row)
    private const float ROW_SPACING = 40f;
    // Use the top 60% of each row for bars.
    private const float BAR_AREA_RATIO = 0.6f;

    // The fixed square side for the asset id
    private const float ASSET_SQUARE_SIZE = ROW_HEIGHT;

    /// <summary>
    /// At zero, the sub-line area starts exactly at the bottom of the bar area and ends at the row
    /// bottom.
    /// </summary>
    private const float SUB_LINE_MARGIN = 0f;
    // The factor determines how far apart the sub‐lines are.
    private const float SUB_LINE_SPACING_FACTOR = 1.6f;
    // For H and D, draw a centered rectangle of fixed height 9.
    private const float SUB_EVENT_HEIGHT = 9f;
    // Adjusts the sub lines downwards
    private const float SUB_LINE_OFFSET = 10;  // positive value to move sub lines down

    /// <summary>
    /// Bars at or below this width get only the centre label; wider bars also get the four corner
    /// labels.
    /// </summary>
    private const float MIN_BAR_WIDTH_FOR_CORNERS = 80f;

    public GanttComponent(GanttData data)
    {
        if (data == null) throw new ArgumentNullException(nameof(data));
        // Null lists become empty ones, so the grouping helpers still run and the three rows are
        // laid out with no bars.
        _processes = data.Processes ?? new List<ProcessData>();
        _subEvents = data.SubEvents ?? new List<SubEventData>();
        _shiftStart = data.ShiftStart;
        // Example: data from 06:00 to 14:00 gives a 9-hour window ending at 15:00.
        _shiftEnd = data.ShiftEnd.AddHours(1);
    }

    public void Compose(IContainer container)
    {
        // Sets QuestPDF's process-wide licence setting every time the component is composed.
        QuestPDF.Settings.License = LicenseType.Community;
        // Get all asset groups (11, 12, 13)
        var allAssetGroups = GetAllAssetGroups();
        // GetAllAssetGroups already yields 11, 12, 13; the sort keeps rows in ascending id order
        // regardless.
        var sortedAssetGroups = allAssetGroups
            .OrderBy(g => g.Key)
            .ToList();

        // Group sub-events by asset.
        var subEventGroups = GetAllAssetSubEvents();

        // Every x position below is the time's offset from _shiftStart divided by this span.
        TimeSpan totalSpan = _shiftEnd - _shiftStart;

        // Label and square colour per asset id; the EAF 1 and EAF 2 colours are reused for bars by
        // the first character of HeatName.
        var assetColors = new Dictionary<int, (string name, SKColor color)>
        {
            { 11, ("EAF 1", SKColor.Parse("#dae8fc")) },
            { 12, ("EAF 2", SKColor.Parse("#d5e8d4")) },
            { 13, ("Caster", SKColor.Parse("#f8cfcc")) }
        };

        // The plot area runs from x = 200 to x = 1400 - 50 = 1350, which is 1150px wide.
        float imageWidth = 1400;
        float chartStartX = 200;
        float chartEndSpacing = 50;
        float topMargin = 80;
        float bottomMargin = 50;
        // GetAllAssetGroups always yields three groups, so the image height is 80 + 3 * (115 + 40)
        // + 50 = 595px.
        int numAssets = sortedAssetGroups.Count;
        // Height uses rows + spacing between groups (ROW_HEIGHT + ROW_SPACING).
        float imageHeight = topMargin + numAssets * (ROW_HEIGHT + ROW_SPACING) + bottomMargin; 

        // The bitmap and canvas live until the PNG is encoded at the end of this block.
        using (var bitmap = new SKBitmap((int)imageWidth, (int)imageHeight))
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.White);

            // Paint for grid lines
            using var gridLinePaint = new SKPaint
            {
                Color = new SKColor(200, 200, 200),
                StrokeWidth = 1,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke
            };

            // Font and paint for the header texts
            using var skFont = new SKFont
            {
                Size = 16,
                Edging = SKFontEdging.SubpixelAntialias,
                Typeface = SKTypeface.FromFamilyName("Roboto")
            };
            using var skPaint = new SKPaint
            {
                Color = SKColors.Black,
                IsAntialias = true
            };

            // First, draw vertical grid lines and time labels along the top.
            DateTime timelineCurrent = new DateTime(_shiftStart.Year, _shiftStart.Month, _shiftStart.Day, _shiftStart.Hour, 0, 0);
            // Rounds the first grid line up to the next full hour. Example: a start at 06:20 gives
            // 06:00, which is earlier, so the first line falls at 07:00; a start at 06:00 stays.
            if (timelineCurrent < _shiftStart)
            {
                timelineCurrent = timelineCurrent.AddHours(1);
            }
            // Together with isFirstHeader, this makes the day label appear on the first grid line
            // and then only when the day of month changes.
            int lastDrawnDay = _shiftStart.Day;
            bool isFirstHeader = true;
            // The bound is inclusive, so a grid line is also drawn at the window end when that
            // falls on a full hour.
            while (timelineCurrent <= _shiftEnd)
            {
                float fraction = (float)((timelineCurrent - _shiftStart).TotalSeconds / totalSpan.TotalSeconds);
                float x = chartStartX + fraction * (imageWidth - chartStartX - chartEndSpacing);
                canvas.DrawLine(x, topMargin, x, imageHeight - bottomMargin, gridLinePaint);

                // Both headers are formatted with the current culture, so day and month names
                // follow it.
                string dayHeader = timelineCurrent.ToString("dddd, d MMMM");
                string timeHeader = timelineCurrent.ToString("HH:mm");
                // Get font metrics to calculate the height of the text
                var fontMetrics = skFont.Metrics;
                float textHeight = fontMetrics.Descent - fontMetrics.Ascent;
                // The time labels sit 10px above the chart.
                float timeLabelBaselineY = topMargin - 10;
                // Draw day label only at day transitions or for the first header.
                if (isFirstHeader || timelineCurrent.Day != lastDrawnDay)
                {
                    // Places the day label's baseline one text height plus 5px above the time
                    // labels' baseline, which sits at y = 70.
                    float dayLabelY = timeLabelBaselineY - (textHeight + 5);
                    canvas.DrawText(dayHeader, new SKPoint(x, dayLabelY), skFont, skPaint);
                    lastDrawnDay = timelineCurrent.Day;
                    isFirstHeader = false;
                }
                // The time label is left out at the exact window end, so the last grid line has no
                // time text.
                if (timelineCurrent != _shiftEnd)
                {
                    canvas.DrawText(timeHeader, new SKPoint(x, timeLabelBaselineY), skFont, skPaint);
                }

                timelineCurrent = timelineCurrent.AddHours(1);
            }

            // Create a paint for horizontal division lines (also used below each group)
            using var divisionLinePaint = new SKPaint
            {
                Color = SKColors.Gray,
                StrokeWidth = 1,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke
            };

            // Each asset row is drawn separately.
            float currentY = topMargin;
            foreach (var assetGroup in sortedAssetGroups)
            {
                // Draw a horizontal division line at the beginning of the group.
                canvas.DrawLine(chartStartX, currentY, imageWidth - chartEndSpacing, currentY, divisionLinePaint);
                
                // Bars use the top part of the row, the sub-lines the part below it.
                float rowTop = currentY + 5;
                // With ROW_HEIGHT 115 and ratio 0.6, bars span from currentY + 5 to currentY + 64.
                float rowBottom = currentY + ROW_HEIGHT * BAR_AREA_RATIO - 5; // 5px padding at bottom
                
                float subLinesTop = rowBottom + SUB_LINE_MARGIN;
                float subLinesBottom = currentY + ROW_HEIGHT - SUB_LINE_MARGIN;
                float subAreaHeight = subLinesBottom - subLinesTop;
                // The factor is above 1, so this band is taller than the space between the bar
                // area and the row bottom, and subLineBandOffset comes out negative. Example:
                // rowBottom = currentY + 64 and subLinesBottom = currentY + 115 give subAreaHeight
                // 51, subLineBandHeight 81.6, subLineBandOffset -15.3, so the band starts 15.3px
                // above subLinesTop.
                float subLineBandHeight = subAreaHeight * SUB_LINE_SPACING_FACTOR;
                float subLineBandOffset = (subAreaHeight - subLineBandHeight) / 2;
                float subLineBandTop = subLinesTop + subLineBandOffset;
                int assetId = assetGroup.Key;
                // This must match GetSubLineIndex, which returns indexes 1 to 4 for asset 13 and 1
                // to 2 otherwise.
                int maxLines = (assetId == 13) ? 4 : 2;
                // Sub-lines are drawn only for assets that have at least one sub-event.
                bool hasSubEvents = subEventGroups.ContainsKey(assetId) && subEventGroups[assetId].Any();
                if (hasSubEvents)
                {
                    // Draw maxLines equidistant lines for the sub-events.
                    using (var subLinePaint = new SKPaint
                    {
                        Color = SKColors.Black,
                        StrokeWidth = 1,
                        IsAntialias = true,
                        Style = SKPaintStyle.Stroke
                    })
                    {
                        for (int i = 1; i <= maxLines; i++)
                        {
                            float ratio = (float)i / (maxLines + 1);
                            // Example with maxLines 2: the band top is currentY + 48.7 and its
                            // height is 81.6, so the lines fall at currentY + 85.9 and currentY +
                            // 113.1. With maxLines 4, the last line lands at currentY + 124,
                            // inside the row spacing.
                            float lineY = subLineBandTop + (ratio * subLineBandHeight) + SUB_LINE_OFFSET;
                            canvas.DrawLine(chartStartX, lineY, imageWidth - chartEndSpacing, lineY, subLinePaint);
                        }
                    }
                }
                
                // Draw the outer square
                float squareLeft = 10;
                // The square starts 20px below the row top and is 115px tall, so it reaches into
                // the 40px spacing below the row.
                float squareTop = currentY + 20;
                float squareRight = squareLeft + ASSET_SQUARE_SIZE;
                float squareBottom = squareTop + ASSET_SQUARE_SIZE;
                var squareRect = new SKRect(squareLeft, squareTop, squareRight, squareBottom);
                
                if (!assetColors.TryGetValue(assetGroup.Key, out var assetInfo))
                {
                    assetInfo = ($"Asset {assetGroup.Key}", SKColors.LightGray);
                }
                
                // Fill the square with the asset’s color
                using (var squareFillPaint = new SKPaint
                {
                    Color = assetInfo.color,
                    IsAntialias = true
                })
                {
                    canvas.DrawRect(squareRect, squareFillPaint);
                }
                
                // Draw a border around the square
                using (var squareBorderPaint = new SKPaint
                {
                    Color = SKColors.Gray,
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 1
                })
                {
                    canvas.DrawRect(squareRect, squareBorderPaint);
                }
                
                // Draw asset name centered in the square
                using var assetFont = new SKFont
                {
                    Size = 20,
                    Edging = SKFontEdging.SubpixelAntialias,
                    Typeface = SKTypeface.FromFamilyName("Roboto", SKFontStyle.Bold)
                };
                using (var assetPaint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
                {
                    float textWidth = assetFont.MeasureText(assetInfo.name, assetPaint);
                    var fontMetrics = assetFont.Metrics;
                    float textHeight = fontMetrics.Descent - fontMetrics.Ascent;
                    float textX = squareLeft + ((ASSET_SQUARE_SIZE - textWidth) / 2);
                    // The baseline is chosen so the text box, from ascent to descent, is centred
                    // vertically; textX centres the text horizontally.
                    float textY = squareTop + (ASSET_SQUARE_SIZE + textHeight) / 2 - fontMetrics.Descent;
                    canvas.DrawText(assetInfo.name, new SKPoint(textX, textY), assetFont, assetPaint);
                }
                
                // Draw the bar for each process in this group
                foreach (var process in assetGroup)
                {
                    // Clips the process to the window. Example: a process from 05:00 to 07:00 in a
                    // window starting 06:00 gives a bar from 06:00 to 07:00.
                    DateTime barStart = process.Start < _shiftStart ? _shiftStart : process.Start;
                    DateTime barEnd = process.End > _shiftEnd ? _shiftEnd : process.End;
                    // Processes that lie entirely outside the window, or have an end before their
                    // start, are skipped.
                    if (barEnd <= barStart)
                    {
                        continue;
                    }

                    float startFraction = (float)((barStart - _shiftStart).TotalSeconds / totalSpan.TotalSeconds);
                    float endFraction = (float)((barEnd - _shiftStart).TotalSeconds / totalSpan.TotalSeconds);
                    float barXStart = chartStartX + startFraction * (imageWidth - chartStartX - chartEndSpacing);
                    float barXEnd = chartStartX + endFraction * (imageWidth - chartStartX - chartEndSpacing);
                    // Also skips bars that the float mapping turns into zero width.
                    if (barXEnd <= barXStart) continue;

                    var bar = new SKRect(barXStart, rowTop, barXEnd, rowBottom);

                    // Determine bar color from HeatName.
                    SKColor barColor = SKColors.LightGray;
                    if (!string.IsNullOrEmpty(process.HeatName))
                    {
                        // Only the first character of HeatName picks the colour: '1' and '2' use
                        // the EAF 1 and EAF 2 colours, and anything else stays light gray.
                        switch (process.HeatName[0])
                        {
                            case '1':
                                barColor = SKColor.Parse("#dae8fc");
                                break;
                            case '2':
                                barColor = SKColor.Parse("#d5e8d4");
                                break;
                        }
                    }

                    // The unclipped times are compared, so only a side that was actually cut by
                    // the window gets square corners and no border.
                    bool openLeft = process.Start < _shiftStart;
                    bool openRight = process.End > _shiftEnd;
                    using var barPath = CreateRoundedRectPath(bar, 5, openLeft, openRight);

                    // Fill the bar with its color.
                    using (var pathPaint = new SKPaint { Color = barColor, IsAntialias = true })
                    {
                        canvas.DrawPath(barPath, pathPaint);
                    }

                    // Draw the border.
                    using (var strokePaint = new SKPaint 
                    { 
                        Color = SKColors.Gray, 
                        IsAntialias = true, 
                        Style = SKPaintStyle.Stroke, 
                        StrokeWidth = 2 
                    }) 
                    {
                        DrawBorder(canvas, barPath, bar, openLeft, openRight, strokePaint);
                    }

                    // Draw text inside the bar.
                    using var centerFont = new SKFont
                    {
                        Size = 16,
                        Edging = SKFontEdging.SubpixelAntialias,
                        Typeface = SKTypeface.FromFamilyName("Roboto", SKFontStyle.Bold)
                    };
                    using (var textPaint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
                    {
                        string primaryText = string.IsNullOrEmpty(process.HeatName) ? "unlinked" : process.HeatName;
                        // The centre label uses the 16pt bold font passed in, which makes fontSize
                        // unused here; the corner labels pass no font and get a new regular 14pt
                        // one per call.
                        DrawTextInsideBar(primaryText, bar, Corner.Center, canvas, skFont: centerFont, skPaint: textPaint, fontSize: 14);
                        if (bar.Width > MIN_BAR_WIDTH_FOR_CORNERS)
                        {
                            if (!string.IsNullOrEmpty(process.LadleName))
                                DrawTextInsideBar(process.LadleName, bar, Corner.TopLeft, canvas, fontSize: 14);
                            if (!string.IsNullOrEmpty(process.GradeName))
                                DrawTextInsideBar(process.GradeName, bar, Corner.TopRight, canvas, fontSize: 14);
                            // Corner times show the unclipped Start and End, so a bar cut off by
                            // the window still shows the process's real times.
                            string startText = process.Start.ToString("HH:mm");
                            DrawTextInsideBar(startText, bar, Corner.BottomLeft, canvas, fontSize: 14);
                            string endText = process.End.ToString("HH:mm");
                            DrawTextInsideBar(endText, bar, Corner.BottomRight, canvas, fontSize: 14);
                        }
                    }
                }

                // Render the sub‐events of this asset on their sub-lines.
                if (subEventGroups.TryGetValue(assetId, out var events))
                {
                    foreach (var subEvent in events)
                    {
                        // Determine which sub‐line this event belongs to.
                        int subLineIndex = GetSubLineIndex(subEvent.EventCode ?? "", assetId);
                        if (subLineIndex < 1)
                            continue; // event not rendered on a sub line
                        // Compute the y coordinate of this sub‐line.
                        float lineY = subLineBandTop + ((float)subLineIndex / (maxLines + 1)) * subLineBandHeight + SUB_LINE_OFFSET;
                        // The rectangle extends 4.5px above and below the line.
                        float rectHalf = SUB_EVENT_HEIGHT / 2f;
                        float rectTop = lineY - rectHalf;
                        float rectBottom = lineY + rectHalf;
                        DateTime subStart = subEvent.Start < _shiftStart ? _shiftStart : subEvent.Start;
                        DateTime subEnd = subEvent.End > _shiftEnd ? _shiftEnd : subEvent.End;
                        if (subEnd <= subStart) continue;
                        float subStartFraction = (float)((subStart - _shiftStart).TotalSeconds / totalSpan.TotalSeconds);
                        float subEndFraction = (float)((subEnd - _shiftStart).TotalSeconds / totalSpan.TotalSeconds);
                        float subXStart = chartStartX + subStartFraction * (imageWidth - chartStartX - chartEndSpacing);
                        float subXEnd = chartStartX + subEndFraction * (imageWidth - chartStartX - chartEndSpacing);
                        if (subXEnd <= subXStart) continue;
                        SKColor subColor = SKColors.LightGray;
                        if (!string.IsNullOrEmpty(subEvent.Color))
                        {
                            // A colour string that SKColor.Parse rejects is ignored, and the event
                            // keeps the light gray fill.
                            try { subColor = SKColor.Parse(subEvent.Color); } catch { }
                        }
                        // Use 3px radius if this sub‐event is special (e.g. its EventCode is "D").
                        float radius = (subEvent.EventCode == "D") ? 3f : 0f;
                        bool subOpenLeft = subEvent.Start < _shiftStart && subEvent.EventCode == "D";
                        bool subOpenRight = subEvent.End > _shiftEnd && subEvent.EventCode == "D";
                        var subRect = new SKRect(subXStart, rectTop, subXEnd, rectBottom);
                        using var subPath = CreateRoundedRectPath(subRect, radius, subOpenLeft, subOpenRight);
                        using (var subPaint = new SKPaint { Color = subColor, IsAntialias = true })
                        {
                            canvas.DrawPath(subPath, subPaint);
                            using (var subStrokePaint = new SKPaint { Color = SKColors.Gray, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                            {
                                DrawBorder(canvas, subPath, subRect, subOpenLeft, subOpenRight, subStrokePaint);
                            }
                        }
                    }
                }
                // Advance currentY by the ROW_HEIGHT plus extra spacing.
                currentY += ROW_HEIGHT + ROW_SPACING;
            }
            // Draw the final division line.
            canvas.DrawLine(chartStartX, currentY, imageWidth - chartEndSpacing, currentY, divisionLinePaint);
            
            // Encodes the finished bitmap as PNG and passes the bytes to QuestPDF as a single
            // image.
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                container.Image(data.ToArray());
            }
        }
    }
    /// <summary>
    /// Maps an event code to a 1-based sub-line index for the asset; -1 means the event is not
    /// drawn. Asset 13 takes "1", "2", "3" and "D"; every other asset takes "H" and "D".
    /// </summary>
    private static int GetSubLineIndex(string eventCode, int assetId)
    {
        if (assetId == 13)
        {
            switch (eventCode)
            {
                case "1": return 1;
                case "2": return 2;
                case "3": return 3;
                case "D": return 4;
                default: return -1;
            }
        }
        else
        {
            switch (eventCode)
            {
                case "H": return 1;
                case "D": return 2;
                default: return -1;
            }
        }
    }
    // Helper to create a rounded-rect path.
    private static SKPath CreateRoundedRectPath(SKRect rect, float radius, bool openLeft, bool openRight)
    {
        // An open side gets radius zero on both its top and bottom corners, so the shape looks cut
        // off there.
        float topLeft = (openLeft) ? 0 : radius;
        float topRight = (openRight) ? 0 : radius;
        float bottomRight = (openRight) ? 0 : radius;
        float bottomLeft = (openLeft) ? 0 : radius;
        var rrect = new SKRoundRect();
        // SkiaSharp reads the radii in the order upper-left, upper-right, lower-right, lower-left,
        // which matches the values above.
        rrect.SetRectRadii(rect, new SKPoint[] 
        {
            new SKPoint(topLeft, topLeft),
            new SKPoint(topRight, topRight),
            new SKPoint(bottomRight, bottomRight),
            new SKPoint(bottomLeft, bottomLeft)
        });
        var path = new SKPath();
        path.AddRoundRect(rrect, SKPathDirection.Clockwise);
        return path;
    }
    // With an open side, the stroke is clipped to a rect that is 2px narrower on that side, the
    // bar's stroke width, so the cut edge shows no border line. The clip is restored at the end.
    private static void DrawBorder(SKCanvas canvas, SKPath path, SKRect rect, bool openLeft, bool openRight, SKPaint strokePaint)
    {
        // Saves the canvas state now and restores it when disposed, so the clip never leaks into
        // later drawing.
        using var restoreClip = new SKAutoCanvasRestore(canvas);
        // With no open side, the whole stroke is drawn unclipped.
        if (openLeft || openRight)
        {
            // Shrink horizontally by the stroke width on the open sides.
            var clipRect = new SKRect(
                openLeft ? rect.Left + 2f : rect.Left,
                rect.Top,
                openRight ? rect.Right - 2f : rect.Right,
                rect.Bottom);

            // Clip the stroke so it stays inside the visible region.
            using var clipPath = new SKPath();
            clipPath.AddRect(clipRect);
            canvas.ClipPath(clipPath);
        }
        canvas.DrawPath(path, strokePaint);
    }
    /// <summary>
    /// Anchor positions for labels inside a bar.
    /// </summary>
    private enum Corner { TopLeft, TopRight, BottomLeft, BottomRight, Center }
    /// <summary>
    /// Places the text 5px in from the bar's edges for the corner anchors, or centres it. A font
    /// and paint are made only when none are passed, and fontSize applies only to that new font.
    /// </summary>
    private static void DrawTextInsideBar(string text, SKRect barRect, Corner corner, SKCanvas canvas, SKFont? skFont = null, SKPaint? skPaint = null, float fontSize = 14)
    {
        // If no font or paint is given, a new one is made for each call and disposed at its end.
        bool ownsFont = skFont == null, ownsPaint = skPaint == null;
        skFont ??= new SKFont { Size = fontSize, Edging = SKFontEdging.SubpixelAntialias, Typeface = SKTypeface.FromFamilyName("Roboto") };
        skPaint ??= new SKPaint { Color = SKColors.Black, IsAntialias = true };
        float textWidth = skFont.MeasureText(text, skPaint);
        var fontMetrics = skFont.Metrics;
        float textHeight = fontMetrics.Descent - fontMetrics.Ascent;
        float x = barRect.Left, y = barRect.Top;
        switch (corner)
        {
            case Corner.TopLeft:
                x = barRect.Left + 5;
                // Equals barRect.Top + 5 - Ascent, so the top of the text box sits 5px below the
                // bar's top edge.
                y = barRect.Top + 5 + (textHeight - fontMetrics.Descent);
                break;
            case Corner.TopRight:
                // Right-aligns the text, so its measured width ends 5px before the bar's right
                // edge.
                x = barRect.Right - 5 - textWidth;
                y = barRect.Top + 5 + (textHeight - fontMetrics.Descent);
                break;
            case Corner.BottomLeft:
                x = barRect.Left + 5;
                // Puts the bottom of the descent 5px above the bar's bottom edge.
                y = barRect.Bottom - 5 - fontMetrics.Descent;
                break;
            case Corner.BottomRight:
                x = barRect.Right - 5 - textWidth;
                y = barRect.Bottom - 5 - fontMetrics.Descent;
                break;
            case Corner.Center:
                x = barRect.Left + (barRect.Width - textWidth) / 2;
                // Same vertical centring as the asset label: the text box's midpoint meets the
                // bar's midpoint.
                y = barRect.Top + (barRect.Height + textHeight) / 2 - fontMetrics.Descent;
                break;
        }
        canvas.DrawText(text, x, y, skFont, skPaint);
        // Only the font and paint made in this call are disposed; ones passed in belong to the
        // caller.
        if (ownsFont) skFont.Dispose();
        if (ownsPaint) skPaint.Dispose();
    }
    /// <summary>
    /// Returns exactly three groups, for 11, 12 and 13 in that order. An id with no processes gets
    /// a group holding one ProcessData that has only AssetId set, and processes with any other id
    /// are dropped.
    /// </summary>
    private IEnumerable<IGrouping<int, ProcessData>> GetAllAssetGroups()
    {
        var allAssetIds = new[] { 11, 12, 13 };
        // GroupBy gives unique keys, so ToDictionary cannot throw on duplicates.
        var existingGroups = _processes
                .GroupBy(p => p.AssetId)
                .ToDictionary(g => g.Key, g => g);
        return allAssetIds.Select(assetId => 
            existingGroups.TryGetValue(assetId, out var group) 
                ? group 
                : new[] { new ProcessData { AssetId = assetId } }.GroupBy(p => p.AssetId).First()
        );
    }
    /// <summary>
    /// Groups all sub-events by AssetId, with any id included; Compose only looks up the ids of the
    /// three rows.
    /// </summary>
    private Dictionary<int, List<SubEventData>> GetAllAssetSubEvents()
    {
        return _subEvents
            .GroupBy(s => s.AssetId)
            .ToDictionary(
                g => g.Key,
                g => g.ToList()
            );
    }
}
