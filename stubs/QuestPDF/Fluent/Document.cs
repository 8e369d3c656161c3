// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using QuestPDF.Elements;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent;

public sealed class Document : IDocument
{
    private readonly Action<DocumentContainer> _handler;

    private Document(Action<DocumentContainer> handler) => _handler = handler;

    public static Document Create(Action<DocumentContainer> handler) => new(handler);

    public void Compose(DocumentContainer container) => _handler(container);
}

public sealed class DocumentContainer
{
    internal List<PageDescriptor> Pages { get; } = [];

    public void Page(Action<PageDescriptor> handler)
    {
        var page = new PageDescriptor();
        handler(page);
        Pages.Add(page);
    }
}

public sealed class PageDescriptor
{
    private PageSize _size = PageSizes.A4;
    private float _margin;
    private string _color = Colors.White;
    private readonly Container _content;

    public PageDescriptor() => _content = new Container(this, null);

    internal TextStyle DefaultStyle { get; private set; } = TextStyle.Default;

    public void Size(PageSize size) => _size = size;

    public void Margin(float value, Unit unit = Unit.Point) => _margin = value.ToPoints(unit);

    public void PageColor(string color) => _color = color;

    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => DefaultStyle = handler(TextStyle.Default);

    public IContainer Content() => _content;

    // Draws the content over as many pages as it needs: each page takes the part that fits.
    internal void Render(SKDocument pdf)
    {
        var area = new SKRect(_margin, _margin, _size.Width - _margin, _size.Height - _margin);
        Element? rest = _content;
        while (rest != null)
        {
            var (head, tail) = rest.Split(area.Width, area.Height, force: true);
            var canvas = pdf.BeginPage(_size.Width, _size.Height);
            canvas.Clear(SKColor.Parse(_color));
            var height = head!.Measure(area.Width).Height;
            head.Draw(canvas, new SKRect(area.Left, area.Top, area.Right, area.Top + height));
            pdf.EndPage();
            rest = tail;
        }
    }
}

public static class GenerateExtensions
{
    public static void GeneratePdf(this IDocument document, Stream stream)
    {
        if (Settings.License == null)
            throw new InvalidOperationException(
                "No QuestPDF licence type is set: set QuestPDF.Settings.License before generating a document.");

        var container = new DocumentContainer();
        document.Compose(container);
        using (var pdf = SKDocument.CreatePdf(stream))
        {
            foreach (var page in container.Pages)
                page.Render(pdf);
            pdf.Close();
        }
        stream.Flush();
    }

    public static void GeneratePdf(this IDocument document, string filePath)
    {
        using var file = File.Create(filePath);
        document.GeneratePdf(file);
    }
}
