using System;

namespace DDO
{
    /// <summary>
    /// Colour conversions for matching a picked colour to a material's ID colours: sRGB to CIE XYZ
    /// to CIE L*a*b*, where the distance between two colours follows what the eye sees.
    /// </summary>
    public static class BasecolorSeparator
    {
        // The D65 white point, in the 0–100 scale RGBToXYZ returns.
        private const double WhiteX = 95.047;
        private const double WhiteY = 100.0;
        private const double WhiteZ = 108.883;

        /// <summary>
        /// X, Y and Z (0–100, D65) of an sRGB colour: white gives 95.047, 100, 108.883.
        /// </summary>
        public static double[] RGBToXYZ(byte red, byte green, byte blue)
        {
            double r = ToLinear(red);
            double g = ToLinear(green);
            double b = ToLinear(blue);

            return new double[]
            {
                (r * 0.4124 + g * 0.3576 + b * 0.1805) * 100,
                (r * 0.2126 + g * 0.7152 + b * 0.0722) * 100,
                (r * 0.0193 + g * 0.1192 + b * 0.9505) * 100
            };
        }

        /// <summary>
        /// L* (0–100), a* and b* of a colour given in the scale RGBToXYZ returns.
        /// </summary>
        public static double[] XYZToLAB(double x, double y, double z)
        {
            double fx = Pivot(x / WhiteX);
            double fy = Pivot(y / WhiteY);
            double fz = Pivot(z / WhiteZ);

            return new double[]
            {
                116 * fy - 16,
                500 * (fx - fy),
                200 * (fy - fz)
            };
        }

        /// <summary>
        /// Undoes the sRGB gamma: 0–255 to linear 0–1.
        /// </summary>
        private static double ToLinear(byte channel)
        {
            double value = channel / 255.0;
            return value > 0.04045 ? Math.Pow((value + 0.055) / 1.055, 2.4) : value / 12.92;
        }

        private static double Pivot(double ratio)
        {
            return ratio > 0.008856 ? Math.Pow(ratio, 1.0 / 3) : (7.787 * ratio) + (16.0 / 116);
        }
    }
}
