using System;
using CRS.SvgParser;

// G r a p h i c S e r v i c e s   -   C o r e
#nullable enable
namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public delegate void NWStatusChangedEventHandler(Object sender, NWStatusChangedEventArgs e);

    public interface IVehicleGraphicHelperFunctions
    {
        bool AllocateSvgEngine();

        bool DisposeSvgEngine();

        void InitDefaultValues(com.fennozo.CRSGlobals.Constants.Enums.DBRegion dbRegion, com.fennozo.CRSGlobals.Constants.Enums.CRSLocale crsLocale,
                                com.fennozo.CRSGlobals.Constants.Enums.CRSMode crsMode, string tempPath, string footerLogo, bool inlineImages);

        void ParseLanguageSpecificInterfaceStrings();

        void SetCrsFuelType(string crsFT);

        void ReadMultiPlatformFileAsync(String mpfFile);

        bool HasCrsPhotos();

        void ExportCrsPhotoFileData( String exportPath = "" );

        void SetVehicleFileInfo(String recId, String crsFileNr, String crsFileVersion, String dbVersion);

        void SetVehicleRegistrationInfo(String regNr, String fuelType, String weight, bool upTodate = true);

        string ExportSvgBuffer(double width, double height, String safetyComponents, String svgTitle, String svgDesc, bool isDarkMode,
                                 uint svgBuf = (1024*4*1024));

        int GetLastError();
        
        void SetSvgTextFactory(ISvgTextFactory svgTextFactory);
        
    }
}

namespace GraphicServices
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.2.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public enum PrefersColorScheme {

            [System.Runtime.Serialization.EnumMember(Value = "Light")]
            Light = 0,

            [System.Runtime.Serialization.EnumMember(Value = "Dark")]
            Dark = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.2.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public enum BrowserType {

            [System.Runtime.Serialization.EnumMember(Value = "Default")]
            Default = 0,

            [System.Runtime.Serialization.EnumMember(Value = "System_Windows_Controls_WebBrowser")]
            System_Windows_Controls_WebBrowser = 1,

            [System.Runtime.Serialization.EnumMember(Value = @"Browser_IFrame")]
            Browser_IFrame = 2,
    }

}
