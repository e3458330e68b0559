/*
 * Copies text to and reads text from the WPF system clipboard. The base-class logger is the only
 * state.
 */
namespace com.fennozo.CRS.Windows.Services
{
    #region using Directives

    using System.Windows;
    using Microsoft.Extensions.Logging;
    #endregion

    public class CopyStringToClipboardBusinessService : BusinessService, IClipboardBusinessService
    {
        #region Constructors

        public CopyStringToClipboardBusinessService(ILogger<CopyStringToClipboardBusinessService> logger)
            : base(logger)
        {
        }

        #endregion
        #region Public Methods
        public void Copy(string textToCopy)
        {
            // WPF clipboard calls need an STA thread, so Copy and Paste must be called from the UI
            // thread or another STA thread.
            Clipboard.SetDataObject(textToCopy);
        }

        public string? Paste()
        {
            return Clipboard.GetText();
        }
        #endregion
    }
}
