/*
 * Holds a list of stock layouts and paints the selected one onto a canvas. AddRectLayout and
 * AddLinearLayout return the new PartLayout so the caller can fill it with parts. CurrentLayout
 * then picks which layout Draw shows, and Clear empties the list and resets the selection to -1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ExampleCutGLib {
    public class LayoutList {
        private int fCurrentLayout = -1;

        private List<PartLayout> fLayouts = new List<PartLayout>();

        public PartLayout AddRectLayout(int aStockCount, double aWidth, double aLength) {
            PartLayout layout = new PartLayout(aStockCount, aWidth, aLength);
            fLayouts.Add(layout);
            return layout;
        }

        public PartLayout AddLinearLayout(int aStockCount, double aLength) {
            PartLayout layout = new PartLayout(aStockCount, aLength);
            fLayouts.Add(layout);
            return layout;
        }

        public PartLayout this[int aIndex] {
            get { return fLayouts[aIndex]; }
        }

        /// <summary>
        /// Fits the whole layout onto the canvas by taking the smaller of the two axis ratios,
        /// which keeps its proportions; a 2000 by 1000 sheet on an 800 by 600 canvas gets min(0.4,
        /// 0.6) = 0.4.
        /// </summary>
        public void Draw(Graphics aCanvas, int aWidth, int aLength) {
            if (fLayouts.Count == 0)
                return;

            if (fCurrentLayout == -1) {
                return;
            }

            var layout = fLayouts[fCurrentLayout];
            var scale = Math.Min(aWidth / layout.fWidth, aLength / layout.fLength);

            layout.Draw(scale, aCanvas);
        }

        public void Clear() {
            fLayouts.Clear();
            fCurrentLayout = -1;
        }

        public int CurrentLayout {
            get { return fCurrentLayout; }
            // Out-of-range values are ignored, so the selection stays -1 until a valid index is
            // set after layouts are added.
            set {
                if ((value >= 0) && (value < Count)) {
                    fCurrentLayout = value;
                }
            }
        }

        public int Count {
            get { return fLayouts.Count; }
        }
    }
}
