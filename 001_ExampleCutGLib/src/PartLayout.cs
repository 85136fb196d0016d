/*
 * Describes one stock piece and the parts cut from it, and paints them at a given scale. Parts are
 * kept in the order they are added and drawn in that order, so later parts paint over earlier ones
 * where they overlap.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ExampleCutGLib {
    public class PartLayout {
        private List<Part_Base> fParts = new List<Part_Base>();

        public double fWidth;
        public double fLength = Part_Line.LINE_Length;
        public string fCaption = "";
        private int fStockCount;

        public PartLayout(int aStockCount, double aWidth, double aLength) {
            fStockCount = aStockCount;
            fWidth = aWidth;
            fLength = aLength;
            fCaption = string.Format("Sheet Count={0}; Width={1}; Length={2}", fStockCount, fWidth, fLength);
        }

        /// <summary>
        /// For linear stock the stock length is stored in fWidth and the height is the fixed band
        /// LINE_Length, so LayoutList scales a 2000-long bar on an 800 by 600 canvas by
        /// min(800/2000, 600/50) = 0.4.
        /// </summary>
        public PartLayout(int aStockCount, double aLength) {
            fStockCount = aStockCount;
            fWidth = aLength;
            fLength = Part_Line.LINE_Length;
            fCaption = string.Format("Stock Count={0}; Length={1}", fStockCount, fWidth);
        }

        public void AddLinearPart(double aX, double aLength) {
            fParts.Add(new Part_Line(aX, aLength, false));
        }

        public void AddLinearWastePart(double aX, double aLength) {
            fParts.Add(new Part_Line(aX, aLength, true));
        }

        public void AddRectPart(double aX, double aY, double aWidth, double aLength, bool aRotated) {
            fParts.Add(new Part_Rect(aX, aY, aWidth, aLength, false, aRotated));
        }

        public void AddRectWastePart(double aX, double aY, double aWidth, double aLength) {
            fParts.Add(new Part_Rect(aX, aY, aWidth, aLength, true, false));
        }

        public void Draw(double aScale, Graphics aCanvas) {
            for (int i = 0; i < fParts.Count; i++) {
                fParts[i].Draw(aScale, aCanvas);
            }
        }
    }
}
