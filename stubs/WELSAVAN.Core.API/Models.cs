// Replacement for the WELSAVAN Core API's request and response models, which can't be had here.
namespace WELSAVAN.Core.API.Models;

/// <summary>
/// A stored procedure call: Method is the procedure's name ("DATABASE.Procedure").
/// </summary>
public class ExecuteRequest
{
    public string Method { get; set; } = "";
    public List<Parameter> Parameters { get; set; } = new();
}

public class Parameter
{
    public string Name { get; set; } = "";
    public object? Value { get; set; }
}

/// <summary>
/// Every result set of the call, in order.
/// </summary>
public class ExecuteResponse
{
    public List<ResultTable> Tables { get; set; } = new();
}

/// <summary>
/// One result set: each row maps a column name to its value (null for SQL NULL).
/// </summary>
public class ResultTable
{
    public List<Dictionary<string, object>> Rows { get; set; } = new();
}
