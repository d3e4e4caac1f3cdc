/*
 * Geometry helpers for WPF points: turning an angle and radius into a point, and shifting a point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZalnoVel.Common.Datas;
using static ZalnoVel.Common.Utils.GlobalTrace;

namespace ZalnoVel.UI
{
    public static class UIUtils
    {
        public static Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // The 90-degree shift maps 0 to (0, -radius), straight up in y-down screen space; 90
            // gives (radius, 0).
            double angleInRadians = (Math.PI / 180) * (angle - 90);
            double x = radius * Math.Cos(angleInRadians);
            double y = radius * Math.Sin(angleInRadians);
            return new Point(x, y);
        }

        public static Point Offset(this Point point, double X, double Y)
        {
            return new Point(point.X + X, point.Y + Y);
        }
    }
}
