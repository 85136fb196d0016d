/*
 * A cut or waste segment of linear stock, drawn as a band at the top of the canvas. Its position
 * and length are scaled, its height stays at LINE_Length pixels, and its caption is its length.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ExampleCutGLib {
    public class Part_Line : Part_Base {
        public const float LINE_Length = 50;

        private double fLength;
        private string fCaption = "";

        public Part_Line(double aX, double aLength, bool aIsWaste)
            : base(aIsWaste) {
            fX = aX;
            fLength = aLength;
            fCaption = fLength.ToString();
        }

        public override void Draw(double aScale, Graphics aCanvas) {
            float px = (float)(fX * aScale);
            float w = (float)(fLength * aScale);

            aCanvas.FillRectangle(fRectBrush, px, 0, w, LINE_Length);
            aCanvas.DrawRectangle(fRectPen, px, 0, w, LINE_Length);
            PaintText(aCanvas, fCaption, px, 2, w, LINE_Length);
        }
    }
}
