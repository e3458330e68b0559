/*
 * Base class for dialog services; it only stores the injected logger for subclasses to use.
 */
using com.fennozo.CRS.Windows.Services.Dialog.Interface;

using Microsoft.Extensions.Logging;


namespace com.fennozo.CRS.Windows.Services.Dialog;

public class DialogService : IDialogService
{
    public DialogService(ILogger<IDialogService> logger)
    {
        this.ALogger = logger;
    }

    public ILogger<IDialogService> ALogger { get; }
}
