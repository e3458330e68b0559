/*
 * Maps one XML element named VRTG-STAND-GEG onto a flat object through XmlSerializer attributes,
 * one property per child element. Deserialization fills each property from the child whose name
 * matches its ElementName. A child missing from the input leaves the property at its default: null
 * for strings, zero for numbers. Numeric properties need element text that parses as their type,
 * so non-numeric, empty or out-of-range text makes XmlSerializer throw InvalidOperationException
 * for the whole document.
 */
using System.Xml.Serialization;

namespace com.fennozo.CRS.Windows.Models.VRS
{
    /// <summary>
    /// The empty Namespace means the root must be unqualified; a root carrying a default namespace
    /// does not match, and XmlSerializer rejects the document.
    /// </summary>
    [XmlRoot(ElementName = "VRTG-STAND-GEG", Namespace = "")]
    public class RdwData
    {
        [XmlElement(ElementName = "SOORT-AAND-V")]
        public string SoortAandV { get; set; }

        [XmlElement(ElementName = "NAAM-FABRIKANT")]
        public string NaamFabrikant { get; set; }

        [XmlElement(ElementName = "MERK-BESCHR")]
        public string MerkBeschr { get; set; }

        [XmlElement(ElementName = "TYPE-BESCHR-VTG")]
        public string TypeBeschrVtg { get; set; }

        /// <summary>
        /// Parsed as an integer, so the element must hold plain digits; an empty element such as an
        /// empty INRICHT-CODE tag fails rather than giving zero.
        /// </summary>
        [XmlElement(ElementName = "INRICHT-CODE")]
        public int InrichtCode { get; set; }

        [XmlElement(ElementName = "INRICHT-OMS")]
        public string InrichtOms { get; set; }

        [XmlElement(ElementName = "LENGTE")]
        public int Lengte { get; set; }

        [XmlElement(ElementName = "BREEDTE")]
        public int Breedte { get; set; }

        [XmlElement(ElementName = "HOOGTE")]
        public int Hoogte { get; set; }

        [XmlElement(ElementName = "WIELBASIS")]
        public int WielBasis { get; set; }

        /// <summary>
        /// Short fields accept only -32768 to 32767; a larger count fails the whole
        /// deserialization.
        /// </summary>
        [XmlElement(ElementName = "AANT-ASSEN")]
        public short AantAssen { get; set; }

        [XmlElement(ElementName = "AANT-DEUREN")]
        public short AantDeuren { get; set; }

        [XmlElement(ElementName = "AANT-CYL")]
        public short AantCyl { get; set; }

        [XmlElement(ElementName = "CYL-INHOUD")]
        public int CylInhoud { get; set; }

        [XmlElement(ElementName = "VOORASDRUK")]
        public int VoorAsDruk { get; set; }

        [XmlElement(ElementName = "ACHTERASDRUK")]
        public int AchterAsDruk { get; set; }

        [XmlElement(ElementName = "MASSA-LEEG-VRTG")]
        public int MassaLeegVrtg { get; set; }

        /// <summary>
        /// Held as an int, so the text must be purely numeric and any leading zeros are lost after
        /// parsing.
        /// </summary>
        [XmlElement(ElementName = "EERSTE-TOEL-DAT")]
        public int EersteToelDat { get; set; }

        [XmlElement(ElementName = "ACT-KLEUR-1")]
        public string ActKleur1 { get; set; }

        [XmlElement(ElementName = "ACT-KLEUR-2")]
        public string ActKleur2 { get; set; }

        [XmlElement(ElementName = "BRANDST-C-VRTG")]
        public string BrandstCodeVrtg { get; set; }

        [XmlElement(ElementName = "BRANDST-C2-VRTG")]
        public string BrandstCode2Vrtg { get; set; }

        [XmlElement(ElementName = "EEG-VRTG-CAT")]
        public string eegVrtgCat { get; set; }

        [XmlElement(ElementName = "EEG-VRTG-CAT-TV")]
        public string eegVrtgCatTv { get; set; }

        [XmlElement(ElementName = "MOTOR-CODE")]
        public string MotorCode { get; set; }

        [XmlElement(ElementName = "AANT-ZITPL")]
        public short AantZitplaatsen { get; set; }

        [XmlElement(ElementName = "BRANDSTOF-OMS")]
        public string BrandstofOmschrijving { get; set; }

        [XmlElement(ElementName = "BRANDSTOF-2-OMS")]
        public string Brandstof2Omschrijving { get; set; }

        [XmlElement(ElementName = "AANT-WIELEN")]
        public short AantWielen { get; set; }

        [XmlElement(ElementName = "EEG-VRTG-CAT-V")]
        public string eegVrtgCatV { get; set; }

        [XmlElement(ElementName = "VERMOGEN")]
        public int Vermogen { get; set; }

        [XmlElement(ElementName = "SOORT-AAND-OMS")]
        public string SoortAandOms { get; set; }

        [XmlElement(ElementName = "EEG-VAR-CODE")]
        public string eegVarCode { get; set; }

        [XmlElement(ElementName = "TYPE-FABR")]
        public string typeFabr { get; set; }

        [XmlElement(ElementName = "MASSA-BEDR-KL")]
        public int MassaBedrijfsklaar { get; set; }

    }
}
