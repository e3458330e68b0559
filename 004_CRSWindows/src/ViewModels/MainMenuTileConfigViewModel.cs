/*
 * Holds one main menu tile's id, title, image and rank for the editor, and shows the rank as a
 * checkbox state. The toggle command flips the rank, and each real change raises IsChecked and
 * calls the optional callback supplied by the owner.
 */
using System;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Configurations;
using com.fennozo.CRSGlobals.Constants.Enums;
using GalaSoft.MvvmLight.Command;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public sealed class MainMenuTileConfigViewModel : MainMenuItem
    {
        private readonly MainMenuItemID mainMenuItemId;
        private readonly string? tileTitle;
        private readonly string? image;
        private MainMenuTileRank rank;
        private readonly Action<MainMenuTileConfigViewModel>? onRankChange;

        public MainMenuTileConfigViewModel(
            MainMenuItemID mainMenuItemId,
            string? tileTitle,
            string? image,
            MainMenuTileRank rank,
            Action<MainMenuTileConfigViewModel>? onRankChange = null
        ) : base(tileTitle, mainMenuItemId, image)
        {
            this.mainMenuItemId = mainMenuItemId;
            this.tileTitle = tileTitle;
            this.image = image;
            this.rank = rank;
            this.onRankChange = onRankChange;
            // Goes through the Rank setter so that change notification and the callback both run.
            ToggleRankCommand = new RelayCommand(() =>
            {
                Rank = Toggle(Rank);
            });
        }

        public MainMenuItemID MainMenuItemId => mainMenuItemId;

        public string? Image => image;

        public string? Title => tileTitle;

        public MainMenuTileRank Rank {
            get => rank;
            set {
                // Set returns false when the value equals the current rank, so assigning the same
                // rank again raises nothing and skips the callback.
                if (Set(ref rank, value)) {
                    RaisePropertyChanged(nameof(IsChecked));
                    OnRankChange?.Invoke(this);
                }
            } 
        }

        public bool IsChecked => Rank == MainMenuTileRank.Primary;
        
        public RelayCommand ToggleRankCommand { get; }

        /// <summary>
        /// Only Primary maps to Secondary, and every other rank becomes Primary, so a Secondary
        /// tile goes to Primary and back on two toggles.
        /// </summary>
        private static MainMenuTileRank Toggle(MainMenuTileRank rank) => rank switch {
            MainMenuTileRank.Primary => MainMenuTileRank.Secondary,
            _ => MainMenuTileRank.Primary
        };

        public Action<MainMenuTileConfigViewModel>? OnRankChange => onRankChange;
    }
}
