/// <summary>
/// Integer counterpart of RectangleD: mutable X, Y, Width and Height, with Right and Bottom summed
/// from them on each call.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public struct RectangleI
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public RectangleI(int x, int y, int w, int h)
    {
        X = x;
        Y = y;
        Width = w;
        Height = h;
    }

    public int Right()
    {
        return X + Width;
    }

    public int Bottom()
    {
        return Y + Height;
    }
}
