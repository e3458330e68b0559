/*
 * Mutable vehicle row made only of unsigned integer columns, each with a public getter and setter.
 */
namespace com.fennozo.CRSData.Local.Models;

public class vehicles
{
    public uint id { get; set; }

    public uint graphic_id { get; set; }

    public uint region_id { get; set; }

    public uint make_id { get; set; }

    public uint model_id { get; set; }

    public uint model_info_id { get; set; }

    public uint extra_model_info_id { get; set; }

    public uint body_style_id { get; set; }

    public uint body_style_info_id { get; set; }

    /// <summary>
    /// The start month, end month and roof info type may be null; the year columns always hold a
    /// value.
    /// </summary>
    public uint? month_start_id { get; set; }

    public uint year_start_id { get; set; }

    public uint? month_end_id { get; set; }

    public uint year_end_id { get; set; }

    public uint rec_id { get; set; }

    public uint vehicle_type { get; set; }

    public uint? roof_info_type_id { get; set; }

    public uint display_make_id { get; set; }
}
