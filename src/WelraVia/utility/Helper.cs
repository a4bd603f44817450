using System;

namespace org.renlarex.utility
{
    /// <summary>
    /// small conversions
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// the angle of a slope given in percent: atan(percent / 100), in degrees, or in radians when bRadians
        /// </summary>
        public static double getDegreesSlopeFromPercent(double slopeInPercent, bool bRadians)
        {
            double radians = Math.Atan(slopeInPercent / 100.0);
            return bRadians ? radians : radians * 180.0 / Math.PI;
        }
    }
}
