/*
 * Supplies localized standard and attribute texts to the SVG parser from two tables loaded once
 * for a single locale. Lookups answer only for that locale, compared by numeric value across the
 * two locale enums. Any other locale, or an id missing from its table, yields the id itself, so id
 * 42 becomes "42".
 */
using System.Collections.Generic;
using core = com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using math = com.fennozo.CRS.Windows.Services.DataAccessServices;
using CRS.SvgParser;
using CRSLocale = com.fennozo.CRSGlobals.Constants.Enums.CRSLocale;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
	public class SvgTextFactory : ISvgTextFactory
	{
		public SvgTextFactory(core.ILocalDataAccessService dataAccess, CRSLocale locale)
		{
			_stdTable = dataAccess.GetStdText(locale);
			_attTable = dataAccess.GetAttText(locale);
			_locale = locale;
		}
		public string GetStdText(long id, global::CRS.SvgParser.CRSLocale locale)
		{
			if ((int)_locale == (int)locale)
				return _stdTable.TryGetValue(id, out var txt) ? txt : id.ToString();
			else
				return id.ToString();
		}
		public string GetAttText(long id, global::CRS.SvgParser.CRSLocale locale)
		{
			if ((int)_locale == (int)locale)
				return _attTable.TryGetValue(id, out var txt) ? txt : id.ToString();
			else
				return id.ToString();
		}
		readonly Dictionary<long, string> _stdTable;
		readonly Dictionary<long, string> _attTable;
		readonly CRSLocale _locale;
	}
}
