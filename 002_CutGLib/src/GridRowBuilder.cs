/*
 * Turns each group's rows into output: RenderSection sets a one-based title, optionally writes
 * statistics, then hands each row to WriteCut, which writes a segment and a label box.
 */
using System;
using System.Text;

/// <summary>
/// Builds the output rows for each group of items
/// </summary>
/// 
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class GridRowBuilder : ReportBase
{
    /// <summary>
    /// When true, RenderSection calls WriteStatistics before the group's rows.
    /// </summary>
    private readonly bool blankLayer;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="items">Items to output</param>
    /// <param name="blank">Set true to insert a blank entry before every group</param>
    public GridRowBuilder( SortableItemList items, bool blank )
        : base( items )
    {
        this.blankLayer = blank;
    }

    private void WriteCut( ReportRow cut )
    {
        startX = cut.GetX().ToString( CultureSettings.InvariantCulture );
        startY = cut.GetY().ToString( CultureSettings.InvariantCulture );
        // A positive width gives a horizontal segment, otherwise a vertical one of the row's
        // height; for x=10, y=5, width=20 the end is (30, 5).
        if ( ( cut.GetWidth() > 0 ) )
        {
            endX = ( cut.GetX() + cut.GetWidth() ).ToString( CultureSettings.InvariantCulture );
            endY = startY;
        }
        else
        {
            endX = startX;
            endY = ( cut.GetY() + cut.GetHeight() ).ToString( CultureSettings.InvariantCulture );
        }
        WriteRow( startX, startY, endX, endY );
        // The box always spans x to x+width and y to y+height, whichever way the segment ran.
        WriteLabelBox( cut.GetX(), cut.GetY(), ( cut.GetX() + cut.GetWidth() ), ( cut.GetY() + cut.GetHeight() ), cut.GetLabel() );
    }

    protected override void RenderSection( int layerIndex )
    {
        IntList lrThisLayer = RowSource.GetBucket(Source.GetKind());
        // layerIndex is zero-based, so the title shows it plus one.
        Title = string.Format(StringTable.GetString(-142432893), (object)StringTable.GetString(-142432650), (object)(layerIndex + 1));

        if (blankLayer)
        {
            WriteStatistics();
        }

        for (int i = 0; i < lrThisLayer.Count(); i++)
        {
            // The bucket holds item-list indexes, looked up here.
            ReportRow lineThis = (ReportRow)GetItemList().GetAt( lrThisLayer.GetItem( i ) );

            WriteCut( lineThis );
        }
    }

    protected override void ScaleDown()
    {
        base.ScaleDown();

        // Halved after the base scaling runs.
        MinGap /= 2;
    }
}
