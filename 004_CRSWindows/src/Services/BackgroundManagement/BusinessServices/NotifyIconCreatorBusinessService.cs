/*
 * Builds the system-tray icon for the application from a settings object and wires one
 * context-menu entry for quitting. Execute hands the settings to createNotifyIcon, which creates a
 * fresh NotifyIcon in the shared field. It then sets the balloon text, hover text, the image from
 * an embedded resource and the menu, in that order, and each setter writes into that field.
 * Invalid input and resource failures are rethrown as a CRSException carrying one of the codes in
 * Errors. When a background online update is running, the quit entry asks for confirmation and
 * saves the cancellation before the application shuts down.
 */
namespace com.fennozo.CRS.Windows.Services.BackgroundManagement.BusinessServices;

using com.fennozo.CRS.Windows.Models;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.BackgroundManagement.Models;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using Drawing = System.Drawing;
using global::CRS.Fennozo.Resources.Windows;


/// <summary>
/// Notify icon business service.
/// </summary>
public class NotifyIconCreatorBusinessService : BusinessService, INotifyIconCreatorBusinessService
{

    /// <summary>
    /// Read and written only by the quit menu entry to check and record the background update
    /// state.
    /// </summary>
    private readonly ICRSSchedulerInfoService _schedulerInfoService;

    /// <summary>
    /// Replaced on every Execute call; the setters below always write to the icon created last.
    /// </summary>
    private NotifyIcon _notifyIcon;

    /// <summary>
    /// Notify icon business service.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="schedulerInfoService">Scheduler info service.</param>
    public NotifyIconCreatorBusinessService(ILogger<NotifyIconCreatorBusinessService> logger, ICRSSchedulerInfoService schedulerInfoService) : base(logger)
    {
        _schedulerInfoService = schedulerInfoService ?? throw new ArgumentNullException(nameof(schedulerInfoService));
    }

