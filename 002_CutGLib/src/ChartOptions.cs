/*
 * Setters for chart scale, precision and value bounds, each asserting that no search is running
 * before storing the value; TRACE is defined so these Trace.Assert checks stay compiled in.
 * Changing either bound also recomputes the grid properties.
 */
#define TRACE
using System.Runtime.InteropServices;

[ComVisible(false)]
public partial class ChartOptions {

    public void SetScaleX(double scaleX) {
        System.Diagnostics.Trace.Assert(!IsSearching(), Messages.GetSystemErrorString(1160413149));
        this.scaleX = scaleX;
    }

    public void SetScaleY(double scaleY) {
        System.Diagnostics.Trace.Assert(!IsSearching(), Messages.GetSystemErrorString(1160413149));
        this.scaleY = scaleY;
    }

    public void SetPrecision(int precision) {
        System.Diagnostics.Trace.Assert(!IsSearching(), Messages.GetSystemErrorString(1160413149));
        this.precision = precision;
    }

    public void SetLowerBound(double lowerBound) {
        System.Diagnostics.Trace.Assert(!IsSearching(), Messages.GetSystemErrorString(1160413149));
        this.lowerBound = lowerBound;
        // Runs after the field is stored, so the grid is derived from the new lower bound.
        EstablishGridProperties();
    }

    public void SetUpperBound(double upperBound) {
        System.Diagnostics.Trace.Assert(!IsSearching(), Messages.GetSystemErrorString(1160413149));
        this.upperBound = upperBound;
        EstablishGridProperties();
    }
}
