/*
 * Holds a placed part in a layout: its size, its position on the stock and, once matched, its
 * order. Bar results fill only Len, X and the order fields.
 */
namespace Optimizer
{
    public class Part
    {
        private double len;

        public double Len
        {
            get { return len; }
            set { len = value; }
        }
        private int orderId;

        public int OrderId
        {
            get { return orderId; }
            set { orderId = value; }
        }
        private string orderCode;

        public string OrderCode
        {
            get { return orderCode; }
            set { orderCode = value; }
        }
        private double wid;

        public double Wid
        {
            get { return wid; }
            set { wid = value; }
        }
        private double x;

        public double X
        {
            get { return x; }
            set { x = value; }
        }
        private double y;

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Set from the engine for panel parts only; bar parts keep false.
        /// </summary>
        private bool rotated;

        public bool Rotated
        {
            get { return rotated; }
            set { rotated = value; }
        }
    }
}
