/*
 * Flat data holder for one vehicle record, with German-named fields covering approval, engine,
 * weights, colours, seating and dimensions. It has no behaviour. Numeric fields stay zero and
 * strings stay null when a source does not fill them, so zero may mean either a real value or
 * absent data.
 */
namespace com.fennozo.CRS.Windows.Models.VRS
{
	public class MofisData
	{
		public int Id { get; set; }

		public string fahrzeug_art { get; set; }
		public string fahrzeug_klasse { get; set; }
		public string marke { get; set; }
		public string marke_und_typ { get; set; }
		public string tg_code { get; set; }
		public string karosserieform { get; set; }
		public string inverkehrssetzungsdatum { get; set; }
		public string vin_modeljahr_code { get; set; }
		public short zylinder { get; set; }
		
		public int hubraum { get; set; }
		public string treibstoff { get; set; }

		public string getriebe { get; set; }
		public string getriebe_detail { get; set; }
		public string antrieb { get; set; }

		public int leergewicht { get; set; }
        public int gesamtgewicht { get; set; }

        public string farbe1 { get; set; }
		public string farbe2 { get; set; }
		public string farbe3 { get; set; }
		public short sitze { get; set; }
		public short achsen { get; set; }

		public string model_introduction_date { get; set; }
		public string number_of_doors { get; set; }
		/// <summary>
		/// Dimensions are stored as from/to pairs describing a range rather than one value;
		/// wheelbase pairs with wheelbase_to in the same way.
		/// </summary>
		public int length_from { get;set; }
		public int length_to { get;set; }
		public int width_from { get;set; }
		public int width_to { get;set; }
		public int height_from { get;set; }
		public int height_to { get;set; }

        public int wheelbase { get; set; }
		public int wheelbase_to { get; set; }
	}
}
