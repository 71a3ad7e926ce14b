using System.Windows;
using System.Windows.Interop;
using BelbeTia.Core.Win32;

namespace BelbeTia.Controls.WPF
{
    /// <summary>
    /// Shapes of skinned windows.
    /// </summary>
    public static class SkinnedWindow
    {
        /// <summary>
        /// Makes region, given in device pixels relative to the window's client area, the visible
        /// shape of the window. Does nothing for a null window or one that has no handle yet.
        /// </summary>
        public static void SetWindowClientRegion(Window window, System.Drawing.Region region)
        {
            if (window == null)
                return;
            System.IntPtr hwnd = new WindowInteropHelper(window).Handle;
            PresentationSource source = PresentationSource.FromVisual(window);
            if (hwnd == System.IntPtr.Zero || source == null)
                return;

            // A window region is relative to the window's top left corner, which lies above and
            // left of the client area by the frame. Left and Top give that corner only for a
            // placed window in its normal state (a maximized window keeps its restore position).
            Point client = window.PointToScreen(new Point(0, 0));
            Point corner = client;
            if (window.WindowState == WindowState.Normal && !double.IsNaN(window.Left) && !double.IsNaN(window.Top))
                corner = new Point(ScaleUI.XToDevice(window.Left), ScaleUI.YToDevice(window.Top));
            using (System.Drawing.Region windowRegion = region.Clone())
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(hwnd))
            {
                windowRegion.Translate((int)System.Math.Round(client.X - corner.X), (int)System.Math.Round(client.Y - corner.Y));
                // The window owns the region handle once it is set; it is freed here only if it
                // could not be set.
                System.IntPtr hrgn = windowRegion.GetHrgn(g);
                if (Win32Helper.SetWindowRgn(hwnd, hrgn, true) == 0)
                    windowRegion.ReleaseHrgn(hrgn);
            }
        }
    }
}
