// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class ColumnDescriptor
{
    private readonly Container _container;
    private readonly Column _column;

    internal ColumnDescriptor(Container container, Column column)
    {
        _container = container;
        _column = column;
    }

    public void Spacing(float value) => _column.Spacing = value;

    public IContainer Item()
    {
        var item = _container.Slot(_column);
        _column.Items.Add(item);
        return item;
    }
}

public sealed class RowDescriptor
{
    private readonly Container _container;
    private readonly Row _row;

    internal RowDescriptor(Container container, Row row)
    {
        _container = container;
        _row = row;
    }

    public IContainer RelativeItem(float size = 1) => Add(true, size);

    public IContainer ConstantItem(float size) => Add(false, size);

    private Container Add(bool relative, float size)
    {
        var item = _container.Slot(_row);
        _row.Items.Add((relative, size, item));
        return item;
    }
}

public sealed class TableColumnsDefinitionDescriptor
{
    internal List<(bool Relative, float Size)> Columns { get; } = [];

    public void ConstantColumn(float width) => Columns.Add((false, width));

    public void RelativeColumn(float size = 1) => Columns.Add((true, size));
}

// Collects cells in order; the table places them left to right in rows of its column count.
public sealed class TableCellDescriptor
{
    private readonly Container _container;
    private readonly Table _table;

    internal TableCellDescriptor(Container container, Table table)
    {
        _container = container;
        _table = table;
    }

    internal List<Element> Cells { get; } = [];

    public IContainer Cell()
    {
        var cell = _container.Slot(_table);
        Cells.Add(cell);
        return cell;
    }
}

public sealed class TableDescriptor
{
    private readonly Table _table;
    private readonly TableCellDescriptor _header;
    private readonly TableCellDescriptor _body;

    internal TableDescriptor(Container container, Table table)
    {
        _table = table;
        _header = new TableCellDescriptor(container, table);
        _body = new TableCellDescriptor(container, table);
    }

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
    {
        var columns = new TableColumnsDefinitionDescriptor();
        handler(columns);
        _table.Columns.AddRange(columns.Columns);
    }

    public void Header(Action<TableCellDescriptor> handler) => handler(_header);

    public IContainer Cell() => _body.Cell();

    // Puts the collected cells into rows once the table is described.
    internal void Build()
    {
        var count = Math.Max(1, _table.Columns.Count);
        _table.HeaderRows.AddRange(_header.Cells.Chunk(count));
        _table.Rows.AddRange(_body.Cells.Chunk(count));
    }
}
