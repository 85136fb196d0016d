/*
 * Material, Lost and info are plain data holders. Material groups stock by item, thickness and
 * color, and carries two lists of info pieces. Lost holds two integer counters. info describes one
 * piece by length, width, count, a second count and a name. The only member with its own logic is
 * Material.Id, which is computed from three other fields on every read. All other members only
 * store and return values, so any ordering of calls is fine.
 */
using System;
using System.Collections.Generic;

namespace Optimizer
{
    public class Material
    {
        /// <summary>
        /// Written by the Id setter but never read by the Id getter, so assigning Id has no effect
        /// on what Id returns.
        /// </summary>
        private String id;
        public String Id
        {
            get
            {
                // Rebuilt on every read, so materials with equal item, thickness and color share
                // an Id whatever their order or counts. For example, item "A", Thick 5.0m and
                // color "W" give "A-5.0-W", because decimal keeps its scale. A null item or color
                // formats as empty text, giving "-5.0-W".
                return String.Format("{0}-{1}-{2}", item, thick, color);
            }
            set { this.id = value; }
        }

        private Int32 orderId;
        public Int32 OrderId
        {
            get { return orderId; }
            set { orderId = value; }
        }

        private String order_Code;
        public String Order_Code
        {
            get { return order_Code; }
            set { order_Code = value; }
        }
        private Int32 rawCount;
        public Int32 RawCount
        {
            get { return rawCount; }
            set { rawCount = value; }
        }

        private Double rawLen;
        public Double RawLen
        {
            get { return rawLen; }
            set { rawLen = value; }
        }
        private String item;
        public String Item
        {
            get { return item; }
            set { item = value; }
        }
        private String color;
        public String Color
        {
            get { return color; }
            set { color = value; }
        }
        private Decimal thick;
        public Decimal Thick
        {
            get { return thick; }
            set { thick = value; }
        }
        /// <summary>
        /// Both lists start as null and this class never creates them, so a caller must assign a
        /// list before adding pieces to it.
        /// </summary>
        List<info> info;
        public List<info> Info
        {
            get { return info; }

            set { this.info = value; }
        }
        List<info> infoRaw;
        public List<info> InfoRaw
        {
            get { return infoRaw; }
            set { infoRaw = value; }
        }
    }
    /// <summary>
    /// Declared without an access modifier, so unlike Material and info it is internal and visible
    /// only inside this assembly.
    /// </summary>
    class Lost
    {
        private Int32 blade;
        public Int32 Blade
        {
            get { return blade; }
            set { blade = value; }

        }
        private Int32 remnant;
        public Int32 Remnant
        {
            get { return remnant; }
            set { remnant = value; }
        }
    }

    public class info
    {
        private Double len;
        public Double Len
        {
            get { return len; }
            set { len = value; }
        }
        private Double wid;
        public Double Wid
        {
            get { return wid; }
            set { wid = value; }
        }
        private Int32 count;
        public Int32 Count
        {
            get { return count; }
            set { count = value; }
        }
        private Int32 counttmp;
        public Int32 Counttmp
        {
            get { return counttmp; }
            set { counttmp = value; }
        }
        private String name;
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
