/*
 * Plain mutable filter settings: enable, type, frequency, gain, Q and slope.
 */
namespace PMComponents
{
    public struct LACFilter
    {
        public bool Enable;
        public string Type;
        public int Freq;
        public double Gain;
        public double Q;
        public double Slope;
    }
}
