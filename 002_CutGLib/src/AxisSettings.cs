/*
 * Setters for an axis's minimum, maximum, step count and lower and upper bounds, each asserting
 * the settings are not locked before storing the value; only the two bound setters then call
 * ElementsUpdated.
 */
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;

[ComVisible(false)] public partial class AxisSettings
{
	public void SetMinimum(double _value)
	{
		Trace.Assert(!IsLocked(), Messages.GetString(-489833238));
		_minimum = _value;
	}

	public void SetMaximum(double _value)
	{
		Trace.Assert(!IsLocked(), Messages.GetString(-489833238));
		_maximum = _value;
	}

	public void SetStepCount(int _count)
	{
		Trace.Assert(!IsLocked(), Messages.GetString(-489833238));
		_stepCount = _count;
	}

	public void SetLowerBound(double _value)
	{
		Trace.Assert(!IsLocked(), Messages.GetString(-489833238));
		_lowerBound = _value;
		// The bound changes are passed on through ElementsUpdated, unlike minimum, maximum and
		// step count.
		ElementsUpdated();
	}

	public void SetUpperBound(double _value)
	{
		Trace.Assert(!IsLocked(), Messages.GetString(-489833238));
		_upperBound = _value;
		ElementsUpdated();
	}
}
