/*
 * Shows modal WPF message and selection dialogs. Each method builds a MessageBoxViewModel with the
 * requested buttons and items, sets it as the DataContext of a new MessageBoxWindow owned by the
 * application's main window, and blocks until the window closes. The answer is then read back from
 * the view model or from the window's dialog result. Null or missing input is rejected before any
 * window is created.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.Views;

using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog;

/// <summary>
/// NotificationDialogService
/// </summary>
public class NotificationDialogService : DialogService,
    INotificationDialogService
{
    public NotificationDialogService(ILogger<NotificationDialogService> logger) : base(logger)
    {
    }

    /// <summary>
    /// Returns the text of the selected item, or null when the dialog closes without a selection.
    /// </summary>
    public string ShowDialogSelectList(string title, string[] collectionView, bool denyBtn = false, bool refreshBtn = false, bool cancelBtn = false)
    {
        if (collectionView is null)
        {
            throw new System.ArgumentNullException(nameof(collectionView));
        }

        //Create MessageBoxViewModel
      MessageBoxViewModel<string> _viewModel = new(false, denyBtn, false, cancelBtn, collectionView, null, refreshBtn) { Title = title, Header = title };

        //Create MessageBoxWindow, set ViewModel and show dialog
      MessageBoxWindow _window = new() { DataContext = _viewModel, Owner = Application.Current.MainWindow };

        // ShowDialog blocks until the window closes; its bool result is ignored because the answer
        // comes from the view model.
        _ = _window.ShowDialog();
        return _viewModel.SelectedItem?.Value;
    }

    public Models.DialogResult.IDialogResult ShowDialogSelectList<TSource>(IEnumerable<TSource> items, string title, bool denyBtn, bool refreshBtn, Func<TSource, string> textBuilder, bool cancelBtn = false)
    {
        if (items is null)
        {
            throw new System.ArgumentNullException(nameof(items));
        }

        //Create MessageBoxViewModel
      MessageBoxViewModel<TSource> _viewModel = new(false, denyBtn, false, cancelBtn, items, textBuilder, refreshBtn) { Title = title, Header = title };

        //Create MessageBoxWindow, set ViewModel and show dialog
      MessageBoxWindow _window = new() { DataContext = _viewModel, Owner = Application.Current.MainWindow };

        _ = _window.ShowDialog();

        // Returns the view model's Result, which carries the user's choice together with the
        // button used.
        return _viewModel?.Result;
    }

    /// <summary>
    /// Returns default(TSource) when nothing is selected, so for value types a real selection equal
    /// to the default value looks the same as no selection.
    /// </summary>
    public TSource ShowDialogSelectList<TSource>(IEnumerable<TSource> items, string title, Func<TSource, string> textBuilder, bool denyBtn = false, bool cancelBtn = false, string message = null)
    {
        if (items is null)
        {
            throw new System.ArgumentNullException(nameof(items));
        }

        //Create MessageBoxViewModel
      MessageBoxViewModel<TSource> _viewModel = new(false, denyBtn, false, cancelBtn, items, textBuilder, false) { Title = title, Header = title, Message = message };

        //Create MessageBoxWindow, set ViewModel and show dialog
      MessageBoxWindow _window = new() { DataContext = _viewModel, Owner = Application.Current.MainWindow };

        _ = _window.ShowDialog();

        if (_viewModel.SelectedItem is null)
        {
            return default;
        }
        else
        {
            return _viewModel.SelectedItem.Value;
        }
    }

    /// <summary>
    /// Maps the window's dialog result to a MessageBoxResult: true gives Yes, null gives None, and
    /// false gives No.
    /// </summary>
    public MessageBoxResult ShowDialog(
        string title,
        string message,
        bool okButton = true,
        bool denyButton = true,
        bool showAsWarning = false,
        bool cancelButton = false)
    {
        //Handle ArgumentNullException
        if (string.IsNullOrWhiteSpace(message))
        {
            // A title may be empty, but a null, empty or whitespace message is rejected.
            throw new System.ArgumentNullException(nameof(message));
        }

        //Create messageBoxViewModel
      MessageBoxViewModel<string> _viewModel = new(okButton, denyButton, showAsWarning, cancelButton) { Title = title, Message = message };

        //Create MessageBoxWindow, set ViewModel and show dialog
      MessageBoxWindow _window = new() { DataContext = _viewModel, Owner = Application.Current.MainWindow };

        // The nullable result keeps the closed-without-choice case apart from an explicit No.
        bool? _result = _window.ShowNullableDialog();

        if (_result is not null && _result is true)
        {
            return MessageBoxResult.Yes;
        }
        else if (_result is null)
        {
            return MessageBoxResult.None;
        }
        else
        {
            return MessageBoxResult.No;
        }
    }
}
