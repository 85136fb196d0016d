/*
 * Draws one bar piece as a rectangle from its scaled X at the top of the canvas, LINE_Length
 * pixels tall, with a caption of its unscaled length.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Optimizer
{
    public class Part_Line : Part_Base
    {

        /// <summary>
        /// Used unscaled as the drawn height and as the length of bar layouts in PartLayout.
        /// </summary>
        public const float LINE_Length = 45;
        private double fLength;
        private string fCaption = "";

        public Part_Line(double aX, double aLength, string orderId, bool aIsWaste)
            : base(aIsWaste)
        {
            fX = aX;
            fLength = aLength;
            fCaption = string.Format("长：{0}", this.fLength.ToString());
        }
        public override void Draw(double aScale, Graphics aCanvas)
        {
            float aX = (float)(fX * aScale);
            float aLength = (float)(fLength * aScale);


            aCanvas.FillRectangle(fRectBrush, aX, 0, aLength, LINE_Length);
            aCanvas.DrawRectangle(fRectPen, aX, 0, aLength, LINE_Length);
            PaintText(aCanvas, fCaption, aX, 2, aLength, LINE_Length);
        }
    }
}
