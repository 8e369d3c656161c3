// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using QuestPDF.Elements;
using SkiaSharp;

namespace QuestPDF.Fluent;

// Styles one span of text.
public class TextSpanDescriptor
{
    internal TextSpanDescriptor(SpanStyle style) => Style = style;

    internal SpanStyle Style { get; }
}

// A text block made by Text(string): its one span's style, and the block's alignment.
public sealed class TextBlockDescriptor : TextSpanDescriptor
{
    private readonly Text _text;

    internal TextBlockDescriptor(Text text, SpanStyle style) : base(style) => _text = text;

    public TextBlockDescriptor AlignLeft()
    {
        _text.Alignment = 0;
        return this;
    }

    public TextBlockDescriptor AlignCenter()
    {
        _text.Alignment = 0.5f;
        return this;
    }
}

// Builds a text block from spans, as given to Text(Action<TextDescriptor>).
public sealed class TextDescriptor
{
    private readonly Text _text;

    internal TextDescriptor(Text text) => _text = text;

    public TextSpanDescriptor Span(string? text)
    {
        var style = new SpanStyle();
        _text.Spans.Add(new TextSpan(text ?? "", style));
        return new TextSpanDescriptor(style);
    }
}

// Style setters that keep the descriptor's own type, so a chain on a text block stays a block.
public static class TextSpanDescriptorExtensions
{
    public static T FontSize<T>(this T descriptor, float value) where T : TextSpanDescriptor
    {
        descriptor.Style.Size = value;
        return descriptor;
    }

    public static T FontColor<T>(this T descriptor, string color) where T : TextSpanDescriptor
    {
        descriptor.Style.Color = color;
        return descriptor;
    }

    public static T FontFamily<T>(this T descriptor, string family) where T : TextSpanDescriptor
    {
        descriptor.Style.Family = family;
        return descriptor;
    }

    public static T Bold<T>(this T descriptor) where T : TextSpanDescriptor
    {
        descriptor.Style.Weight = SKFontStyleWeight.Bold;
        return descriptor;
    }

    public static T Medium<T>(this T descriptor) where T : TextSpanDescriptor
    {
        descriptor.Style.Weight = SKFontStyleWeight.Medium;
        return descriptor;
    }

    public static T Italic<T>(this T descriptor) where T : TextSpanDescriptor
    {
        descriptor.Style.Italic = true;
        return descriptor;
    }
}
