/*
 * Wraps a value for display in a list. Its text comes from a function supplied by the caller, and
 * it carries a license flag that defaults to true.
 */
using System;

namespace com.fennozo.CRS.Windows.ViewModels;

public class ViewItem<T>
{
    private readonly Func<T, string> createDiplayText;

    public T Value { get; }

    public bool IncludedInLicense { get; set; } = true;

    internal ViewItem(T dataObject, Func<T, string> createDiplayText)
    {
        Value = dataObject;
        this.createDiplayText = createDiplayText;
    }

    internal ViewItem(T dataObject, Func<T, string> createDiplayText, bool includedInLicense) : this(dataObject, createDiplayText)
    {
        IncludedInLicense = includedInLicense;
    }
    public override string ToString() => createDiplayText(Value);
}
