// Stand-in for the document service: FAQ, licence agreement and privacy statement as small PDFs, by language.
using System.Text.RegularExpressions;

namespace CrsServices.Hosts;

/// <summary>
/// The document service: the FAQ, the licence agreement and the privacy statement as small PDFs, by language, at the
/// paths FennozoDocHelperFunctions asks for under the document service's address (DrasaZo: GET, size from
/// Content-Length, byte ranges): crs-documents/faq/{lang}/faq_{lang}.pdf,
/// crs-documents/license_agreements/{lang}/license_agreement_{lang}.pdf and
/// crs-documents/Privacy_Policy/{lang}/Solmevel_Privacy_Policy_{lang}.pdf ({lang}: the three-letter language, e.g. enu).
/// The FAQ has 2 pages, the licence agreement 3, the privacy statement 1.
/// </summary>
public static partial class DocumentHost
{
    private static readonly Dictionary<string, (string File, string Title, int Pages)> Documents = new()
    {
        ["faq"] = ("faq", "Frequently asked questions", 2),
        ["license_agreements"] = ("license_agreement", "Licence agreement", 3),
        ["Privacy_Policy"] = ("Solmevel_Privacy_Policy", "Privacy statement", 1),
    };

    [GeneratedRegex("^crs-documents/(?<folder>[A-Za-z_]+)/(?<lang>[a-z]{3})/(?<file>[A-Za-z_]+)_(?<filelang>[a-z]{3})\\.pdf$")]
    private static partial Regex DocumentPath();

    public static void MapDocumentHost(this WebApplication app)
    {
        app.MapGet($"/{ServiceHosts.Document}/{{**path}}", (string path) =>
        {
            var match = DocumentPath().Match((path ?? string.Empty).TrimStart('/'));
            if (!match.Success
                || !Documents.TryGetValue(match.Groups["folder"].Value, out var document)
                || document.File != match.Groups["file"].Value
                || match.Groups["lang"].Value != match.Groups["filelang"].Value)
            {
                return Results.NotFound();
            }

            string language = match.Groups["lang"].Value;
            byte[] pdf = TinyPdf.Create(Enumerable.Range(1, document.Pages)
                .Select(page => $"{document.Title} ({language}), page {page} of {document.Pages}").ToList());
            return Results.File(pdf, "application/pdf", enableRangeProcessing: true);
        });
    }
}
