/*
 * View model for a generic message box dialog that can show chosen buttons, an optional list of
 * choices and a warning style. The constructor wires five commands that each take the dialog
 * window, record an outcome in Result or IsCanceled, and close the window. Callers read those
 * properties after the dialog returns. Choices come from ItemsCollectionView and are exposed as
 * ViewItem wrappers through MessageboxItems, with text from the supplied builder or ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.fennozo.CRS.Windows.Models.DialogResult;
using com.fennozo.CRS.Windows.Models.Updates;
using CRS.Fennozo.Resources.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace com.fennozo.CRS.Windows.ViewModels;

public class MessageBoxViewModel<T> : ViewModelBase
{
    private int _borderThickness;
    private SolidColorBrush _borderColor;
    private ViewItem<T> _selectedItem;
    private IEnumerable<T> _itemsCollectionView;
    private readonly Func<T, string> textBuilder;

    public MessageBoxViewModel(
        bool okBtnVisible = true,
        bool denyBtnVisible = true,
        bool warning = false,
        bool cancelBtnVisible = false,
        IEnumerable<T>? items = null,
        Func<T, string>? itemTextBuilder = null,
        bool refreshBtnVisible = false)
    {
        // Each command does nothing when invoked without a window, so Result stays null. Setting
        // DialogResult relies on WPF only accepting it on a window opened with ShowDialog.
        ConfirmCommand = new RelayCommand<Window?>((window) =>
        {
            if (window is not null)
            {
                Result = new Confirmed();
                window.DialogResult = true;
                window.Close();
            }
        });

        RefreshCommand = new RelayCommand<Window?>((window) =>
        {
            if (window is not null)
            {
                Result = new Refreshed();
                // DialogResult is left null here, so the Refreshed value in Result is what marks
                // this outcome.
                window.DialogResult = null;
                window.Close();
            }
        });

        DenyCommand = new RelayCommand<Window?>((window) =>
        {
            if (window is not null)
            {
                Result = new Dismissed();
                window.DialogResult = false;
                window.Close();
            }
        });

        SelectedItemCommand = new RelayCommand<Window?>((window) =>
        {
            if (window is not null)
            {
                // Reads SelectedItem.Value, so an item must be selected before this command runs.
                Result = new Selected<T>(SelectedItem.Value);
                window.Close();
            }
        });

        CanceledCommand = new RelayCommand<Window?>((window) =>
        {
            if (window is not null)
            {
                // Cancelling sets IsCanceled rather than Result, so Result is not changed for this
                // outcome.
                IsCanceled = true;
                window.Close();
            }
        });

        Title = Title ?? Resource.CRS_CAMELCASE;
        Header = Header ?? Resource.CRS_CAMELCASE;
        OkButtonVisible = okBtnVisible;
        RefreshButtonVisible = refreshBtnVisible;
        DenyButtonVisible = denyBtnVisible;
        CancelButtonVisible = cancelBtnVisible;
        ItemsCollectionView = items;
        // Without a builder, each item's text falls back to its ToString.
        textBuilder = itemTextBuilder is null ? (obj) => obj.ToString() : itemTextBuilder;

        Warning = warning;

        // The warning style draws a red border four units thick. Otherwise the thickness is zero,
        // so the fixed colour set there is not visible.
        if (warning)
        {
            BorderColor = Brushes.Red;
            BorderThickness = 4;
        }
        else
        {
            var brushConverter = new BrushConverter();
            BorderColor = (SolidColorBrush)brushConverter.ConvertFrom("#EAEAEA");
            BorderThickness = 0;
        }
    }
    public IDialogResult? Result { get; private set; }

    public int BorderThickness { get => _borderThickness; set { _borderThickness = value; RaisePropertyChanged("BorderThickness"); } }

    public SolidColorBrush BorderColor { get => _borderColor; set { _borderColor = value; RaisePropertyChanged("BorderColor"); } }

    public bool OkButtonVisible { get; set; }
    public bool RefreshButtonVisible { get; set; }

    public bool DenyButtonVisible { get; set; }

    public bool CancelButtonVisible { get; set; }

    public bool Warning { get; set; }

    public string Title { get; set; }

    public string Header { get; set; }

    public string Message { get; set; }

    /// <summary>
    /// True whenever an item sequence was supplied, even an empty one.
    /// </summary>
    public bool HasChoices
        => ItemsCollectionView is not null;

    public ViewItem<T> SelectedItem
    {
        get => _selectedItem;
        set => Set(ref _selectedItem, value);
    }

    public IEnumerable<T> ItemsCollectionView
    {
        get => _itemsCollectionView;
        set
        {
            Set(ref _itemsCollectionView, value);
            // MessageboxItems is computed from this property, so its change is raised too, letting
            // bindings refresh.
            RaisePropertyChanged("MessageboxItems");
        }
    }

    /// <summary>
    /// When T is RecIdForRegion and the builder accepts it, each wrapper copies the item's
    /// IncludedInLicense flag. Otherwise the flag keeps its default of true. Each read builds new
    /// ViewItem instances, so the wrappers from one read are not the same objects as those from the
    /// next.
    /// </summary>
    public IEnumerable<ViewItem<T>>? MessageboxItems
        => ItemsCollectionView is IEnumerable<RecIdForRegion> recIdSelection && textBuilder is Func<RecIdForRegion, string> recIdTextBuilder
               ? (IEnumerable<ViewItem<T>>?)recIdSelection?.Select(x => new ViewItem<RecIdForRegion>(x, recIdTextBuilder, x.IncludedInLicense))
               : ItemsCollectionView?.Select(x => new ViewItem<T>(x, textBuilder));

    public RelayCommand<Window?> ConfirmCommand { get; }
    public RelayCommand<Window?> RefreshCommand { get; }
    public RelayCommand<Window?> DenyCommand { get; }
    public RelayCommand<Window?> SelectedItemCommand { get; }
    public RelayCommand<Window?> CanceledCommand { get; }
    public bool IsCanceled { get; set; }
}
