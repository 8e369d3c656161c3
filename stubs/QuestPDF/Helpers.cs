// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
namespace QuestPDF.Helpers;

// A page size in points.
public sealed class PageSize(float width, float height)
{
    public float Width { get; } = width;
    public float Height { get; } = height;

    public PageSize Landscape() => new(Math.Max(Width, Height), Math.Min(Width, Height));
}

public static class PageSizes
{
    public static PageSize A4 => new(595.28f, 841.89f);
}

public static class Colors
{
    public const string White = "#FFFFFF";
    public const string Black = "#000000";

    public static class Grey
    {
        public const string Medium = "#9E9E9E";
    }
}
