/*
 * Holds a growable list of ints in the public array items. The array's length is the allocated
 * capacity and can be larger than Count(). Counting, growing and reserving come from
 * IntCollection. The overridden hooks do the array work: they resize while keeping existing
 * values, copy from another collection whole, through an index map or by mask, compare and swap
 * two positions, shift a range, and reorder by a key. FillIdentity builds index lists in the form
 * that Permute and CopyMapped take as keys and maps.
 */
using System.Reflection;

[System.Runtime.InteropServices.ComVisible(false)]
[DefaultMember("Item")]
public sealed  class IntList : IntCollection
{
	#region Fields ...


	public int[] items;


	#endregion Fields


	#region Methods ...

	public IntList()
	{

	}
	/// <summary>
	/// When there are old values, they are copied to a temporary array first, because items is then
	/// replaced. Only the smaller of the two lengths is kept, so going from 8 slots to 5 keeps
	/// items[0..4] and drops the rest.
	/// </summary>
	protected override void Reallocate(int iOldCount, int iNewCount)
	{
		if (iOldCount > 0)
		{
			int iOldSize = items.Length;
			int[] anTemp = new int[iOldSize];
			for (int i = 0; i < iOldSize; ++i)
			{
				anTemp[i] = items[i];
			}
			items = new int[iNewCount];

			if (iOldSize > iNewCount)
			{
				iOldSize = iNewCount;
			}
			for (int i = 0; i < iOldSize; ++i)
			{
				items[i] = anTemp[i];
			}
		}
		else
		{
			items = new int[iNewCount];
		}
	}

	/// <summary>
	/// The source's Count() is copied element by element, so items must already hold at least that
	/// many slots. A source that is neither IntList nor ObjectArray leaves items untouched.
	/// </summary>
	protected override void CopyFrom(IntCollection iSrc)
	{
		if (iSrc is IntList)
		{
			IntList arrSrc = (IntList)iSrc;
			for (int i = 0; i < iSrc.Count(); ++i)
			{
				items [i] = arrSrc.items [i];
			}
		}
		else if (iSrc is ObjectArray)
		{
			ObjectArray arrSrc = (ObjectArray)iSrc;
			for (int i = 0; i < iSrc.Count(); ++i)
			{
				items [i] = (int)arrSrc.Values[i];
			}
		}
	}

	/// <summary>
	/// Each slot is filled as items[i] = source[map[i]]. For example, map {2,0} over source
	/// {10,20,30} gives {30,10}. The loop runs to the source's Count().
	/// </summary>
	protected override void CopyMapped(IntCollection iSrc, IntList iMap)
	{
		if (iSrc is IntList)
		{
			IntList arrSrc = (IntList)iSrc;
			for (int i = 0; i < iSrc.Count(); ++i)
			{
				items[i] = arrSrc.items[iMap.items[i]];
			}
		}
		else if (iSrc is ObjectArray)
		{
			ObjectArray arrSrc = (ObjectArray)iSrc;
			for (int i = 0; i < iSrc.Count(); ++i)
			{
				items[i] = (int)arrSrc.Values[iMap.items[i]];
			}
		}
	}

	protected override int CompareAt(int i1, int i2)
	{
		return items[i1].CompareTo(items[i2]);
	}

	/// <summary>
	/// The loop direction follows the shift so that overlapping ranges are not overwritten before
	/// they are read. Moving 0..2 to 1..3 copies from the end backwards.
	/// </summary>
	protected override void ShiftRange(int iFrom, int iTo, int iCount)
	{
		if (iFrom == iTo)
		{
			return;
		}
		if (iFrom < iTo)
		{
			for (int i = iCount - 1; i >= 0; --i)
			{
				items[iTo + i] = items[iFrom + i];
			}
		}
		else
		{
			for (int i = 0; i < iCount; ++i)
			{
				items[iTo + i] = items[iFrom + i];
			}
		}
	}

	/// <summary>
	/// Elements whose mask bit is set are packed to the front in their original order, with j
	/// counting the ones kept. The source must be an IntList.
	/// </summary>
	protected override void CopyWhere(IntCollection iSrc, System.Collections.BitArray bools)
	{
		int j;

		IntList arrSrc = (IntList)iSrc;

		j = 0;
		for (int i = 0; i < arrSrc.Count(); ++i)
		{
			if (bools[i] == true)
			{
				items [j] = arrSrc.items[i];
				++j;
			}
		}
	}

	/// <summary>
	/// A count of 3 gives {0,1,2}.
	/// </summary>
	public void FillIdentity(int count)
	{
		SetCount(count);

		for (int i = 0; i < Count(); ++i)
		{
			items[i] = i;
		}
	}

	public override void Swap(int i1, int i2)
	{
		int iTemp = items [i2];
		items [i2] = items [i1];
		items [i1] = iTemp;
	}

	/// <summary>
	/// Returns the slot the value went into, which is the old UsedLength.
	/// </summary>
	public int AddValue(int iValue)
	{
		if(UsedLength == Allocated)
		{
			this.Grow();
		}

		items[UsedLength] = iValue;
		int index = UsedLength;
		++UsedLength;

		return index;
	}

	/// <summary>
	/// Reserve runs first so that every target slot exists before the writes.
	/// </summary>
	public void AppendAll(IntList array)
	{
		Reserve(UsedLength + array.Count());

		for (int i = 0; i < array.Count(); ++i)
		{
			items [UsedLength + i] = array.items [i];
		}

		UsedLength += array.Count();
	}

	public override void RemoveAt(int i)
	{
		for (int j = i+1; j < Count(); ++j)
		{
			items [j - 1] = items [j];
		}
		
		SetCount(Count() - 1);
	}

	/// <summary>
	/// A snapshot is taken because items is overwritten while it is being read. The result is
	/// items[i] = old[key[i]].
	/// </summary>
	public override void Permute(IntList iKey)
	{
		int[] anTemp;
		anTemp = new int[Count()];
		int i = 0;
		for(; i < Count(); ++i)
		{
			anTemp[i] = items [i];
		}

		i = 0;
		for(; i < Count(); ++i)
		{
			items[i] = 
				anTemp[iKey.GetItem(i)];
		}
	}

	/// <summary>
	/// SetCount runs first, so UsedLength already counts the new slot and the shift can start at
	/// the last one.
	/// </summary>
	public void InsertAt(int i, int iValue)
	{
		SetCount(UsedLength + 1);

		for (int j = UsedLength - 1; j >= i + 1; --j)
		{
			items [j] = items [j - 1];
		}

		items [i] = iValue;
	}

	public int GetItem (int i)
	{
		return items [i];
	}

	public void SetItem (int i, int iValue)
	{
		items [i] = iValue;
	}

	#endregion Methods
}
