/// <summary>
/// Mutable rectangle of doubles at X, Y; Right and Bottom are computed on each call by adding Width
/// or Height to the origin.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public struct RectangleD
{
    public double X;
    public double Y;
    public double Width;
    public double Height;

    public RectangleD(double x, double y, double w, double h)
    {
        X = x;
        Y = y;
        Width = w;
        Height = h;
    }

    public double Right()
    {
        return X + Width;
    }

    public double Bottom()
    {
        return Y + Height;
    }
}
