using DDO;
using Xunit;

namespace Tests.DDO
{
    /// <summary>A color picked in the previewer is matched to a material's ID colors by their
    /// distance in L*a*b*.</summary>
    public class ColorTests
    {
        static double[] Lab(byte r, byte g, byte b)
        {
            double[] xyz = BasecolorSeparator.RGBToXYZ(r, g, b);
            return BasecolorSeparator.XYZToLAB(xyz[0], xyz[1], xyz[2]);
        }

        [Fact]
        public void SRGBColorsGiveTheirLab()
        {
            Assert.Equal(new[] { 100.0, 0, 0 }, Lab(255, 255, 255), new Tolerance(0.05));
            Assert.Equal(new[] { 0.0, 0, 0 }, Lab(0, 0, 0), new Tolerance(0.05));
            Assert.Equal(new[] { 53.24, 80.09, 67.20 }, Lab(255, 0, 0), new Tolerance(0.05));
            Assert.Equal(new[] { 32.30, 79.19, -107.86 }, Lab(0, 0, 255), new Tolerance(0.05));
        }

        sealed class Tolerance : System.Collections.Generic.IEqualityComparer<double>
        {
            readonly double tolerance;
            public Tolerance(double tolerance) { this.tolerance = tolerance; }
            public bool Equals(double x, double y) => System.Math.Abs(x - y) <= tolerance;
            public int GetHashCode(double value) => 0;
        }
    }
}
