// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using System.Collections.Concurrent;
using QuestPDF.Fluent;
using SkiaSharp;

namespace QuestPDF.Elements;

// What a span sets itself; anything left null comes from the page's default text style.
internal sealed class SpanStyle
{
    public float? Size { get; set; }
    public string? Color { get; set; }
    public string? Family { get; set; }
    public SKFontStyleWeight Weight { get; set; } = SKFontStyleWeight.Normal;
    public bool Italic { get; set; }
}

internal sealed record TextSpan(string Text, SpanStyle Style);

// A paragraph of styled spans, wrapped at word boundaries and broken at "\n".
internal sealed class Text(PageDescriptor page) : Element
{
    private const float DefaultSize = 12;
    private static readonly ConcurrentDictionary<(string?, SKFontStyleWeight, bool, float), SKFont> Fonts = new();

    private (float Width, List<Line> Lines)? _layout;

    public List<TextSpan> Spans { get; } = [];

    // Where each line sits across the width: 0 left, 0.5 centre.
    public float Alignment { get; set; }

    public override SKSize Measure(float width)
    {
        var lines = Layout(width);
        return new SKSize(lines.Select(line => line.Width).DefaultIfEmpty(0).Max(), lines.Sum(line => line.Height));
    }

    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        var top = rect.Top;
        foreach (var line in Layout(rect.Width))
        {
            var left = rect.Left + (rect.Width - line.Width) * Alignment;
            foreach (var piece in line.Pieces)
            {
                using var paint = new SKPaint { Color = piece.Color, IsAntialias = true };
                canvas.DrawText(piece.Text, left + piece.X, top + line.Ascent, piece.Font, paint);
            }
            top += line.Height;
        }
    }

    private List<Line> Layout(float width)
    {
        if (_layout is { } cached && cached.Width == width)
            return cached.Lines;

        var lines = new List<Line>();
        var line = new Line();
        var word = new List<(string Text, SKFont Font, SKColor Color)>();
        SKFont? lastFont = null;

        void NewLine(bool wrapped)
        {
            line.Close(lastFont!);
            lines.Add(line);
            line = new Line { Wrapped = wrapped };
        }

        void PlaceWord()
        {
            if (word.Count == 0)
                return;
            var wordWidth = word.Sum(piece => piece.Font.MeasureText(piece.Text));
            if (line.HasWord && line.X + wordWidth > width + Epsilon)
                NewLine(wrapped: true);
            foreach (var (text, font, color) in word)
            {
                // A word longer than a whole line is broken between characters.
                var rest = text;
                while (rest.Length > 0)
                {
                    var count = line.X + font.MeasureText(rest) <= width + Epsilon
                        ? rest.Length
                        : font.BreakText(rest, width - line.X);
                    if (count == 0 && line.HasWord)
                    {
                        NewLine(wrapped: true);
                        continue;
                    }
                    count = Math.Max(count, 1);
                    line.Add(rest[..count], font, color, isWord: true);
                    rest = rest[count..];
                }
            }
            word.Clear();
        }

        foreach (var span in Spans)
        {
            var (font, color) = Resolve(span.Style);
            lastFont = font;
            var text = span.Text.Replace("\r", "");
            for (var start = 0; start < text.Length;)
            {
                var end = start + 1;
                if (text[start] == '\n')
                {
                    PlaceWord();
                    line.Fit(font);
                    NewLine(wrapped: false);
                }
                else if (char.IsWhiteSpace(text[start]))
                {
                    while (end < text.Length && text[end] != '\n' && char.IsWhiteSpace(text[end]))
                        end++;
                    PlaceWord();
                    // Spaces where a wrapped line begins are dropped.
                    if (!line.Wrapped || line.HasWord)
                        line.Add(text[start..end], font, color, isWord: false);
                }
                else
                {
                    // Word pieces gather until a space or break, so a word can change style.
                    while (end < text.Length && !char.IsWhiteSpace(text[end]))
                        end++;
                    word.Add((text[start..end], font, color));
                }
                start = end;
            }
        }
        PlaceWord();
        if (lastFont != null)
            NewLine(wrapped: false);

        _layout = (width, lines);
        return lines;
    }

    private (SKFont Font, SKColor Color) Resolve(SpanStyle style)
    {
        var size = style.Size ?? page.DefaultStyle.Size ?? DefaultSize;
        var font = Fonts.GetOrAdd((style.Family, style.Weight, style.Italic, size), key =>
        {
            var (family, weight, italic, fontSize) = key;
            var fontStyle = new SKFontStyle(weight, SKFontStyleWidth.Normal, italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
            // A family that is not installed falls back to the default face, or to the
            // monospace one for names such as Courier.
            var typeface = SKFontManager.Default.MatchFamily(family, fontStyle)
                ?? SKFontManager.Default.MatchFamily(IsMonospace(family) ? "monospace" : null, fontStyle)
                ?? SKTypeface.Default;
            return new SKFont(typeface, fontSize);
        });
        return (font, SKColor.Parse(style.Color ?? "#000000"));
    }

    private static bool IsMonospace(string? family) =>
        family != null && (family.Contains("Courier", StringComparison.OrdinalIgnoreCase)
            || family.Contains("Mono", StringComparison.OrdinalIgnoreCase));

    private sealed record Piece(string Text, SKFont Font, SKColor Color, float X, float Width);

    private sealed class Line
    {
        public List<Piece> Pieces { get; } = [];
        public bool Wrapped { get; init; }
        public bool HasWord { get; private set; }
        public float X { get; private set; }
        public float Ascent { get; private set; }
        public float Height { get; private set; }
        public float Width { get; private set; }

        // Adds text at the end; text in the same style as the piece before joins it.
        public void Add(string text, SKFont font, SKColor color, bool isWord)
        {
            var width = font.MeasureText(text);
            var last = Pieces.Count > 0 ? Pieces[^1] : null;
            if (last != null && last.Font == font && last.Color == color)
                Pieces[^1] = last with { Text = last.Text + text, Width = last.Width + width };
            else
                Pieces.Add(new Piece(text, font, color, X, width));
            X += width;
            HasWord |= isWord;
            Fit(font);
        }

        // Makes the line tall enough for the font.
        public void Fit(SKFont font)
        {
            var metrics = font.Metrics;
            var descent = Height - Ascent;
            Ascent = Math.Max(Ascent, -metrics.Ascent);
            Height = Ascent + Math.Max(descent, metrics.Descent + metrics.Leading);
        }

        // Drops trailing spaces; an empty line still takes the height of the last font.
        public void Close(SKFont font)
        {
            while (Pieces.Count > 0 && string.IsNullOrWhiteSpace(Pieces[^1].Text))
                Pieces.RemoveAt(Pieces.Count - 1);
            if (Pieces.Count > 0)
            {
                var last = Pieces[^1];
                var text = last.Text.TrimEnd();
                Pieces[^1] = last with { Text = text, Width = last.Font.MeasureText(text) };
                Width = Pieces[^1].X + Pieces[^1].Width;
            }
            if (Height == 0)
                Fit(font);
        }
    }
}
