using System;
using System.Collections.Generic;
using System.Windows;

using com.fennozo.CRS.Windows.Models.DialogResult;

namespace com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;

/// <summary>
/// Shows the CRS message box dialogs
/// </summary>
public interface INotificationDialogService
{
    /// <summary>
    /// Unlike the overload above, this returns the selected item itself; each item is shown as the
    /// text textBuilder produces for it.
    /// </summary>
    IDialogResult ShowDialogSelectList<TSource>(IEnumerable<TSource> items, string title, bool denyBtn, bool refreshBtn, Func<TSource, string> textBuilder, bool cancelBtn = false);

    TSource ShowDialogSelectList<TSource>(IEnumerable<TSource> items, string title, Func<TSource, string> textBuilder, bool denyBtn = false, bool cancelBtn = false, string message = null);

    MessageBoxResult ShowDialog(
        string title,
        string message,
        bool okButton = true,
        bool denyButton = true,
        bool showAsWarning = false,
        bool cancelButton = false);
}
