/*
 * Id and label pair whose string form is just the label; with nullable checks off, the label and
 * so ToString may be null.
 */
#nullable disable

namespace com.fennozo.CRSGlobals.Models;

public sealed class VersionHistory
{
    private uint _id;
    private string _label;

    public VersionHistory()
    {
    }

    public VersionHistory(uint id, string label)
    {
        this._id = id;
        this._label = label;
    }

    public uint Id
    {
        get { return this._id; }
        set { this._id = value; }
    }

    public string Label
    {
        get { return this._label; }
        set { this._label = value; }
    }

    public override string ToString()
    {
        return _label;
    }
}
