/*
 * Draws one panel piece as a filled, outlined rectangle at its scaled position and size, with its
 * width and length written inside when they fit.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Optimizer
{
    public class Part_Rect : Part_Base
    {
        private double fWidth;
        private double fLength;
        private string fCaption = "";

        public Part_Rect(double aX, double aY, double aWidth, double aLength, string orderId, bool aIsWaste, bool aRotated)
            : base(aIsWaste)
        {
            fX = aX;
            fY = aY;
            // A rotated part is drawn with width and length swapped, but the caption keeps the
            // order sizes and adds (90). Example: a part 300 wide and 500 long, rotated, is drawn
            // 500 by 300 and captioned with 300 as width, 500 as length and (90).
            if (aRotated)
            {
                fWidth = aLength;
                fLength = aWidth;
                fCaption = string.Format("宽={0}\n长={1}\n(90)", aWidth.ToString(), aLength.ToString());
            }
            else
            {
                fWidth = aWidth;
                fLength = aLength;
                fCaption = string.Format("宽={0}\n长={1}", aWidth.ToString(), aLength.ToString());
            }
        }
        public override void Draw(double aScale, Graphics aCanvas)
        {
            float aX = (float)(fX * aScale);
            float aY = (float)(fY * aScale);
            float aWidth = (float)(fWidth * aScale);
            float aLength = (float)(fLength * aScale);
            aCanvas.FillRectangle(fRectBrush, aX, aY, aWidth, aLength);
            aCanvas.DrawRectangle(fRectPen, aX, aY, aWidth, aLength);

            PaintText(aCanvas, fCaption, aX, aY, aWidth, aLength);
        }
    }
}
