/*
 * Describes one model offered for update and the record ids it can be fetched under, one per
 * region. UpdateModelInfo raises PropertyChanged only for ModelInfo; its other properties are
 * plain. Its query helpers work over AvailableRecIds and match a region either by DBRegion value
 * or by the localised name that RecIdForRegion.ToString returns. When the list is null they return
 * null or false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models.Updates
{
  public class UpdateModelInfo : INotifyPropertyChanged
  {
    private string _modelInfo;
    public string ModelInfo
    {
      get => _modelInfo;
      set
      {
        // Raises PropertyChanged only when the value actually changes.
        if (value != _modelInfo)
        {
          _modelInfo = value;
          OnPropertyChanged();
        }
      }
    }

    public string DetailInfo { get; set; }
    public IReadOnlyList<RecIdForRegion> AvailableRecIds { get; set; }
    public bool IncludedInLicense { get; set; }

    /// <summary>
    /// Counts distinct regions, so two records in the same region count as one. A null list gives a
    /// null count, and null &gt; 1 is false.
    /// </summary>
    public bool IsAvailableInMultipleRegions() => AvailableRecIds?.Select(record => record.Region).Distinct().Count() > 1;

    /// <summary>
    /// A null list gives false. An empty list gives true, because zero distinct regions is not more
    /// than one.
    /// </summary>
    public bool IsAvailableInSingleRegionOnly() => AvailableRecIds is not null && !IsAvailableInMultipleRegions();

    /// <summary>
    /// One localised name per record, duplicates included.
    /// </summary>
    public IEnumerable<string> GetAvailableRegions() => AvailableRecIds?.Select(r => r.ToString());

    /// <summary>
    /// Matches on the localised name, so the argument must be the text ToString produces. When
    /// nothing matches, FirstOrDefault over uint? yields null; a matching record with no RecId also
    /// yields null.
    /// </summary>
    public uint? GetRegionRecId(string region) => AvailableRecIds?.Where(r => r.ToString() == region).Select(r => r.RecId).FirstOrDefault();

    /// <summary>
    /// Same lookup as the string overload, but compares the DBRegion value directly.
    /// </summary>
    public uint? GetRegionRecId(DBRegion region) => AvailableRecIds?.Where(r => r.Region == region).Select(r => r.RecId).FirstOrDefault();

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  /// <summary>
  /// One record id tied to a region, plus descriptive key/value pairs. Region, IncludedInLicense
  /// and RecId are mutable fields; the info pairs are readonly and set only by the constructors.
  /// </summary>
  public class RecIdForRegion
  {
    public DBRegion Region;
    public bool IncludedInLicense;
    public uint? RecId;
    public readonly KeyValuePair<string, string> VehicleTypeInfo;
    public readonly KeyValuePair<string, string> BodystyleInfo;
    public readonly KeyValuePair<string, string> ExtraModelInfo;
    public readonly KeyValuePair<uint?, string> RooftopTypeInfo;

    /// <summary>
    /// supports deserialization
    /// </summary>
    public RecIdForRegion()
    {

    }
    
    /// <summary>
    /// Leaves RecId null and Region at its default value. The text-only pairs get null keys, and a
    /// null value is replaced by an empty string.
    /// </summary>
    public RecIdForRegion(string extraModelInfo, string bodystyleInfo)
    {
      VehicleTypeInfo = new KeyValuePair<string, string>();
      ExtraModelInfo = new KeyValuePair<string, string>(null, extraModelInfo ?? string.Empty);
      BodystyleInfo = new KeyValuePair<string, string>(null, bodystyleInfo ?? string.Empty);
      RooftopTypeInfo = new KeyValuePair<uint?, string>();
    }

    public RecIdForRegion(uint? recId, DBRegion region, bool includedInLicense,
      KeyValuePair<string, string> vehicleTypeInfo,
      KeyValuePair<string, string> bodystyleInfo,
      KeyValuePair<string, string> extraModelInfo,
      KeyValuePair<uint?, string> rooftopTypeInfo)
    {
      RecId = recId;
      // Rejects values not declared in DBRegion, such as an integer cast to the enum. The
      // exception aborts construction even though RecId is already set.
      if (!System.Enum.IsDefined(typeof(DBRegion), region))
      {
        throw new System.ArgumentOutOfRangeException(nameof(region));
      }
      Region = region;
      IncludedInLicense = includedInLicense;
      VehicleTypeInfo = vehicleTypeInfo;
      BodystyleInfo = bodystyleInfo;
      ExtraModelInfo = extraModelInfo;
      RooftopTypeInfo = rooftopTypeInfo;
    }

    /// <summary>
    /// Localised region name, which GetAvailableRegions returns and GetRegionRecId(string) matches
    /// against.
    /// </summary>
    public override string ToString() => DatabaseRegion.localisedDBRegion(Region);
  }
}
