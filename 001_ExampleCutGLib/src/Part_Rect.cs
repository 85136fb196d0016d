/*
 * A cut or waste rectangle on a sheet, filled, outlined and captioned with its sizes at the given
 * scale.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ExampleCutGLib {
    public class Part_Rect : Part_Base {
        private double fWidth;
        private double fLength;
        private string fCaption = "";

        public Part_Rect(double aX, double aY, double aWidth, double aLength, bool aIsWaste, bool aRotated) 
            : base(aIsWaste) {
            fX = aX;
            fY = aY;

            // A rotated part swaps width and length for drawing but keeps the given sizes in the
            // caption and adds a marker: 300 by 100 rotated is drawn 100 wide and 300 long and
            // captioned W=300, L=100, (90°).
            if (aRotated) {
                fWidth = aLength;
                fLength = aWidth;
                fCaption = string.Format("W={0}\nL={1}\n(90°)", aWidth, aLength);
            } else {
                fWidth = aWidth;
                fLength = aLength;
                fCaption = string.Format("W={0}\nL={1}", aWidth, aLength);
            }
        }

        public override void Draw(double aScale, Graphics aCanvas) {
            float px = (float)(fX * aScale);
            float py = (float)(fY * aScale);
            float pWidth = (float)(fWidth * aScale);
            float pLength = (float)(fLength * aScale);

            aCanvas.FillRectangle(fRectBrush, px, py, pWidth, pLength);
            aCanvas.DrawRectangle(fRectPen, px, py, pWidth, pLength);

            PaintText(aCanvas, fCaption, px, py, pWidth, pLength);
        }
    }
}
