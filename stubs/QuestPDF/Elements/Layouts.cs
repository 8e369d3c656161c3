// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using SkiaSharp;

namespace QuestPDF.Elements;

// Items stacked top to bottom at their own heights, with spacing between them.
internal sealed class Column : Element
{
    public List<Element> Items { get; init; } = [];
    public float Spacing { get; set; }

    public override SKSize Measure(float width)
    {
        var sizes = Items.Select(item => item.Measure(width)).ToList();
        return new SKSize(
            sizes.Count == 0 ? 0 : sizes.Max(size => size.Width),
            sizes.Sum(size => size.Height) + Spacing * Math.Max(0, sizes.Count - 1));
    }

    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        var top = rect.Top;
        foreach (var item in Items)
        {
            var height = item.Measure(rect.Width).Height;
            item.Draw(canvas, new SKRect(rect.Left, top, rect.Right, top + height));
            top += height + Spacing;
        }
    }

    // Takes whole items while they fit, then as much of the next item as fits.
    public override (Element? Head, Element? Tail) Split(float width, float height, bool force)
    {
        if (Measure(width).Height <= height + Epsilon)
            return (this, null);

        var head = new List<Element>();
        var used = 0f;
        for (var i = 0; i < Items.Count; i++)
        {
            var top = head.Count == 0 ? 0 : used + Spacing;
            var itemHeight = Items[i].Measure(width).Height;
            if (top + itemHeight <= height + Epsilon)
            {
                head.Add(Items[i]);
                used = top + itemHeight;
                continue;
            }

            var (part, rest) = Items[i].Split(width, height - top, force && head.Count == 0);
            if (part != null)
                head.Add(part);
            var tail = Items.Skip(i + 1).ToList();
            if (rest != null)
                tail.Insert(0, rest);
            return (head.Count == 0 ? null : With(head), tail.Count == 0 ? null : With(tail));
        }
        return (this, null);
    }

    private Column With(List<Element> items) => new() { Items = items, Spacing = Spacing };
}

// A horizontal space shared out: constant items get their width, relative items share the
// rest by weight. Every item is drawn as tall as the row.
internal sealed class Row : Element
{
    public List<(bool Relative, float Size, Element Element)> Items { get; init; } = [];

    private float[] Widths(float width) => Share(Items.Select(item => (item.Relative, item.Size)).ToList(), width);

    // Constant sizes are kept; relative ones share what is left by weight. Tables size columns so too.
    public static float[] Share(List<(bool Relative, float Size)> sizes, float width)
    {
        var constant = sizes.Where(size => !size.Relative).Sum(size => size.Size);
        var weights = sizes.Where(size => size.Relative).Sum(size => size.Size);
        var free = Math.Max(0, width - constant);
        return sizes.Select(size => size.Relative ? free * size.Size / weights : size.Size).ToArray();
    }

    public override SKSize Measure(float width)
    {
        var widths = Widths(width);
        var height = Items.Select((item, i) => item.Element.Measure(widths[i]).Height).DefaultIfEmpty(0).Max();
        return new SKSize(Items.Any(item => item.Relative) ? width : widths.Sum(), height);
    }

    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        var widths = Widths(rect.Width);
        var left = rect.Left;
        for (var i = 0; i < Items.Count; i++)
        {
            Items[i].Element.Draw(canvas, SKRect.Create(left, rect.Top, widths[i], rect.Height));
            left += widths[i];
        }
    }

    // Splits every item at the same height; items already done leave an empty place.
    public override (Element? Head, Element? Tail) Split(float width, float height, bool force)
    {
        if (Measure(width).Height <= height + Epsilon)
            return (this, null);

        var widths = Widths(width);
        var parts = Items.Select((item, i) => item.Element.Split(widths[i], height, force)).ToList();
        if (parts.All(part => part.Head == null))
            return (null, this);
        if (parts.All(part => part.Tail == null))
            return (this, null);
        return (With(parts.Select(part => part.Head)), With(parts.Select(part => part.Tail)));
    }

    private Row With(IEnumerable<Element?> elements) =>
        new() { Items = Items.Zip(elements, (item, element) => item with { Element = element ?? new Column() }).ToList() };
}

// Cells laid out in rows of the column count. A row is as tall as its tallest cell and every
// cell is drawn that tall. Pages break between rows, and the header rows repeat.
internal sealed class Table : Element
{
    public List<(bool Relative, float Size)> Columns { get; init; } = [];
    public List<Element[]> HeaderRows { get; init; } = [];
    public List<Element[]> Rows { get; init; } = [];

    private float[] Widths(float width) => Row.Share(Columns, width);

    private static float RowHeight(Element[] row, float[] widths) =>
        row.Select((cell, i) => cell.Measure(widths[i]).Height).DefaultIfEmpty(0).Max();

    public override SKSize Measure(float width)
    {
        var widths = Widths(width);
        var height = HeaderRows.Concat(Rows).Sum(row => RowHeight(row, widths));
        return new SKSize(Columns.Any(column => column.Relative) ? width : widths.Sum(), height);
    }

    public override void Draw(SKCanvas canvas, SKRect rect)
    {
        var widths = Widths(rect.Width);
        var top = rect.Top;
        foreach (var row in HeaderRows.Concat(Rows))
        {
            var height = RowHeight(row, widths);
            var left = rect.Left;
            for (var i = 0; i < row.Length; i++)
            {
                row[i].Draw(canvas, SKRect.Create(left, top, widths[i], height));
                left += widths[i];
            }
            top += height;
        }
    }

    public override (Element? Head, Element? Tail) Split(float width, float height, bool force)
    {
        if (Measure(width).Height <= height + Epsilon)
            return (this, null);

        var widths = Widths(width);
        var used = HeaderRows.Sum(row => RowHeight(row, widths));
        var count = 0;
        while (count < Rows.Count && used + RowHeight(Rows[count], widths) <= height + Epsilon)
            used += RowHeight(Rows[count++], widths);
        if (count == 0 && force)
            count = 1;
        if (count == 0)
            return (null, this);
        return (With(Rows.Take(count)), With(Rows.Skip(count)));
    }

    private Table With(IEnumerable<Element[]> rows) => new() { Columns = Columns, HeaderRows = HeaderRows, Rows = rows.ToList() };
}
