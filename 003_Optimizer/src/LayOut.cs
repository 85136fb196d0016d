/*
 * Holds one cutting layout as read from the engine: the stock it uses, how many stock pieces
 * repeat it, its placed parts and leftover pieces, and the material's item, thickness and colour.
 * Cut fills it and serialises it to JSON, so every public property appears in the output.
 */
using System.Collections.Generic;
namespace Optimizer
{
    public class LayOut
    {
        private string item;
        private decimal thick;
        private string color;

        public string Item
        {
            get { return item; }
            set { item = value; }
        }

        public decimal Thick
        {
            get { return thick; }
            set { thick = value; }
        }

        public string Color
        {
            get { return color; }
            set { color = value; }
        }
        private int layout;

        public int Layout
        {
            get { return layout; }
            set { layout = value; }
        }

        private double stockCount;

        public double StockCount
        {
            get { return stockCount; }
            set { stockCount = value; }
        }

        private double len;

        public double Len
        {
            get { return len; }
            set { len = value; }
        }

        private double wid;

        public double Wid
        {
            get { return wid; }
            set { wid = value; }
        }


        private double partsCount;

        public double PartsCount
        {
            get { return partsCount; }
            set { partsCount = value; }
        }

        /// <summary>
        /// Both lists start empty, so Cut adds parts and waste without creating the lists first.
        /// </summary>
        private List<Part> parts = new List<Part>();

        public List<Part> Parts
        {
            get { return parts; }
            set { parts = value; }
        }
        private List<Waste> was = new List<Waste>();

        public List<Waste> Was
        {
            get { return was; }
            set { was = value; }
        }
    }
}
