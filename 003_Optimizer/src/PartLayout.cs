/*
 * Keeps drawable pieces for cut layouts and paints one layout at a time. PartLayout holds a
 * layout's Part_Line or Part_Rect pieces in the order added and draws them at one scale.
 * LayoutList holds the layouts and the index of the one to show. A panel layout uses its stock
 * width and length. A bar layout stores the bar length as its width and the fixed LINE_Length as
 * its length, so scaling fits the bar across the drawing area.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System;
namespace Optimizer
{

    public class PartLayout
    {
        private int fStockCount;
        public double fWidth;
        public double fLength = Part_Line.LINE_Length;
        private List<Part_Base> fParts = new List<Part_Base>();
        public string fCaption = "";

        public PartLayout(int aStockCount, double aWidth, double aLength)
        {
            fStockCount = aStockCount;
            fWidth = aWidth;
            fLength = aLength;
            // {2} is the length and {1} the width, so the caption names length first.
            fCaption = string.Format("此方法需要 {0}块 长为{2} 宽为{1} 的板材。", fStockCount.ToString(),
                this.fWidth.ToString(), this.fLength.ToString());
        }
        public PartLayout(int aStockCount, double aLength)
        {
            fStockCount = aStockCount;
            fWidth = aLength;
            fLength = Part_Line.LINE_Length;
            fCaption = string.Format("当前方法需板材总数={0}; 长={1}", fStockCount.ToString(),
                this.fWidth.ToString());
        }

        public void AddLinearPart(double aX, double aLength, string orderCode)
        {
            fParts.Add(new Part_Line(aX, aLength, orderCode, false));
        }

        public void AddLinearWastePart(double aX, double aLength, string orderCode)
        {
            fParts.Add(new Part_Line(aX, aLength, orderCode, true));
        }
        public void AddRectPart(double aX, double aY, double aWidth, double aLength, string orderCode, bool aRotated)
        {
            fParts.Add(new Part_Rect(aX, aY, aWidth, aLength, orderCode, false, aRotated));
        }

        public void AddRectWastePart(double aX, double aY, double aWidth, double aLength, string orderCode)
        {
            fParts.Add(new Part_Rect(aX, aY, aWidth, aLength, orderCode, true, false));
        }

        public void Draw(double aScale, Graphics aCanvas)
        {
            for (int i = 0; i < fParts.Count; i++)
            {
                fParts[i].Draw(aScale, aCanvas);
            }
        }
    }


    public class LayoutList
    {
        /// <summary>
        /// -1 means no layout is chosen, and both Draw overloads return without drawing until
        /// CurrentLayout is set.
        /// </summary>
        private int fCurrentLayout = -1;
        private List<PartLayout> fLayouts = new List<PartLayout>();
        public PartLayout AddRectLayout(int aStockCount, double aWidth, double aLength)
        {
            PartLayout aLayout = new PartLayout(aStockCount, aWidth, aLength);
            fLayouts.Add(aLayout);
            return aLayout;
        }

        public PartLayout AddLinearLayout(int aStockCount, double aLength)
        {
            PartLayout aLayout = new PartLayout(aStockCount, aLength);
            fLayouts.Add(aLayout);
            return aLayout;
        }

        public PartLayout this[int aIndex]
        {
            get
            {
                return fLayouts[aIndex];
            }
        }

        public void Draw(Graphics aCanvas, int aWidth, int aLength)
        {
            if ((fLayouts.Count == 0) || (fCurrentLayout == -1))
            {
                return;
            }

            PartLayout aLayout = fLayouts[fCurrentLayout];
            // Taking the smaller ratio keeps the whole stock inside the area. Example: a 600 by
            // 400 area and 2440 by 1220 stock give min(0.246, 0.328) = 0.246. A 6000 bar in the
            // same area gives min(0.1, 400/45) = 0.1.
            double aScale = Math.Min(aWidth / aLayout.fWidth, aLength / aLayout.fLength);
            aLayout.Draw(aScale, aCanvas);
        }
        public void Draw(Graphics aCanvas, int aWidth, int aLength, int currentlayout)
        {
            if ((fLayouts.Count == 0) || (fCurrentLayout == -1))
            {
                return;
            }

            // Draws the given index, which must be in range, and still needs CurrentLayout to be
            // set, as checked above.
            PartLayout aLayout = fLayouts[currentlayout];
            double aScale = Math.Min(aWidth / aLayout.fWidth, aLength / aLayout.fLength);
            aLayout.Draw(aScale, aCanvas);
        }
        public void Clear()
        {
            fLayouts.Clear();
            fCurrentLayout = -1;
        }

        public int CurrentLayout
        {
            get { return fCurrentLayout; }
            set
            {
                // Values outside 0..Count-1 are ignored and the old index stays.
                if ((value >= 0) && (value < Count))
                {
                    fCurrentLayout = value;
                }
            }

        }

        public int Count
        {
            get { return fLayouts.Count; }
        }

    }
}
