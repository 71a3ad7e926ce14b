/*
 * Converts between WPF's 96-per-inch units and device pixels using the screen's DPI, which is read
 * once when the class is first used. For example, a LOGPIXELSX of 144 gives a factor of 1.5, so
 * XToDevice(100) is 150 and XFromDevice(150) is 100.
 */
#region

using System;
using System.Runtime.CompilerServices;
using System.Windows;
using BelbeTia.Core.Diagnostics;
using BelbeTia.Core.Win32;

#endregion

namespace BelbeTia.Controls.WPF
{
    public static class ScaleUI
    {
        private static Point _scaleUI;

        static ScaleUI()
        {
            updateScale();
        }

        public static double XToDevice(double x)
        {
            return x * _scaleUI.X;
        }

        public static double YToDevice(double y)
        {
            return y * _scaleUI.Y;
        }

        public static double XFromDevice(double x)
        {
            return x / _scaleUI.X;
        }

        public static double YFromDevice(double y)
        {
            return y / _scaleUI.Y;
        }


        private static void updateScale()
        {
            // A zero window handle gives the screen's device context, which is released after both
            // axes are read.
            IntPtr hdc = Win32Helper.GetDC(IntPtr.Zero);
            _scaleUI.X = Win32Helper.GetDeviceCaps(hdc, DeviceCap.LOGPIXELSX) / 96.0;
            _scaleUI.Y = Win32Helper.GetDeviceCaps(hdc, DeviceCap.LOGPIXELSY) / 96.0;
            Win32Helper.ReleaseDC(IntPtr.Zero, hdc);
        }
    }
}
