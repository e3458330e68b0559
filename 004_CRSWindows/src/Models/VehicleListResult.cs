/*
 * Keeps a bindable collection of favourite vehicles keyed by RecId and exposes its count and
 * emptiness for views. Add ignores an entry whose RecId is already present. Remove deletes the
 * first stored entry with a matching RecId, so the object passed in need not be the stored
 * instance.
 */
using com.fennozo.CRSGlobals.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models
{
	public class VehicleListResult
	{
		/// <summary>
		/// Get-only, so the same collection instance lives for the object's lifetime; bindings
		/// attached to it keep receiving change notifications on Add, Remove and Clear.
		/// </summary>
		public ObservableCollection<VehicleFavouriteModel> Favourites { get; }

		public VehicleListResult()
		{
			Favourites = new ObservableCollection<VehicleFavouriteModel>();
		}

		public int NrOfFavourites
		{
			get { return Favourites.Count; }
		}

		public bool HasFavourites
		{
			get { return NrOfFavourites > 0; }
		}

		public void Add(VehicleFavouriteModel vehicleFavourite)
		{
            // A linear scan by RecId keeps the collection free of duplicate ids; with n entries
            // each Add costs n comparisons.
            if (!Favourites.Any(item => item.RecId == vehicleFavourite.RecId))
            {
                Favourites.Add(vehicleFavourite);
            }
		}

		public void Remove(VehicleFavouriteModel vehicleFavourite)
		{
			if (Favourites.Any(item => item.RecId == vehicleFavourite.RecId))
			{
				Favourites.Remove(Favourites.First(item => item.RecId == vehicleFavourite.RecId));
			}
		}

		public void RemoveAll()
		{
			Favourites.Clear();
		}
	}
}
