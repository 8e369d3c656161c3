// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure;

public enum LicenseType
{
    Community
}

public enum Unit
{
    Point,
    Millimetre
}

// A slot in the layout that receives exactly one child; the fluent extension methods fill it.
public interface IContainer
{
}

public interface IComponent
{
    void Compose(IContainer container);
}

public interface IDocument
{
    void Compose(DocumentContainer container);
}

// The page's default text style; spans fall back to it for what they do not set.
public sealed class TextStyle
{
    internal static readonly TextStyle Default = new();

    internal float? Size { get; private init; }

    public TextStyle FontSize(float value) => new() { Size = value };
}

internal static class UnitExtensions
{
    public static float ToPoints(this float value, Unit unit) =>
        unit == Unit.Millimetre ? value * 72f / 25.4f : value;
}