    /// <summary>
    /// Create notify icon in the system tray.
    /// </summary>
    /// <param name="notifyIconSettings">Notify icon settings.</param>
    /// <returns>Notify icon.</returns>
    public NotifyIcon Execute(NotifyIconSettings notifyIconSettings)
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(Execute)}");

        return createNotifyIcon(notifyIconSettings);
    }

    private NotifyIcon createNotifyIcon(NotifyIconSettings notifyIconSettings)
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(createNotifyIcon)}");

        ALogger.LogInformation("Create the notify icon");

        // Checked before any icon exists, so a null settings object creates nothing and raises
        // code 49001.
        if (notifyIconSettings == null)
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.CREATENOTIFYICON_NOTIFYICONSETTINGS_NULL_ARG, new ArgumentNullException(nameof(notifyIconSettings)));
        }

        // Must come before the setters, which all write into this field.
        _notifyIcon = new NotifyIcon();

        // Set balloon tiptext
        setBalloonTipText(notifyIconSettings.BalloonTipText);

        // Set text
        setText(notifyIconSettings.Text);

        // Set notify icon
        setNotifyIcon(notifyIconSettings.Icon);

        // Set contextmenu
        SetContextMenu();

        return _notifyIcon;
    }

    private void setBalloonTipText(string balloonTipText)
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(setBalloonTipText)}");

        ALogger.LogInformation("Set the balloon tiptext: " + balloonTipText);

        // Null, empty or whitespace text is rejected with code 49010 after being logged and before
        // the icon is changed.
        if (string.IsNullOrWhiteSpace(balloonTipText))
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETBALLOONTIPTEXT_NULL_ARG, new ArgumentNullException(nameof(balloonTipText)));
        }

        _notifyIcon.BalloonTipText = balloonTipText;
    }

    private void setText(string text)
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(setText)}");

        ALogger.LogInformation("Set the text: " + text);

        // Same rule as the balloon text, with code 49009.
        if (string.IsNullOrWhiteSpace(text))
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETTEXT_NULL_ARG, new ArgumentNullException(nameof(text)));
        }

        _notifyIcon.Text = text;
    }

    private void setNotifyIcon(string name)
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(setNotifyIcon)}");

        ALogger.LogInformation("Set the icon: " + name);

        // A blank resource name is rejected with code 49002 before any resource lookup.
        if (string.IsNullOrWhiteSpace(name))
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETNOTIFYICON_NULL_ARG, new ArgumentNullException(nameof(name)));
        }

        Stream stream = null;
        try
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The name is taken as the full manifest resource name within this assembly; a name
            // that matches no resource gives a null stream.
            stream = assembly.GetManifestResourceStream(name);

            _notifyIcon.Icon = new Drawing.Icon(stream);

            stream.Dispose();
        }
        catch (ArgumentNullException argNullException)
        {
            // Each failure type maps to its own code from 49003 to 49007, and any other exception
            // to 49008; the general catch has to stay last.
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETNOTIFYICON_ARGUMENT_EXCEPTION, argNullException);
        }
        catch (FileLoadException fileLoadException)
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETNOTIFYICON_FILELOAD_EXCEPTION, fileLoadException);
        }
        catch (FileNotFoundException fileNotFoundException)
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETNOTIFYICON_FILENOTFOUND_EXCEPTION, fileNotFoundException);
        }
        catch (BadImageFormatException badFormatException)
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETNOTIFYICON_BADIMAGEFORMAT_EXCEPTION, badFormatException);
        }
        catch (NotImplementedException notImplementedException)
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETNOTIFYICON_NOTIMPLEMENTED_EXCEPTION, notImplementedException);
        }
        catch (Exception exception)
        {
            throw CRSException.Create((int) NotifyIconCreatorBusinessService.Errors.SETNOTIFYICON_GENERAL_EXCEPTION, exception);
        }
    }

    private void SetContextMenu()
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(SetContextMenu)}");

        ALogger.LogInformation("Set the contextmenu");

        // A new menu is assigned on each call, holding one entry whose text joins the quit label
        // and the product name with a space.
        _notifyIcon.ContextMenuStrip = new ContextMenuStrip();
        _notifyIcon.ContextMenuStrip.Items.Add(Resource.QUIT + " " + Resource.CRS_CAMELCASE, null, (s, e) =>
        {
            ALogger.LogInformation($"Executing {s}");
            // The scheduler state is loaded when the entry is clicked, not when the menu is built,
            // so the check sees the current state.
            BackgroundSchedulerInfo schedulerInfo = _schedulerInfoService.Load();

            // Starting from None means only an explicit Yes in either dialog leads to shutdown.
            DialogResult result = DialogResult.None;
            if (IsAnUpdateInProgress(schedulerInfo))
            {
                result = MessageBox.Show(Resource.MESSAGE_QUIT_CRS_WHILE_UPDATE_IN_PROGRESS, Resource.CRS_CAMELCASE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    // The cancellation is saved before shutdown so the stored scheduler state
                    // records that the user stopped the update.
                    schedulerInfo = SetBackgroundSchedulerResult(schedulerInfo);
                    _schedulerInfoService.Save(schedulerInfo);
                }
            }
            else
            {
                result = MessageBox.Show(Resource.MESSAGE_QUIT_CRS, Resource.CRS_CAMELCASE, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }

            if (result == DialogResult.Yes)
            {
                // Shuts down the whole WPF application, not only the tray icon.
                System.Windows.Application.Current.Shutdown();
            }


        });

    }

    private bool IsAnUpdateInProgress(BackgroundSchedulerInfo schedulerInfo)
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(IsAnUpdateInProgress)}");

        return schedulerInfo.IsBackgroundOnlineUpdateInProgress;
    }

    private BackgroundSchedulerInfo SetBackgroundSchedulerResult(BackgroundSchedulerInfo schedulerInfo)
    {
        ALogger.LogTrace($"Executing {nameof(NotifyIconCreatorBusinessService)}::{nameof(SetBackgroundSchedulerResult)}");

        ALogger.LogInformation("Set backgroundscheduler result");

        // Repeats the in-progress check, so for an idle scheduler the info is returned unchanged.
        if (schedulerInfo.IsBackgroundOnlineUpdateInProgress)
        {
            // A message that is null or only whitespace is left as it is; any other message is
            // cleared.
            if (!string.IsNullOrWhiteSpace(schedulerInfo.OnlineErrorMessage))
            {
                schedulerInfo.OnlineErrorMessage = string.Empty;
            }
            // Only the recorded result changes here; the in-progress flag is not modified by this
            // method.
            schedulerInfo.LastOnlineUpdateCheckResult =
                BackgroundSchedulerUpdateStatus.UpdateCancelledByUser;
        }

        return schedulerInfo;
    }

    /// <summary>
    /// Defines the errors for this class.
    /// Reserved range: 49001 to 49050.
    /// </summary>
    /// <remarks>Reserved range: 49001 to 49050</remarks>
    // ReSharper disable once InconsistentNaming
    enum Errors
    {
        /// <summary>
        /// Ten codes of the reserved range are used, so the next free one is 49011.
        /// </summary>
        CREATENOTIFYICON_NOTIFYICONSETTINGS_NULL_ARG = 49001,
        SETNOTIFYICON_NULL_ARG = 49002,
        SETNOTIFYICON_ARGUMENT_EXCEPTION = 49003,
        SETNOTIFYICON_FILELOAD_EXCEPTION = 49004,
        SETNOTIFYICON_FILENOTFOUND_EXCEPTION = 49005,
        SETNOTIFYICON_BADIMAGEFORMAT_EXCEPTION = 49006,
        SETNOTIFYICON_NOTIMPLEMENTED_EXCEPTION = 49007,
        SETNOTIFYICON_GENERAL_EXCEPTION = 49008,
        SETTEXT_NULL_ARG = 49009,
        SETBALLOONTIPTEXT_NULL_ARG = 49010
    }
}
