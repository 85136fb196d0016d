/*
 * Base for drawable cut pieces. It holds the position, the waste flag and the shared drawing
 * objects, and gives subclasses PaintText, which writes a caption through Win32 GDI calls on the
 * canvas's device context. Subclasses fill and outline their own rectangle, then call PaintText
 * with the same pixel box so the caption sits inside it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExampleCutGLib {
    public abstract class Part_Base {
        /// <summary>
        /// Laid out as four ints in Left, Top, Right, Bottom order to match the RECT that DrawText
        /// reads and writes by reference; the constructor rounds a position and a size to edges.
        /// </summary>
        private struct Rect {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public Rect(float aX, float aY, float aWidth, float aLength) {
                Left = (int)Math.Round(aX);
                Top = (int)Math.Round(aY);
                Right = (int)Math.Round(aX + aWidth);
                Bottom = (int)Math.Round(aY + aLength);
            }
        }

        private const Int32 DT_TOP = 0x00000000;
        private const Int32 DT_LEFT = 0x00000000;
        private const Int32 DT_CENTER = 0x00000001;
        private const Int32 DT_RIGHT = 0x00000002;
        private const Int32 DT_VCENTER = 0x00000004;
        private const Int32 DT_BOTTOM = 0x00000008;
        private const Int32 DT_WORDBREAK = 0x00000010;
        private const Int32 DT_SINGLELINE = 0x00000020;
        private const Int32 DT_EXPANDTABS = 0x00000040;
        private const Int32 DT_TABSTOP = 0x00000080;
        private const Int32 DT_NOCLIP = 0x00000100;
        private const Int32 DT_EXTERNALLEADING = 0x00000200;
        private const Int32 DT_CALCRECT = 0x00000400;

        // The system pens and brushes and one font serve every piece, so no piece makes drawing
        // objects of its own.
        protected Pen fTextPen = Pens.Black;
        protected Pen fRectPen = Pens.Navy;
        protected SolidBrush fTextBrush = (SolidBrush)Brushes.Black;
        protected SolidBrush fRectBrush;
        protected static Font fFont = new Font("Arial", 8);

        protected bool fIsWaste;
        protected double fX;
        protected double fY;

        /// <summary>
        /// Waste pieces get a paler fill than real parts, and PaintText reuses the same color as
        /// the text background.
        /// </summary>
        public Part_Base(bool aIsWaste) {
            fIsWaste = aIsWaste;

            if (fIsWaste) {
                fRectBrush = (SolidBrush)Brushes.Azure;
            } else {
                fRectBrush = (SolidBrush)Brushes.LightBlue;
            }
        }

        public abstract void Draw(double aScale, Graphics aCanvas);

        protected void PaintText(
            Graphics aCanvas,
            string aText,
            float aX,
            float aY,
            float aWidth,
            float aLength) {

            // The Graphics object must not be used while its HDC is held, so the HDC is released
            // in the outer finally even if drawing fails.
            var hdc = aCanvas.GetHdc();
            try {
                var hFont = fFont.ToHfont();
                // The GDI font made by ToHfont is selected in, and the inner finally selects the
                // old font back and deletes the made one, because a font that is still selected
                // can't be deleted.
                var oldFont = SelectObject(hdc, hFont);
                try {
                    // Insets the box by 3 pixels on each side and 2 at top and bottom so the text
                    // clears the outline.
                    aX += 3;
                    aY += 2;
                    aWidth -= 6;
                    aLength -= 4;

                    Rect R = new Rect(0, 0, 0, 0);
                    // DT_CALCRECT only measures: starting from an empty rectangle, R comes back
                    // holding the text's extent and nothing is drawn.
                    DrawText(hdc, aText, aText.Length, ref R, DT_CALCRECT);

                    // Captions that don't fit are skipped rather than clipped; a caption 40 wide
                    // in a part 44 pixels wide has only 38 left after the inset, so nothing is
                    // drawn.
                    if ((R.Bottom <= aLength) && (R.Right <= aWidth)) {
                        SetTextColor(hdc, ColorTranslator.ToWin32(fTextPen.Color));
                        SetBkColor(hdc, ColorTranslator.ToWin32(fRectBrush.Color));
                        R = new Rect(aX, aY, aWidth, aLength);
                        DrawText(hdc, aText, aText.Length, ref R, DT_TOP);
                    }
                }
                finally {
                    DeleteObject(SelectObject(hdc, oldFont));
                }
            }
            finally {
                aCanvas.ReleaseHdc(hdc);
            }
        }

        [DllImport("User32.DLL")]
        private static extern int DrawText(IntPtr hDC, string lpString, int nCount,
           ref Rect lpRect, uint uFormat);

        [DllImport("GDI32.dll")]
        private static extern int SetTextColor(IntPtr hdc, int crColor);

        [DllImport("GDI32.dll")]
        private static extern int SetBkColor(IntPtr hdc, int crColor);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
