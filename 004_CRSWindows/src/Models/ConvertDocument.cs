/*
 * Keeps document pages in memory as bitmaps keyed by page number. Each public method wraps any
 * failure in a CRSException carrying its own numeric code from the private Errors enum, so callers
 * can tell which operation failed.
 */
using System.Windows.Media.Imaging;

using com.fennozo.CRS.Windows.Models.Exceptions;

namespace com.fennozo.CRS.Windows.Models;

public class ConvertDocument
{
    private enum Errors
    {
        ADDPAGETODOCUMENT_GENERAL_EXCEPTION = 43501,
        GETDOCUMENTPAGE_GENERAL_EXCEPTION = 43502,
        CLEAR_GENERAL_EXCEPTION = 43503,
        COUNT_GENERAL_EXCEPTION = 43504
    }

    private IDictionary<int, BitmapImage> _documentPages;

    public ConvertDocument()
    {
        _documentPages = new Dictionary<int, BitmapImage>();
    }

    /// <summary>
    /// Keys must be unique: adding an existing page number throws, which surfaces as code 43501
    /// rather than replacing the page.
    /// </summary>
    public void AddPageToDocument(int key, BitmapImage value)
    {
        try
        {
            _documentPages.Add(key, value);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.ADDPAGETODOCUMENT_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Returns null for an absent page instead of throwing; for example, asking for page 3 when
    /// only keys 1 and 2 exist gives null.
    /// </summary>
    public BitmapImage? GetDocumentPage(int pageNumber)
    {
        try
        {
            return _documentPages.ContainsKey(pageNumber) ? _documentPages[pageNumber] : null;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETDOCUMENTPAGE_GENERAL_EXCEPTION, ex);
        }
    }

    public void Clear()
    {
        try
        {
            _documentPages?.Clear();
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.CLEAR_GENERAL_EXCEPTION, ex);
        }
    }

    public int Count()
    {
        try
        {
            return _documentPages.Count();
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.COUNT_GENERAL_EXCEPTION, ex);
        }
    }
}
