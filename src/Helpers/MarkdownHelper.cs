/*
 * Renders a markdown string into a QuestPDF text block as one flat run of styled spans.
 * RenderMarkdown parses the text with Markdig and passes the document to RenderBlocks.
 * RenderBlocks walks the blocks in order and ends each paragraph, heading, list item or leaf with
 * a newline span. It hands inline content to RenderInlines, which turns literals, emphasis, code
 * and links into spans. Every span is appended to the same TextDescriptor in document order, so
 * nesting is flattened into a single sequence.
 */
using Markdig.Syntax.Inlines;
using QuestPDF.Fluent;

namespace WELSAVAN.Sample.Helpers;

public static class MarkdownHelper
{
    public static void RenderMarkdown(this TextDescriptor text, string markdown, string color = "#000000", int fontSize = 7)
    {

        // Null, empty or whitespace-only input skips parsing but still emits one empty span at the
        // requested size and color.
        if (string.IsNullOrWhiteSpace(markdown))
        {
            text.Span("").FontSize(fontSize).FontColor(color);
            return;
        }

        var document = Markdig.Markdown.Parse(markdown);

        RenderBlocks(text, document, color, fontSize);
    }

    private static void RenderBlocks(TextDescriptor text, Markdig.Syntax.ContainerBlock blocks, string color, int fontSize)
    {
        foreach (var block in blocks)
        {
            switch (block)
            {
                case Markdig.Syntax.ParagraphBlock paragraph:
                    RenderInlines(text, paragraph.Inline, color, fontSize);
                    text.Span("\n").FontSize(fontSize);
                    break;

                case Markdig.Syntax.HeadingBlock heading:
                    // Headings grow as their level drops: with the default fontSize 7, a level-1
                    // heading renders at 13 and a level-6 heading at 8, while the trailing newline
                    // keeps the base size.
                    var adjustedFontSize = fontSize + (7 - heading.Level);
                    RenderInlines(text, heading.Inline, color, adjustedFontSize);
                    text.Span("\n").FontSize(fontSize);
                    break;

                case Markdig.Syntax.ListBlock list:
                    // Every item gets the same bullet whether the list is ordered or not, and only
                    // paragraph children of an item are written, so other blocks inside an item
                    // produce no spans.
                    foreach (var item in list)
                    {
                        if (item is Markdig.Syntax.ListItemBlock listItem)
                        {
                            text.Span("• ").FontSize(fontSize).FontColor(color);

                            foreach (var subBlock in listItem)
                            {
                                if (subBlock is Markdig.Syntax.ParagraphBlock paragraph)
                                {
                                    RenderInlines(text, paragraph.Inline, color, fontSize);
                                }
                            }
                            text.Span("\n").FontSize(fontSize);
                        }
                    }
                    break;

                default:
                    // Any other leaf block (code block, thematic break) is written as its source
                    // lines, and any other container (quote) renders the blocks it holds.
                    if (block is Markdig.Syntax.LeafBlock leaf)
                    {
                        text.Span(leaf.Lines.ToString()).FontSize(fontSize).FontColor(color);
                        text.Span("\n").FontSize(fontSize);
                    }
                    else if (block is Markdig.Syntax.ContainerBlock container)
                        RenderBlocks(text, container, color, fontSize);
                    break;
            }
        }
    }

    private static void RenderInlines(TextDescriptor text, Markdig.Syntax.Inlines.ContainerInline inline, string color, int fontSize)
    {
        // A null inline container produces no spans.
        if (inline == null) return;

        foreach (var item in inline)
        {
            // Inline kinds without a matching case produce no output.
            switch (item)
            {
                case LiteralInline literal:
                    text.Span(literal.Content.ToString()).FontSize(fontSize).FontColor(color);
                    break;

                // Only direct literal children of an emphasis are written; a delimiter count of 2
                // (as in **text**) makes them bold, 1 makes them italic, and any other count
                // leaves them plain.
                case EmphasisInline emphasis:
                    foreach (var child in emphasis)
                    {
                        if (child is LiteralInline innerLiteral)
                        {
                            var span = text.Span(innerLiteral.Content.ToString()).FontSize(fontSize).FontColor(color);
                            if (emphasis.DelimiterCount == 2)
                                span.Bold();
                            else if (emphasis.DelimiterCount == 1)
                                span.Italic();
                        }
                    }
                    break;

                case CodeInline codeInline:
                    // Inline code keeps the caller's size and color but switches to Courier.
                    text.Span(codeInline.Content).FontFamily("Courier").FontSize(fontSize).FontColor(color);
                    break;

                case LinkInline linkInline:
                    // A link renders its child inlines in fixed blue through the same method, and
                    // its target address is not written.
                    RenderInlines(text, linkInline, "#0000FF", fontSize);
                    break;

                // Markdig uses this inline for both soft and hard breaks, so each one becomes a
                // newline span.
                case LineBreakInline:
                    text.Span("\n").FontSize(fontSize);
                    break;
            }
        }
    }
}
