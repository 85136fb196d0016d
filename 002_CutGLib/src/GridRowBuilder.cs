using System;
using System.Text;

/// <summary>
/// Builds the output rows for each group of items
/// </summary>
/// 
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class GridRowBuilder : ReportBase
{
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

    private void put( ReportRow ln )
    {
        // Coordinates use the invariant culture so the decimal separator stays the same whatever
        // the machine locale is.
        startX = ln.GetX().ToString( CultureSettings.Invariant );
        startY = ln.GetY().ToString( CultureSettings.Invariant );
        // A positive width makes a horizontal segment from X to X plus width at the same Y;
        // otherwise the segment is vertical, from Y to Y plus height at the same X.
        if ( ( ln.GetWidth() > 0 ) )
        {
            endX = ( ln.GetX() + ln.GetWidth() ).ToString( CultureSettings.Invariant );
            endY = startY;
        }
        else
        {
            endX = startX;
            endY = ( ln.GetY() + ln.GetHeight() ).ToString( CultureSettings.Invariant );
        }
        WriteRow( startX, startY, endX, endY );
        // The numeric line takes the full width and height together, so it is not split into
        // horizontal or vertical like the text values.
        WriteLabelBox( ln.GetX(), ln.GetY(), ( ln.GetX() + ln.GetWidth() ), ( ln.GetY() + ln.GetHeight() ), ln.GetLabel() );
    }

    protected override void RenderSection( int layerIndex )
    {
        IntList lrThisLayer = RowSource.GetBucket(Source.GetKind());
        Title = string.Format(StringTable.GetString(-142432893), (object)StringTable.GetString(-142432650), (object)(layerIndex + 1));

        // The blank entry is written before the group's rows.
        if (blankLayer)
        {
            WriteStatistics();
        }

        for (int ln = 0; ln < lrThisLayer.Count(); ln++)
        {
            ReportRow lineThis = (ReportRow)GetItemList().GetAt( lrThisLayer.GetItem( ln ) );

            put( lineThis );
        }
    }

    protected override void ScaleDown()
    {
        base.ScaleDown();

        MinGap /= 2;
    }
}
