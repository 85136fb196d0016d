/// <summary>
/// Renders the rows of one layer as console text. For each index in a bucket, RenderSection looks
/// up a ReportRow. WriteRow turns that row's corners into invariant-culture strings and stores them
/// in the shared fields leftText, topText, rightText and bottomText. WriteShape and WriteEdges then
/// read those fields, so WriteRow has to set them first. Before the loop, a section title is
/// formatted and statistics are written.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ReportWriter : ReportBase {
	public ReportWriter(SortableItemList stocks) : base(stocks) {
	}
	/// <summary>
	/// The row parameter is unused here. Output is fixed table strings interleaved with titleText
	/// and with each corner field written twice, all of which come from fields set by WriteRow.
	/// </summary>
	private void WriteShape(ReportRow row) {
		ConsoleOut.WriteLine(StringTable.Get(-142433016));
		ConsoleOut.WriteLine(StringTable.Get(-142432426));
		ConsoleOut.WriteLine(StringTable.Get(-142432592));
		ConsoleOut.WriteLine(titleText);
		ConsoleOut.WriteLine(StringTable.Get(-142432657));
		ConsoleOut.WriteLine(StringTable.Get(-142432509));
		ConsoleOut.WriteLine(StringTable.Get(-142432847));
		ConsoleOut.WriteLine(leftText);
		ConsoleOut.WriteLine(StringTable.Get(-142432857));
		ConsoleOut.WriteLine(topText);
		ConsoleOut.WriteLine(StringTable.Get(-142432596));
		ConsoleOut.WriteLine(StringTable.Get(-142432622));
		ConsoleOut.WriteLine(StringTable.Get(-142432616));
		ConsoleOut.WriteLine(rightText);
		ConsoleOut.WriteLine(StringTable.Get(-142432626));
		ConsoleOut.WriteLine(topText);
		ConsoleOut.WriteLine(StringTable.Get(-142432396));
		ConsoleOut.WriteLine(StringTable.Get(-142432622));
		ConsoleOut.WriteLine(StringTable.Get(-142432422));
		ConsoleOut.WriteLine(leftText);
		ConsoleOut.WriteLine(StringTable.Get(-142432448));
		ConsoleOut.WriteLine(bottomText);
		ConsoleOut.WriteLine(StringTable.Get(-142432458));
		ConsoleOut.WriteLine(StringTable.Get(-142432622));
		ConsoleOut.WriteLine(StringTable.Get(-142432452));
		ConsoleOut.WriteLine(rightText);
		ConsoleOut.WriteLine(StringTable.Get(-142432478));
		ConsoleOut.WriteLine(bottomText);
		ConsoleOut.WriteLine(StringTable.Get(-142432472));
		ConsoleOut.WriteLine(StringTable.Get(-142432622));
	}
	/// <summary>
	/// Traces a closed loop: the top edge from left to right, then down the right side, back along
	/// the bottom, and up the left side to the start. For x=10, y=20, w=5, h=3 the corners are
	/// (10,20), (15,20), (15,23) and (10,23).
	/// </summary>
	private void WriteEdges(ReportRow row) {
		DrawLine(leftText, topText, rightText, topText);
		DrawLine(rightText, topText, rightText, bottomText);
		DrawLine(rightText, bottomText, leftText, bottomText);
		DrawLine(leftText, bottomText, leftText, topText);
	}
	private void WriteRow(ReportRow row) {
		// The invariant culture keeps number formatting the same whatever the machine's locale is.
		leftText = row.GetX().ToString(CultureSettings.InvariantCulture);
		topText = row.GetY().ToString(CultureSettings.InvariantCulture);
		// Right is x plus width, so x 10 with width 5 gives "15". Bottom is built the same way
		// from y and height.
		rightText = (row.GetX() + row.GetWidth()).ToString(CultureSettings.InvariantCulture);
		bottomText = (row.GetY() + row.GetHeight()).ToString(CultureSettings.InvariantCulture);
		WriteShape(row);
		WriteEdges(row);
		// Unlike the edges, this call takes numbers rather than strings and passes the row's label.
		WriteLabelBox(row.GetX(), row.GetY(), row.GetX() + row.GetWidth(), row.GetY() + row.GetHeight(), row.GetLabel());
	}
	protected override void RenderSection(int iLayer)
	{
		// The bucket is chosen by Source.GetKind().
		IntList positions = RowSource.GetBucket(Source.GetKind());
		// iLayer is zero-based and is shown one-based, so layer 0 appears as 1.
		titleText = string.Format(StringTable.Get(-142432893), StringTable.Get(-142432650), iLayer+1);
		WriteStatistics();
		{
			ReportRow row;
			int i = 0;
			while (i < positions.Count()) {
				// positions holds indexes into the item list, not the rows themselves.
				row = (ReportRow)this.GetItemList().GetAt(positions.GetItem(i));
				WriteRow(row);
				i++;
			}
		}
	}
}
