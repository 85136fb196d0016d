/*
 * Keeps an ordered list of Row objects that callers read by index, count, clear or resize.
 * Resizing keeps the surviving rows at their positions.
 */
using System;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
[System.Reflection.DefaultMember("Item")]
public sealed class RowCollection
{
    public RowCollection()
    {
    }

    public void Clear()
    {
        this.rows.Clear();
    }

    public Row GetRow(int index)
    {
        return (this.rows[index]);
    }

    public int GetRowCount()
    {
        return (this.rows.Count);
    }

    /// <summary>
    /// Going from 5 to 3 removes indexes 4 and 3, and going from 3 to 5 appends two new rows. A
    /// negative count empties the list.
    /// </summary>
    public void SetRowCount(int count)
    {
        int oldCount = this.rows.Count;

        for (int i = oldCount - 1; i >= count; i--)
        {
            this.rows.RemoveAt(i);
        }

        for (int j = oldCount; j < count; j++)
        {
            this.rows.Add(new Row());
        }
    }

    private List<Row> rows = new List<Row>();
}
