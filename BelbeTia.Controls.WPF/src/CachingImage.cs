/*
 * Shows an image whose bytes the HttpControl base class downloads from Source, and reports
 * progress through the read-only State property. The base class drives the hooks: a Source change
 * resets State to Empty and a download start moves it to Loading. A finished download is decoded
 * into the inner Image (Loaded or ImageError), and a failed one gives NetworkError. The inner
 * Image is created once in the constructor and exposed as Content, and Stretch and
 * StretchDirection are copied to it when they change. Unloading drops the decoded bitmap, and
 * loading again runs the download again.
 */
using System;
using System.IO;
using System.Net.Cache;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelbeTia.Controls.WPF
{
    public class CachingImage : HttpControl
    {
        #region State
        /// <summary>
        /// Read-only to callers; only the download hooks below change it, through this private key.
        /// </summary>
        private static readonly DependencyPropertyKey StatePropertyKey =
            DependencyProperty.RegisterReadOnly("State", typeof(CachingImageState), typeof(CachingImage),
            new FrameworkPropertyMetadata(CachingImageState.Empty));
        public static readonly DependencyProperty StateProperty = StatePropertyKey.DependencyProperty;

        public CachingImageState State
        {
            get { return (CachingImageState)GetValue(StateProperty); }
            private set { SetValue(StatePropertyKey, value); }
        }
        #endregion

        #region Stretch
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(CachingImage),
            new FrameworkPropertyMetadata(Stretch.Uniform, OnStretchChanged));

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        /// <summary>
        /// Forwards the new value to the inner Image, so setting Stretch on this control changes
        /// how the shown bitmap is scaled.
        /// </summary>
        private static void OnStretchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CachingImage ci = (CachingImage)d;
            Image img = ci.Content;
            if(img != null) {
                img.Stretch = (Stretch)e.NewValue;
            }
        }
        #endregion

        #region StretchDirection
        public static readonly DependencyProperty StretchDirectionProperty =
            DependencyProperty.Register("StretchDirection", typeof(StretchDirection), typeof(CachingImage),
            new FrameworkPropertyMetadata(StretchDirection.Both, OnStretchDirectionChanged));

        public StretchDirection StretchDirection
        {
            get { return (StretchDirection)GetValue(StretchDirectionProperty); }
            set { SetValue(StretchDirectionProperty, value); }
        }

        private static void OnStretchDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CachingImage ci = (CachingImage)d;
            Image img = ci.Content;
            if(img != null) {
                img.StretchDirection = (StretchDirection)e.NewValue;
            }
        }
        #endregion

        #region Content
        /// <summary>
        /// Set only in the constructor, to one Image that is reused for every download.
        /// </summary>
        private static readonly DependencyPropertyKey ContentPropertyKey =
            DependencyProperty.RegisterReadOnly("Content", typeof(Image), typeof(CachingImage),
            new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ContentProperty = ContentPropertyKey.DependencyProperty;

        public Image Content
        {
            get { return (Image)GetValue(ContentProperty); }
            private set { SetValue(ContentPropertyKey, value); }
        }
        #endregion

        /// <summary>
        /// Points the default style key at this type so a style keyed to CachingImage is applied.
        /// </summary>
        static CachingImage() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CachingImage),
                new FrameworkPropertyMetadata(typeof(CachingImage)));
        }

        public CachingImage() {
            // The values are copied here because the change callbacks fire only on later changes,
            // not for the defaults.
            Content = new Image();
            Content.Stretch = Stretch;
            Content.StretchDirection = StretchDirection;

            // In order to keep the images from hogging memory.  Dispose directly
            Unloaded += CachingImage_Unloaded;
            // The base constructor attached its own Loaded handler earlier, so the loaded flag
            // that Update checks is already set when this handler runs.
            Loaded += CachingImage_Loaded;
        }

        private void CachingImage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the decoded bitmap when unloaded; loading again downloads it again.
            Content.Source = null;
        }

        private void CachingImage_Loaded(object sender, RoutedEventArgs e)
        {
            // An image released by Unloaded is fetched again (from the cache when it allows).
            if (State == CachingImageState.Loaded && Content.Source == null)
            {
                Update();
            }
        }

        /// <summary>
        /// Called by the base class before it calls Update, so State reads Empty and then Loading
        /// once a download starts; with a null Source, or while not loaded, it stays Empty.
        /// </summary>
        protected override void OnSourceChanged(object oldValue, object newValue)
        {
            base.OnSourceChanged(oldValue, newValue);

            // Clear out the image
            Content.Source = null;
            State = CachingImageState.Empty;
        }

        protected override void OnDownloadInitiated()
        {
            base.OnDownloadInitiated();

            // Download started, clear the image
            Content.Source = null;
            State = CachingImageState.Loading;
        }

        protected override void OnDownloadComplete(byte[] result)
        {
            base.OnDownloadComplete(result);

            // Download of data complete, attempt to load image
            LoadImage(result);
        }

        protected override void OnDownloadFailed(Exception ex)
        {
            base.OnDownloadFailed(ex);

            Content.Source = null;
            State = CachingImageState.NetworkError;
        }

        /// <summary>
        /// Decodes the downloaded bytes; any exception, such as unsupported or truncated data, ends
        /// in ImageError with no image shown.
        /// </summary>
        private void LoadImage(byte[] data)
        {
            try
            {
                // Load up image
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                // The image is decoded at EndInit, so decoding errors surface in this try block.
                img.CacheOption = BitmapCacheOption.OnLoad;
                // With OnLoad the whole stream is read during EndInit, so the bitmap no longer
                // depends on this MemoryStream afterwards.
                img.StreamSource = new MemoryStream(data);
                img.EndInit();

                // Freezing makes the bitmap immutable, so WPF can use it without change tracking
                // and from other threads.
                if (img.CanFreeze)
                    img.Freeze();

                Content.Source = img;
                State = CachingImageState.Loaded;
            }
            catch
            {
                Content.Source = null;
                State = CachingImageState.ImageError;
            }
        }
    }
}
