/*
 * A mutable value type holding three doubles, H, S and V, which the constructor sets in one call.
 */
namespace VelriMex.WPFControls.Core.Primitives
{
    internal struct HsvColor
    {
        public double H;
        public double S;
        public double V;

        public HsvColor(double h, double s, double v)
        {
            this.H = h;
            this.S = s;
            this.V = v;
        }
    }
}
