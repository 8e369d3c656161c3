// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using QuestPDF.Elements;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent;

// Sets the colour of the line made by LineHorizontal.
public sealed class LineDescriptor
{
    private readonly Line _line;

    internal LineDescriptor(Line line) => _line = line;

    public LineDescriptor LineColor(string color)
    {
        _line.Color = color;
        return this;
    }
}

public static class ContainerExtensions
{
    // Puts the decoration in the container and returns the slot inside it.
    private static IContainer Wrap(this IContainer container, Wrapper wrapper)
    {
        var slot = ((Container)container).Slot(wrapper);
        wrapper.Child = slot;
        ((Container)container).Fill(wrapper);
        return slot;
    }

    public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);

    public static void Component(this IContainer container, IComponent component) => component.Compose(container);

    public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
    {
        var slot = (Container)container;
        handler(new ColumnDescriptor(slot, slot.Fill(new Column())));
    }

    public static void Row(this IContainer container, Action<RowDescriptor> handler)
    {
        var slot = (Container)container;
        handler(new RowDescriptor(slot, slot.Fill(new Row())));
    }

    public static void Table(this IContainer container, Action<TableDescriptor> handler)
    {
        var slot = (Container)container;
        var table = new TableDescriptor(slot, slot.Fill(new Table()));
        handler(table);
        table.Build();
    }

    // A null string draws nothing.
    public static TextBlockDescriptor Text(this IContainer container, string? text)
    {
        var slot = (Container)container;
        var element = slot.Fill(new Text(slot.Page));
        var style = new SpanStyle();
        if (text != null)
            element.Spans.Add(new TextSpan(text, style));
        return new TextBlockDescriptor(element, style);
    }

    public static void Text(this IContainer container, Action<TextDescriptor> handler)
    {
        var slot = (Container)container;
        handler(new TextDescriptor(slot.Fill(new Text(slot.Page))));
    }

    public static void Image(this IContainer container, byte[] imageData) =>
        ((Container)container).Fill(new Image(SKImage.FromEncodedData(imageData)));

    public static LineDescriptor LineHorizontal(this IContainer container, float thickness) =>
        new(((Container)container).Fill(new Line(thickness)));

    public static IContainer Padding(this IContainer container, float value, Unit unit = Unit.Point)
    {
        var points = value.ToPoints(unit);
        return container.Wrap(new Padding { Left = points, Top = points, Right = points, Bottom = points });
    }

    public static IContainer PaddingVertical(this IContainer container, float value) =>
        container.Wrap(new Padding { Top = value, Bottom = value });

    public static IContainer PaddingLeft(this IContainer container, float value) =>
        container.Wrap(new Padding { Left = value });

    public static IContainer PaddingRight(this IContainer container, float value) =>
        container.Wrap(new Padding { Right = value });

    public static IContainer Border(this IContainer container, float value, Unit unit = Unit.Point)
    {
        var points = value.ToPoints(unit);
        return container.Wrap(new Border { Left = points, Top = points, Right = points, Bottom = points });
    }

    public static IContainer BorderBottom(this IContainer container, float value, Unit unit = Unit.Point) =>
        container.Wrap(new Border { Bottom = value.ToPoints(unit) });

    // Colours the border that this container comes from.
    public static IContainer BorderColor(this IContainer container, string color)
    {
        // This stub only colours a Border added just before by Border or BorderBottom, and on any
        // other container it changes nothing. QuestPDF's BorderColor instead adds a new border
        // when the container has none.
        if (((Container)container).Owner is Border border)
            border.Color = color;
        return container;
    }

    public static IContainer Background(this IContainer container, string color) =>
        container.Wrap(new Background(color));

    public static IContainer AlignLeft(this IContainer container) => container.Wrap(new Align(0, null));

    public static IContainer AlignCenter(this IContainer container) => container.Wrap(new Align(0.5f, null));

    public static IContainer AlignRight(this IContainer container) => container.Wrap(new Align(1, null));

    public static IContainer AlignMiddle(this IContainer container) => container.Wrap(new Align(null, 0.5f));

    public static IContainer Shrink(this IContainer container) => container.Wrap(new Shrink());

    public static IContainer Height(this IContainer container, float value, Unit unit = Unit.Point) =>
        container.Wrap(new FixedHeight(value.ToPoints(unit)));
}
