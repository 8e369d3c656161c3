// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements;

// A piece of layout: it measures itself for a width, draws into a rectangle, and splits
// itself where a page ends.
internal abstract class Element
{
    // Tolerance for comparing measured sizes against available space.
    public const float Epsilon = 0.01f;

    // The size the element takes when offered this width.
    public abstract SKSize Measure(float width);

    public abstract void Draw(SKCanvas canvas, SKRect rect);

    // The part that fits in the height and the rest (null when empty). With force the first
    // part is never null, so every page makes progress; an element that cannot be broken
    // is then taken whole, even if it is taller than the height.
    public virtual (Element? Head, Element? Tail) Split(float width, float height, bool force) =>
        force || Measure(width).Height <= height + Epsilon ? (this, null) : (null, this);
}

// The slot behind an IContainer. It remembers the page (for the default text style) and the
// element that owns it (so BorderColor can reach the border it follows).
internal sealed class Container(PageDescriptor page, Element? owner) : Element, IContainer
{
    public PageDescriptor Page { get; } = page;
    public Element? Owner { get; } = owner;
    public Element? Child { get; set; }

    // Puts the element in this slot and returns it.
    public T Fill<T>(T element) where T : Element
    {
        Child = element;
        return element;
    }

    // A new slot owned by the given element.
    public Container Slot(Element owner) => new(Page, owner);

    public override SKSize Measure(float width) => Child?.Measure(width) ?? SKSize.Empty;

    public override void Draw(SKCanvas canvas, SKRect rect) => Child?.Draw(canvas, rect);

    public override (Element? Head, Element? Tail) Split(float width, float height, bool force) =>
        Child == null ? (this, null) : Child.Split(width, height, force);
}

// An element with one child that it decorates. A split child gives two decorated parts.
internal abstract class Wrapper : Element
{
    public Element Child { get; set; } = null!;

    public override SKSize Measure(float width) => Child.Measure(width);

    public override void Draw(SKCanvas canvas, SKRect rect) => Child.Draw(canvas, rect);

    public override (Element? Head, Element? Tail) Split(float width, float height, bool force) =>
        SplitChild(width, height, force);

    protected (Element? Head, Element? Tail) SplitChild(float width, float height, bool force)
    {
        var (head, tail) = Child.Split(width, height, force);
        return (head == null ? null : With(head), tail == null ? null : With(tail));
    }

    private Wrapper With(Element child)
    {
        var copy = (Wrapper)MemberwiseClone();
        copy.Child = child;
        return copy;
    }
}
