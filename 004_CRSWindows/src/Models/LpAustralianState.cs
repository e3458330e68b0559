/*
 * Models Australian states and territories as a closed set of sealed records, each with one shared
 * static instance that carries a display name and a code. All gathers those instances into a
 * frozen set whose comparer matches entries by StateCode alone. The lookup helpers scan All with a
 * case-sensitive ordinal match on the code, and ToString returns StateName.
 */
using System.Collections.Frozen;
using CRS.Fennozo.Resources.Windows;

namespace com.fennozo.CRS.Windows.Models;

public abstract record LpAustralianState(string StateName, string StateCode)
{
	public static readonly NewSouthWales NewSouthWales = new();
	public static readonly Queensland Queensland = new();
	public static readonly SouthAustralia SouthAustralia = new();
	public static readonly Tasmania Tasmania = new();
	public static readonly Victoria Victoria = new();
	public static readonly WesternAustralia WesternAustralia = new();
	public static readonly AustralianCapitalTerritory AustralianCapitalTerritory = new();
	public static readonly NorthernTerritory NorthernTerritory = new();

	/// <summary>
	/// Static fields initialise in declaration order, so the instances above must stay above this
	/// field for it to read them as non-null.
	/// </summary>
	public static readonly FrozenSet<LpAustralianState> All =
		new HashSet<LpAustralianState>
		{
			AustralianCapitalTerritory,
			NewSouthWales,
			NorthernTerritory,
			Queensland,
			SouthAustralia,
			Tasmania,
			Victoria,
			WesternAustralia
		}.ToFrozenSet(EqualityComparer<LpAustralianState>.Create(
			(state, otherState) =>
				!(state == null && otherState == null)
				&& state?.StateCode == otherState?.StateCode,
			state => state.StateCode.GetHashCode()
		));

	/// <summary>
	/// First throws InvalidOperationException when no code matches, so "nsw", "XYZ" or null all
	/// throw.
	/// </summary>
	public static LpAustralianState FromStateCode(string stateCode)
		=> All.First(EqualsStateCode(stateCode));

	/// <summary>
	/// Both a null code and an unknown code return defaultState.
	/// </summary>
	public static LpAustralianState FromStateCodeOrDefault(string? stateCode, LpAustralianState defaultState)
	{
		return stateCode != null
			? All.FirstOrDefault(EqualsStateCode(stateCode), defaultState)
			: defaultState;
	}

	public static bool IsStateCodeDefined(string stateCode) => All.Any(EqualsStateCode(stateCode));

	/// <summary>
	/// Ordinal and case-sensitive: "NSW" matches, "nsw" does not, and a null argument matches
	/// nothing.
	/// </summary>
	private static Func<LpAustralianState, bool> EqualsStateCode(string stateCode)
		=> state => state.StateCode.Equals(stateCode, StringComparison.Ordinal);

	public override string ToString() => StateName;
}

public sealed record NewSouthWales() : LpAustralianState("New South Wales", "NSW")
{
	/// <summary>
	/// Records write their own ToString unless the base one is sealed, so each subclass delegates
	/// back to keep showing the state name.
	/// </summary>
	public override string ToString() => base.ToString();
}

public sealed record Queensland() : LpAustralianState("Queensland", "QLD")
{
	public override string ToString() => base.ToString();
}

public sealed record SouthAustralia() : LpAustralianState("South Australia", "SA")
{
	public override string ToString() => base.ToString();
}

public sealed record Tasmania() : LpAustralianState("Tasmania", "TAS")
{
	public override string ToString() => base.ToString();
}

public sealed record Victoria() : LpAustralianState("Victoria", "VIC")
{
	public override string ToString() => base.ToString();
}

public sealed record WesternAustralia() : LpAustralianState("Western Australia", "WA")
{
	public override string ToString() => base.ToString();
}

public sealed record AustralianCapitalTerritory() : LpAustralianState("Australian Capital Territory", "ACT")
{
	public override string ToString() => base.ToString();
}

public sealed record NorthernTerritory() : LpAustralianState("Northern Territory", "NT")
{
	public override string ToString() => base.ToString();
}
