/*
 * Holds a leftover piece of stock after cutting. Panel layouts fill all four values, and bar
 * layouts set only Len and X, leaving Wid and Y at 0.
 */
namespace Optimizer
{
    public class Waste
    {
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
        private double y;

        public double Y
        {
            get { return y; }
            set { y = value; }
        }
        private double x;

        public double X
        {
            get { return x; }
            set { x = value; }
        }
    }
}
