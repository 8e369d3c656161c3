using WELSAVAN.Core.API.Services;
using WELSAVAN.Sample.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers();
builder.Services.AddSingleton<IExecutionService>(
    new ExecutionService(builder.Configuration.GetConnectionString("DORVATOR")!));
builder.Services.AddScoped<IShiftReportService, ShiftReportService>();

QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;

var app = builder.Build();
app.MapControllers();
app.Run();

public partial class Program { }
