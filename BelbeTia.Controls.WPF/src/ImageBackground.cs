/*
 * Gives the enclosing Window a custom shape. The Image elements in this control's visual subtree
 * are wrapped in Tile objects, and the union of their regions becomes the window's client region.
 * The tile list is built lazily on the first arrange after each template change, together with a
 * search for the enclosing Window. Each arrange then recomputes the region and applies it through
 * SkinnedWindow. If a new template has no images, the region set earlier is removed. Nothing is
 * shaped in design mode or after an exception while collecting tiles.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Markup;
using BelbeTia.DataModel;
using BelbeTia.Core.Win32;

namespace BelbeTia.Controls.WPF
{
    public class ImageBackground : Control
    {
        private Visual visualBackground;
        /// <summary>
        /// Set when a template change discards tiles that had shaped the window, so the next
        /// arrange can clear the old region.
        /// </summary>
        private bool resetRegion = false;

        // Form the drawing color of the shape color for the window
        private System.Drawing.Color shapeColor = System.Drawing.Color.Magenta;
        /// <summary>
        /// Passed to each Tile when it is created; changing it later does not affect tiles already
        /// in the list.
        /// </summary>
        public System.Drawing.Color ShapeColor { get { return shapeColor; } set { shapeColor = value; } }

        static ImageBackground()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageBackground), new FrameworkPropertyMetadata(typeof(ImageBackground)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Clearing the list makes init rescan the new template on the next arrange.
            if(tileList.Count > 0)
                resetRegion = true;
            tileList.Clear();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size r = base.ArrangeOverride(arrangeBounds);
            // When the subtree holds no Image the list stays empty, so each arrange scans the tree
            // again.
            if(tileList.Count == 0)
                init();
            ApplyBackground();
            return r;
        }
        
        private void ApplyBackground()
        {
            // Design Time?
            if ((bool)GetValue(DesignerProperties.IsInDesignModeProperty))
                return;

            // No background to draw
            if (tileList.Count == 0)
            {
                // Only reset region if required
                if (resetRegion)
                    resetWindowRegion();
                return;
            }

            // False when init threw; the window region is then left as it was.
            if (shape)
            {
                // Obtain the created region
                System.Drawing.Region region = getRegion();
                SkinnedWindow.SetWindowClientRegion(visualBackground as Window, region);
            }
        }

        private bool shape = true;
        private List<Tile> tileList = new List<Tile>();

        private void init()
        {
            shape = true;
            try
            {
                // Obtain the visual background window
                getVisualBackground();
                // Generate the list of tiles
                getTiles(this);
            }
            catch (System.Exception)
            {
                // Disable shaping
                shape = false;
            }
        }

        /// <summary>
        /// Walks up from the visual parent to the nearest Window; if none is found, the field keeps
        /// its previous value.
        /// </summary>
        private void getVisualBackground()
        {
            for (DependencyObject ancestor = this.VisualParent; ancestor != null; ancestor = VisualTreeHelper.GetParent(ancestor))
            {
                if (ancestor is Window)
                {
                    visualBackground = ancestor as Visual;
                    return;
                }
            }
        }

        /// <summary>
        /// Depth-first, parent before children, so tiles are listed in visual tree order.
        /// </summary>
        private void getTiles(Visual visual)
        {
            // Null visual? return
            if (visual == null)
                return;

            // Add this tile to the list
            createTile(visual);

            // Loop through for children in the visual tree
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                Visual v = VisualTreeHelper.GetChild(visual, i) as Visual;
                getTiles(v);
            }
        }

        private void createTile(Visual visual)
        {
            // Skip non images for future potential optimizations
            if (!(visual is Image))
                return;

            Image image = (Image)visual;

            Tile tile = new Tile(image, ShapeColor);
            tileList.Add(tile);
        }

        private System.Drawing.Region getRegion()
        {
            // A new Region covers the whole plane, so it is emptied before the tile regions are
            // unioned into it.
            System.Drawing.Region fullRegion = new System.Drawing.Region();
            fullRegion.MakeEmpty();

            // Add all tiles
            foreach (Tile tile in tileList)
            {
                fullRegion.Union(tile.GetRegion(visualBackground));
            }

            return fullRegion;
        }

        private void resetWindowRegion()
        {
            // Cleared first so the region is reset only once per template change.
            resetRegion = false;

            Window win = visualBackground as Window;
            if (win == null)
                return;

            WindowInteropHelper helper = new WindowInteropHelper(win);
            using (System.Drawing.Graphics gFx = System.Drawing.Graphics.FromHwnd(helper.Handle))
            {
                // A zero region handle removes the window region so the whole window is shown
                // again, and true asks for a redraw.
                Win32Helper.SetWindowRgn(helper.Handle, System.IntPtr.Zero, true);
            }
        }
    }
}
