/// <summary>
/// Holds display options (line width, grid and label flags, title, footer and two scale factors)
/// and moves them to and from a settings store through the read and write helpers inherited from
/// SettingsBase. LoadFromStore and SaveToStore each run the base step first, then handle the same
/// five values under the same StringTable keys; Title and Footer are not stored. CopyFrom takes
/// every field from another instance, including its section, key and store.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class DisplaySettings : SettingsBase
{
    public DisplaySettings()
    {
    }

    protected override void LoadFromStore()
    {
        base.LoadFromStore();
        this.lineWidth = this.ReadInt(StringTable.Get(-142433986));
        this.showGrid = this.ReadBool(StringTable.Get(-142433816));
        // showLabels is read with an explicit default of true; lineWidth, showGrid and the scales
        // use the helpers' own defaults.
        this.showLabels = this.ReadBool(StringTable.Get(-142433829), true);
        this.ScaleX = this.ReadDouble(StringTable.Get(-142433845));
        this.ScaleY = this.ReadDouble(StringTable.Get(-142433862));
    }

    protected override void SaveToStore()
    {
        base.SaveToStore();
        this.WriteInt(StringTable.Get(-142433986), this.lineWidth);
        this.WriteBool(StringTable.Get(-142433816), this.showGrid);
        this.WriteBool(StringTable.Get(-142433829), this.showLabels);
        this.WriteDouble(StringTable.Get(-142433845), this.ScaleX);
        this.WriteDouble(StringTable.Get(-142433862), this.ScaleY);
    }

    /// <summary>
    /// After the copy this instance reads and writes the same store, section and key as source, so
    /// a later SaveToStore writes to source's place.
    /// </summary>
    public virtual void CopyFrom(DisplaySettings source)
    {
        this.SetSection(source.GetSectionName());
        this.SetSection(source.GetSection());
        this.SetKey(source.GetKey());
        this.lineWidth = source.GetLineWidth();
        this.showGrid = source.GetShowGrid();
        this.showLabels = source.GetShowLabels();
        this.Footer = source.Footer;
        this.Title = source.Title;
        this.ScaleX = source.ScaleX;
        this.ScaleY = source.ScaleY;
        this.SetStore(source.GetStore());
    }

    public int GetLineWidth()
    {
        return this.lineWidth;
    }

    public void SetLineWidth(int value)
    {
        this.lineWidth = value;
    }

    public bool GetShowGrid()
    {
        return this.showGrid;
    }

    public void SetShowGrid(bool value)
    {
        this.showGrid = value;
    }

    public bool GetShowLabels()
    {
        return this.showLabels;
    }

    public void SetShowLabels(bool value)
    {
        this.showLabels = value;
    }

    public string Title = string.Empty;
    public string Footer = string.Empty;
    /// <summary>
    /// These values stand until LoadFromStore runs: width 1, with grid and labels shown.
    /// </summary>
    private int lineWidth = 1;
    private bool showGrid = true;
    private bool showLabels = true;
    public double ScaleX;
    public double ScaleY;
}
