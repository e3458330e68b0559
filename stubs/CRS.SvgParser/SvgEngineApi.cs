// Stand-in for CRS.SvgParser's SvgEngineApi (CRS.SvgParser.dll, the CRS rescue-sheet renderer), written for this project:
// it reads the .mpf file that the program extracted from the vehicle's .mpfz (in the stand-in data an SVG drawing of the
// vehicle) and writes an SVG holding that drawing with the vehicle, registration and fuel data it was given.
// Errors are thrown as exceptions; the int results are 0. Region, language and mode come as the program's own enums
// (com.fennozo.CRSGlobals.Constants.Enums), which the program passes.
using System.Globalization;
using System.Xml.Linq;
using Enums = com.fennozo.CRSGlobals.Constants.Enums;

namespace CRS.SvgParser
{
    /// <summary>
    /// Renders the rescue sheet of a vehicle as SVG.
    /// </summary>
    public class SvgEngineApi : IDisposable
    {
        private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";
        private const double LineHeight = 20;

        private CRSLocale _locale;
        private string _footerLogo;
        private bool _inlineImages;
        private string _stdCompTxt;
        private string _regNrCap;
        private string _fuelTypeCap;
        private string _weightCap;
        private ISvgTextFactory _textFactory;
        private string _mpfContent;
        private string _recId;
        private string _crsFileNr;
        private string _crsFileVersion;
        private string _dbVersion;
        private string _regNr;
        private string _fuelType;
        private string _weight;
        private string _crsFuelType;
        private bool _darkMode;

        /// <summary>
        /// Sets the program the renderer works for; the stand-in draws alike for all.
        /// </summary>
        public void Set_BuildType(CRSBuildType buildType)
        {
        }

        /// <summary>
        /// Sets the region, language, mode, folders and footer logo of the sheets to come.
        /// </summary>
        /// <remarks>The six options are passed on by position; the stand-in does not use them.</remarks>
        /// <returns>0.</returns>
        public int Init_Default_Values(Enums.DBRegion dbRegion, Enums.CRSLocale crsLocale, Enums.CRSMode crsMode, string tempPath, string footerLogo,
                                       bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, bool inlineImages)
        {
            _locale = (CRSLocale)(int)crsLocale;
            _footerLogo = footerLogo;
            _inlineImages = inlineImages;
            return 0;
        }

        /// <summary>
        /// Sets the interface strings of the sheet in its language: the captions of the components, the buttons and the header.
        /// </summary>
        /// <returns>0.</returns>
        public int Parse_Language_Specific_Interface_Strings(string stdCompTxt, string optCompTxt,
                                                             string showRoofCap, string hideRoofCap, string showSideCap, string hideSideCap,
                                                             string showSeatCap, string hideSeatCap, string showDeacCap, string hideDeacCap,
                                                             string showInfoCap, string hideInfoCap, string showFireCap, string hideFireCap,
                                                             string showWaterCap, string hideWaterCap, string showLgndCap, string hideLgndCap,
                                                             string showRecoveryCap, string hideRecoveryCap,
                                                             string headerRegNrCap, string headerFuelTypeCap, string headerVinCap, string headerWeightCap)
        {
            _stdCompTxt = stdCompTxt;
            _regNrCap = headerRegNrCap;
            _fuelTypeCap = headerFuelTypeCap;
            _weightCap = headerWeightCap;
            return 0;
        }

        /// <summary>
        /// Sets the factory of the database texts (component names).
        /// </summary>
        public void Set_SVG_Text_Factory(ISvgTextFactory textFactory)
        {
            _textFactory = textFactory;
        }

        /// <summary>
        /// Reads the vehicle's .mpf file.
        /// </summary>
        /// <param name="mpfFile">The path of the .mpf file.</param>
        /// <param name="readAll">Passed on by the program; the stand-in reads the whole file either way.</param>
        /// <returns>0.</returns>
        public int Read_MP_File(string mpfFile, bool readAll)
        {
            _mpfContent = File.ReadAllText(mpfFile);
            return 0;
        }

        /// <summary>
        /// <c>true</c> if the .mpf file holds photos; the stand-in's files hold none.
        /// </summary>
        public bool Has_CRS_Photos()
        {
            return false;
        }

        /// <summary>
        /// Writes the photos of the .mpf file to a folder; the stand-in's files hold none.
        /// </summary>
        /// <returns>0.</returns>
        public int Export_CRS_Photo_File_Data(string exportPath)
        {
            return 0;
        }

        /// <summary>
        /// Sets the record id, file number, file version and database version of the sheet.
        /// </summary>
        public void Set_Vehicle_File_Info(string recId, string crsFileNr, string crsFileVersion, string dbVersion)
        {
            _recId = recId;
            _crsFileNr = crsFileNr;
            _crsFileVersion = crsFileVersion;
            _dbVersion = dbVersion;
        }

