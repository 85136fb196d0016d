/*
 * Base for drawn layout pieces. It keeps the piece's position and waste flag, picks the fill brush
 * from that flag, and gives subclasses PaintText, which writes a caption through Win32 GDI calls
 * on the Graphics device context.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Optimizer
{
    public abstract class Part_Base
    {
        private const int DT_TOP = 0;

        private const int DT_LEFT = 0;

        private const int DT_CENTER = 1;

        private const int DT_RIGHT = 2;

        private const int DT_VCENTER = 4;

        private const int DT_BOTTOM = 8;

        private const int DT_WORDBREAK = 16;

        private const int DT_SINGLELINE = 32;

        private const int DT_EXPANDTABS = 64;

        private const int DT_TABSTOP = 128;

        private const int DT_NOCLIP = 256;

        private const int DT_EXTERNALLEADING = 512;

        private const int DT_CALCRECT = 1024;
        protected SolidBrush fRectBrush;
        protected bool fIsWaste;
        protected double fX;
        protected double fY;
        public abstract void Draw(double aScale, Graphics aCanvas);

        [DllImport("user32.dll", EntryPoint = "DrawText")]
        private static extern int DrawText(IntPtr hDC, string lpString, int nCount, ref Part_Base.Rect lpRect, uint uFormat);

        [DllImport("gdi32.dll", EntryPoint = "SetTextColor")]
        private static extern int SetTextColor(IntPtr hdc, int crColor);
        [DllImport("gdi32.dll", EntryPoint = "SetBkColor")]
        private static extern int SetBkColor(IntPtr hdc, int crColor);
        [DllImport("gdi32.dll", EntryPoint = "SelectObject", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(System.IntPtr hObject);

        // The system pens and brushes and one font serve every piece, so no piece makes drawing
        // objects of its own.
        protected Pen fTextPen = Pens.Black;
        protected Pen fRectPen = Pens.Navy;
        protected SolidBrush fTextBrush = (SolidBrush)Brushes.Black;
        protected static System.Drawing.Font fFont = new Font("Arial", 8);

        /// <summary>
        /// Field order matches the Win32 RECT that DrawText fills. The constructor rounds to whole
        /// pixels and uses Length as the height. Example: (3.6, 2, 10, 5) gives Left 4, Top 2,
        /// Right 14, Bottom 7.
        /// </summary>
        private struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;


            public Rect(float aX, float aY, float aWidth, float aLength)
            {
                Left = (int)System.Math.Round(aX); Top = (int)System.Math.Round(aY);
                Right = (int)System.Math.Round(aX + aWidth); Bottom = (int)System.Math.Round(aY + aLength);




            }





        }

        public Part_Base(bool aIsWaste)
        {

            fIsWaste = aIsWaste;
            // Waste pieces are filled Azure and parts LightBlue, and PaintText uses the same
            // colour as the text background.
            if (fIsWaste)
            {
                fRectBrush = (SolidBrush)Brushes.Azure;
            }
            else
            {
                fRectBrush = (SolidBrush)Brushes.LightBlue;
            }
        }
        /// <summary>
        /// Draws aText at the piece's top-left corner inset by 3 and 2 pixels, and only when its
        /// measured size fits within aWidth by aLength; otherwise nothing is written. The Graphics
        /// object must not be drawn on between GetHdc and ReleaseHdc, so subclasses fill and
        /// outline the piece before calling this.
        /// </summary>
        protected void PaintText(Graphics aCanvas, string aText, float aX, float aY, float aWidth, float aLength)
        {
            IntPtr hdc = aCanvas.GetHdc();
            try
            {

                // ToHfont makes a new GDI font. SelectObject returns the font it replaces, which
                // is kept in hFont.
                IntPtr hFont = SelectObject(hdc, fFont.ToHfont());
                try
                {
                    aX += 3; aY += 2;
                    Part_Base.Rect aRect = new Part_Base.Rect(0, 0, 0, 0);
                    // DT_CALCRECT only measures into aRect, starting from 0,0.
                    DrawText(hdc, aText, aText.Length, ref aRect, DT_CALCRECT);
                    if ((aRect.Bottom <= aLength) && (aRect.Right <= aWidth))
                    {
                        SetTextColor(hdc, ColorTranslator.ToWin32(fTextPen.Color));
                        SetBkColor(hdc, ColorTranslator.ToWin32(fRectBrush.Color));
                        aRect = new Part_Base.Rect(aX, aY, aWidth, aLength);
                        // DT_TOP is top-left. Line breaks in the caption start new lines because
                        // DT_SINGLELINE is not set.
                        DrawText(hdc, aText, aText.Length, ref aRect, DT_TOP);
                    }
                }
                finally
                {
                    // Selecting the earlier font back returns the one made by ToHfont, which is
                    // then deleted, so each call frees the font it created.
                    DeleteObject(SelectObject(hdc, hFont));
                }
            }
            finally
            {
                // The device context is released even if a GDI call throws, so the Graphics object
                // can be drawn on again.
                aCanvas.ReleaseHdc(hdc);
            }

        }

    }
}
