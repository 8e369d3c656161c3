// A replacement for QuestPDF written for this project, that draws with SkiaSharp.
using QuestPDF.Infrastructure;

namespace QuestPDF;

public static class Settings
{
    // Documents can only be generated once the application has chosen a licence type.
    public static LicenseType? License { get; set; }
}
