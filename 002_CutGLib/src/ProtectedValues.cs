/*
 * Setters for this partial class's stored values, each checking that the object is not locked
 * before writing the field; the third and fourth setters also call Refresh afterwards. Defining
 * TRACE keeps the Trace.Assert checks compiled into this file.
 */
#define TRACE

[global::System.Runtime.InteropServices.ComVisible(false)]
public partial class ProtectedValues {
    public void SetFirstValue(double value) {
        System.Diagnostics.Trace.Assert(!IsLocked(), AssertMessages.GetMessage(1376675886));
        this.m_fFirstValue = value;
    }
    public void SetSecondValue(double value) {
        System.Diagnostics.Trace.Assert(!IsLocked(), AssertMessages.GetMessage(1376675886));
        this.m_fSecondValue = value;
    }
    public void SetIndex(int nValue) {
        System.Diagnostics.Trace.Assert(!IsLocked(), AssertMessages.GetMessage(1376675886));
        this.m_nIndex = nValue;
    }
    public void SetThirdValueAndRefresh(double value) {
        System.Diagnostics.Trace.Assert(!IsLocked(), AssertMessages.GetMessage(1376675886));
        m_fThirdValue = value;
        // Refresh runs only after the field is assigned, so it sees the new value.
        Refresh();
    }
    public void SetFourthValueAndRefresh(double value) {
        System.Diagnostics.Trace.Assert(!IsLocked(), AssertMessages.GetMessage(1376675886));
        m_fFourthValue = value;
        Refresh();
    }
}