        /// <summary>
        /// Sets the registration data of the vehicle shown in the header.
        /// </summary>
        /// <param name="upToDate">Whether the vehicle file is as new as the data; the stand-in shows the data either way.</param>
        /// <returns>0.</returns>
        public int Set_Vehicle_Registration_Info(string regNr, string fuelType, string weight, bool upToDate)
        {
            _regNr = regNr;
            _fuelType = fuelType;
            _weight = weight;
            return 0;
        }

        /// <summary>
        /// Sets the CRS fuel types of the vehicle.
        /// </summary>
        public void Set_Fuel_Type(string crsFuelType)
        {
            _crsFuelType = crsFuelType;
        }

        /// <summary>
        /// Draws the sheet light or dark.
        /// </summary>
        public void Set_Use_Dark_Mode(bool darkMode)
        {
            _darkMode = darkMode;
        }

        /// <summary>
        /// Writes the sheet as SVG.
        /// </summary>
        /// <param name="svgBuffer">Receives the SVG.</param>
        /// <param name="imgWidth">The width of the sheet.</param>
        /// <param name="imgHeight">The height of the sheet.</param>
        /// <param name="imgPicWidth">The width of the vehicle drawing.</param>
        /// <param name="imgPicHeight">The height of the vehicle drawing.</param>
        /// <param name="safetyComponents">The vehicle's safety components (ids of database texts or names).</param>
        /// <param name="svgTitle">The title: the vehicle.</param>
        /// <param name="svgDesc">The description.</param>
        /// <returns>0.</returns>
        public int Export_SVG_Buffer(ref string svgBuffer, double imgWidth, double imgHeight, double imgPicWidth, double imgPicHeight,
                                     string safetyComponents, string svgTitle, string svgDesc)
        {
            string foreground = _darkMode ? "#FFFFFF" : "#000000";
            string background = _darkMode ? "#1E1E1E" : "#FFFFFF";

            var header = new List<string> { svgTitle };
            AddLine(header, _regNrCap, _regNr);
            AddLine(header, _fuelTypeCap, string.IsNullOrWhiteSpace(_fuelType) ? _crsFuelType : _fuelType);
            AddLine(header, _weightCap, _weight);
            var footer = new List<string>();
            AddLine(footer, _stdCompTxt, string.Join(", ", (safetyComponents ?? string.Empty)
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => _textFactory != null && long.TryParse(part, out long id) ? _textFactory.GetStdText(id, _locale) : part)));
            footer.Add($"{_crsFileNr} {_crsFileVersion} ({_recId}), {_dbVersion}");

            XElement drawing = XElement.Parse(_mpfContent);
            drawing.SetAttributeValue("x", 0);
            drawing.SetAttributeValue("y", Format(header.Count * LineHeight + LineHeight / 2));
            drawing.SetAttributeValue("width", Format(imgPicWidth));
            drawing.SetAttributeValue("height", Format(Math.Max(0, imgPicHeight - (header.Count + footer.Count + 1) * LineHeight)));

            var sheet = new XElement(Svg + "svg",
                new XAttribute("width", Format(imgWidth)),
                new XAttribute("height", Format(imgHeight)),
                new XAttribute("viewBox", $"0 0 {Format(imgWidth)} {Format(imgHeight)}"),
                new XElement(Svg + "title", svgTitle),
                new XElement(Svg + "desc", svgDesc),
                new XElement(Svg + "rect", new XAttribute("width", "100%"), new XAttribute("height", "100%"), new XAttribute("fill", background)),
                drawing,
                new XElement(Svg + "g",
                    new XAttribute("font-family", "sans-serif"),
                    new XAttribute("font-size", "14"),
                    new XAttribute("fill", foreground),
                    header.Select((line, index) => Text(line, (index + 1) * LineHeight)),
                    footer.Select((line, index) => Text(line, imgHeight - (footer.Count - index) * LineHeight + LineHeight / 2))));

            if (!string.IsNullOrWhiteSpace(_footerLogo))
            {
                string href = _inlineImages
                    ? "data:image/svg+xml;base64," + Convert.ToBase64String(File.ReadAllBytes(_footerLogo))
                    : _footerLogo;
                sheet.Add(new XElement(Svg + "image",
                    new XAttribute("href", href),
                    new XAttribute("x", Format(imgWidth - 5 * LineHeight)),
                    new XAttribute("y", Format(imgHeight - 2 * LineHeight)),
                    new XAttribute("width", Format(4 * LineHeight)),
                    new XAttribute("height", Format(1.5 * LineHeight))));
            }

            svgBuffer = sheet.ToString();
            return 0;
        }

        /// <summary>
        /// The first error of the renderer; the stand-in throws its errors, so this is 0.
        /// </summary>
        public int Get_Last_Error()
        {
            return 0;
        }

        /// <summary>
        /// Releases the sheet's data.
        /// </summary>
        public void Dispose()
        {
            _mpfContent = null;
            _textFactory = null;
        }

        private static void AddLine(List<string> lines, string caption, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                lines.Add($"{caption}: {value}");
            }
        }

        private static XElement Text(string line, double y)
        {
            return new XElement(Svg + "text", new XAttribute("x", 10), new XAttribute("y", Format(y)), line);
        }

        private static string Format(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
