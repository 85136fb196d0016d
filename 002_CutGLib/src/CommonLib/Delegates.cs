/*
 * Declares the callback and interface signatures for ordering and scoring parts and stock,
 * comparing sizes, reading settings, and reporting calculation progress.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public delegate int PartOrderer(NodeGroup sheet, bool isNew);

[ComVisible(false)]
public delegate int StockOrderer(LayoutSpec part, bool isNew);

[ComVisible(false)]
public delegate int PartScorer(NodeGroup sheet);

[ComVisible(false)]
public delegate int SizeComparer(int left, int right);

[ComVisible(false)]
public interface ISettingStore
{
	string Value();

	void Value(int aIndex, object aPointer);
}

namespace CommonLib
{
	/// <summary>
	/// aStop is passed by ref so a handler can change the flag the caller reads back.
	/// </summary>
	public delegate void OnCalcState(ref bool aStop);
}
