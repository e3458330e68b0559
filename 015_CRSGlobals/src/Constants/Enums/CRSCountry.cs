namespace com.fennozo.CRSGlobals.Constants.Enums;

/// <summary>
/// The countries of the vehicle registration service, numbered as the service numbers them
/// (the country ids of its requests and replies).
/// </summary>
public enum CRSCountry
{
    Unknown            = 0,
    Netherlands        = 1,
    Belgium            = 2,
    USA                = 3,
    UnitedKingdom      = 4,
    Germany            = 5,
    France             = 6,
    Spain              = 7,
    Portugal           = 8,
    Italy              = 9,
    Poland             = 10,
    Czechia            = 11,
    Sweden             = 12,
    Denmark            = 13,
    Norway             = 14,
    Finland            = 15,
    Hungary            = 16,
    Croatia            = 17,
    Israel             = 18,
    Slovenia           = 19,
    Russia             = 20,
    Switzerland        = 21,
    Canada             = 22,
    UnitedArabEmirates = 23,
    Australia          = 24,
    NewZealand         = 25,
    SouthAfrica        = 26,
    Brazil             = 27,
    Liechtenstein      = 28,
    Ukraine            = 29,
    Austria            = 30,
    FaroeIslands       = 31,
}
