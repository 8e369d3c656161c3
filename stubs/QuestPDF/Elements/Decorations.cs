// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using SkiaSharp;

namespace QuestPDF.Elements;

internal sealed class Padding : Wrapper
{
    public float Left { get; set; }
    public float Top { get; set; }
    public float Right { get; set; }
    public float Bottom { get; set; }

    public override SKSize Measure(float width)
    {
        var size = Child.Measure(width - Left - Right);
        return new SKSize(size.Width + Left + Right, size.Height + Top + Bottom);
    }

    public override void Draw(SKCanvas canvas, SKRect rect) =>
        Child.Draw(canvas, new SKRect(rect.Left + Left, rect.Top + Top, rect.Right - Right, rect.Bottom - Bottom));

    public override (Element? Head, Element? Tail) Split(float width, float height, bool force) =>
        Measure(width).Height <= height + Epsilon
            ? (this, null)
            : SplitChild(width - Left - Right, height - Top - Bottom, force);
}

// Lines drawn inside the edges of the space, over the child.
internal sealed class Border : Wrapper
{
    public float Left { get; set; }
    public float Top { get; set; }
    public float Right { get; set; }
    public float Bottom { get; set; }
    public string Color { get; set; } = "#000000";

    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        Child.Draw(canvas, rect);
        using var paint = new SKPaint { Color = SKColor.Parse(Color), IsAntialias = true };
        if (Left > 0) canvas.DrawRect(rect.Left, rect.Top, Left, rect.Height, paint);
        if (Top > 0) canvas.DrawRect(rect.Left, rect.Top, rect.Width, Top, paint);
        if (Right > 0) canvas.DrawRect(rect.Right - Right, rect.Top, Right, rect.Height, paint);
        if (Bottom > 0) canvas.DrawRect(rect.Left, rect.Bottom - Bottom, rect.Width, Bottom, paint);
    }
}

internal sealed class Background(string color) : Wrapper
{
    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        using var paint = new SKPaint { Color = SKColor.Parse(color) };
        canvas.DrawRect(rect, paint);
        Child.Draw(canvas, rect);
    }
}

// Places the child at its own size: horizontally by a factor (0 left, 0.5 centre, 1 right)
// and/or vertically (0.5 middle); an unset direction keeps the whole space.
internal sealed class Align(float? horizontal, float? vertical) : Wrapper
{
    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        var size = Child.Measure(rect.Width);
        var width = horizontal == null ? rect.Width : Math.Min(size.Width, rect.Width);
        var height = vertical == null ? rect.Height : size.Height;
        var left = rect.Left + (rect.Width - width) * (horizontal ?? 0);
        var top = rect.Top + Math.Max(0, rect.Height - height) * (vertical ?? 0);
        Child.Draw(canvas, SKRect.Create(left, top, width, height));
    }
}

// Gives the child its own size instead of the space offered.
internal sealed class Shrink : Wrapper
{
    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        var size = Child.Measure(rect.Width);
        Child.Draw(canvas, SKRect.Create(rect.Left, rect.Top, Math.Min(size.Width, rect.Width), size.Height));
    }
}

internal sealed class FixedHeight(float height) : Wrapper
{
    public override SKSize Measure(float width) => new(Child.Measure(width).Width, height);

    public override void Draw(SKCanvas canvas, SKRect rect) =>
        Child.Draw(canvas, SKRect.Create(rect.Left, rect.Top, rect.Width, height));

    // A fixed height is never broken.
    public override (Element? Head, Element? Tail) Split(float width, float available, bool force) =>
        force || height <= available + Epsilon ? (this, null) : (null, this);
}

internal sealed class Line(float thickness) : Element
{
    public string Color { get; set; } = "#000000";

    public override SKSize Measure(float width) => new(width, thickness);

    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        using var paint = new SKPaint { Color = SKColor.Parse(Color), IsAntialias = true };
        canvas.DrawRect(rect.Left, rect.Top, rect.Width, thickness, paint);
    }
}

// An image fitted to the width, keeping its ratio.
internal sealed class Image(SKImage image) : Element
{
    public override SKSize Measure(float width) => new(width, width * image.Height / image.Width);

    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        var size = Measure(rect.Width);
        using var paint = new SKPaint { IsAntialias = true };
        canvas.DrawImage(image, SKRect.Create(rect.Left, rect.Top, size.Width, size.Height),
            new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear), paint);
    }
}
