/*
 * Base control that downloads the bytes at Source with a WebClient and reports the outcome to
 * subclasses through virtual hooks. Downloads start from Update, which does nothing until the
 * control is loaded and outside a BeginInit/EndInit block, so EndInit, Loaded and Source changes
 * each call it. Completions are handled on the UI thread. There a failure is either retried after
 * RetryDelay seconds by a DispatcherTimer or reported once the retry limit is reached. Unloading
 * cancels the download and the timer, and a later load restarts a download only if it had not
 * finished.
 */
using System;
using System.Net;
using System.Net.Cache;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Controls.WPF
{
    public class HttpControl : Control
    {
        /// <summary>
        /// At most one client is held; Update replaces it and CloseDownload cancels and releases
        /// it.
        /// </summary>
        private WebClient _client;
        private bool _loaded;
        private bool _initializing;
        private DispatcherTimer _retryTimer;
        /// <summary>
        /// Counts the retries scheduled for this control; OverMaxAttempts compares it with
        /// MaxRetryAttempts.
        /// </summary>
        private int _numRetries;
        /// <summary>
        /// True once no further download is wanted: after success, after a final failure, or for a
        /// null Source; OnLoaded skips Update while it is set.
        /// </summary>
        private bool _downloadComplete;

        #region Source property
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(HttpControl),
            new FrameworkPropertyMetadata((Uri)null, SourceChanged));

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// The subclass hook runs first, then the completion flag is cleared so the new Source is
        /// fetched now or at the next Loaded.
        /// </summary>
        static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var web = (HttpControl)d;
            web.OnSourceChanged(e.OldValue, e.NewValue);
            web._downloadComplete = false;
            web.Update();
        }

        protected virtual void OnSourceChanged(object oldValue, object newValue) { }
        #endregion

        #region CacheLevel property
        /// <summary>
        /// Wrapped in a RequestCachePolicy for each new WebClient, so a change applies from the
        /// next download on.
        /// </summary>
        public static readonly DependencyProperty CacheLevelProperty =
            DependencyProperty.Register("CacheLevel", typeof(RequestCacheLevel), typeof(HttpControl),
            new FrameworkPropertyMetadata(RequestCacheLevel.Revalidate));

        public RequestCacheLevel CacheLevel
        {
            get { return (RequestCacheLevel)GetValue(CacheLevelProperty); }
            set { SetValue(CacheLevelProperty, value); }
        }
        #endregion

        #region MaxRetryAttempts property
        /// <summary>
        /// With the default of 2, a failing URI is tried three times: retries are scheduled while
        /// the count is 0 and 1, and the third failure is reported.
        /// </summary>
        public static readonly DependencyProperty MaxRetryAttemptsProperty =
            DependencyProperty.Register("MaxRetryAttempts", typeof(int), typeof(HttpControl),
            new FrameworkPropertyMetadata(2));

        public int MaxRetryAttempts
        {
            get { return (int)GetValue(MaxRetryAttemptsProperty); }
            set { SetValue(MaxRetryAttemptsProperty, value); }
        }
        #endregion

        #region RetryDelay property
        /// <summary>
        /// Seconds to wait before each retry; 15 by default.
        /// </summary>
        public static readonly DependencyProperty RetryDelayProperty =
            DependencyProperty.Register("RetryDelay", typeof(int), typeof(HttpControl),
            new FrameworkPropertyMetadata(15));

        public int RetryDelay
        {
            get { return (int)GetValue(RetryDelayProperty); }
            set { SetValue(RetryDelayProperty, value); }
        }
        #endregion

        #region RetryOnProtocolError property
        /// <summary>
        /// When false, a WebException with ProtocolError status, such as an HTTP error response, is
        /// reported at once without retrying.
        /// </summary>
        public static readonly DependencyProperty RetryOnProtocolErrorProperty =
            DependencyProperty.Register("RetryOnProtocolError", typeof(bool), typeof(HttpControl),
            new FrameworkPropertyMetadata(false));

        public bool RetryOnProtocolError
        {
            get { return (bool)GetValue(RetryOnProtocolErrorProperty); }
            set { SetValue(RetryOnProtocolErrorProperty, value); }
        }
        #endregion

        public HttpControl() {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public override void BeginInit()
        {
            base.BeginInit();
            // While this is set, Update returns early, so a Source set in XAML before properties
            // such as CacheLevel starts nothing; EndInit then starts the download with all values
            // in place.
            _initializing = true;
        }

        public override void EndInit()
        {
            base.EndInit();
            _initializing = false;
            Update();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _loaded = true;
            if (!_downloadComplete)
            {
                Update();
            }
        }

        /// <summary>
        /// Cancels any download and pending retry; _downloadComplete is left as it is, so loading
        /// again restarts only an unfinished download.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CloseDownload();
            StopRetryTimer();
            _loaded = false;
        }

        protected void Update()
        {
            if (!_loaded || _initializing)
                return;

            // A null Source counts as finished so OnLoaded won't try again; no hook is called and
            // no client is created.
            if (Source == null)
            {
                _downloadComplete = true;
                return;
            }

            // Closing the earlier client cancels its request, so only the new request's result is
            // used.
            if (_client != null)
            {
                CloseDownload();
            }

            // Setup a new web client
            _client = new WebClient();
            _client.DownloadDataCompleted += WebRequestComplete;
            _client.CachePolicy = new RequestCachePolicy(CacheLevel);
            // The control is passed as user state so the completion handler can reach its
            // dispatcher.
            _client.DownloadDataAsync(Source, this);
            OnDownloadInitiated();
        }

        public void WebRequestComplete(object sender, DownloadDataCompletedEventArgs e)
        {
            HttpControl web = (HttpControl)e.UserState;
            // Invoke waits until ProcessDownloadResults has run on the control's UI thread, where
            // its dependency properties and hooks can be used.
            web.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)ProcessDownloadResults, e);
        }

        private void ProcessDownloadResults(object ret)
        {
            DownloadDataCompletedEventArgs e = (DownloadDataCompletedEventArgs)ret;
            // Cancellation comes from CloseDownload, which has already let go of that client, so
            // no failure or retry handling is done, and a client started since stays open.
            if (e.Cancelled)
            {
                return;
            }
            // The client has served its request and is released before the result is passed on.
            CloseDownload();

            if (e.Error != null)
            {
                // Download failed for some reason
                OnProcessFailure(e.Error);
                return;
            }

            // Downloaded data
            _downloadComplete = true;
            OnDownloadComplete(e.Result);
        }

        protected virtual void OnProcessFailure(Exception ex)
        {
            Log.Warning(string.Format("Unable to download remote file [{0}]:", Source != null ? Source.AbsoluteUri : "null"), ex);

            // Determine if the download should be retried or not
            bool isProtocolError = GetWebExceptionStatus(ex) == WebExceptionStatus.ProtocolError;
            // Stops when a protocol error may not be retried, the retry limit is used up, or
            // Source was cleared in the meantime.
            if ((isProtocolError && !RetryOnProtocolError) || OverMaxAttempts() || Source == null)
            {
                _downloadComplete = true;

                // No need to reattempt
                OnDownloadFailed(ex);
                return;
            }

            // Retry the download after a delay
            _numRetries++;
            // A retry timer still pending is stopped before it is replaced.
            StopRetryTimer();
            _retryTimer = new DispatcherTimer();
            _retryTimer.Interval = TimeSpan.FromSeconds(RetryDelay);
            // The tick runs on the UI thread; Update creates a fresh client, or returns without
            // downloading if the control is not loaded.
            _retryTimer.Tick += (s, args) =>
            {
                // Stop timer
                StopRetryTimer();

                // Attempt to download again
                Update();
            };
            _retryTimer.Start();
        }

        protected virtual void OnDownloadInitiated() { }
        protected virtual void OnDownloadComplete(byte[] result) { }
        protected virtual void OnDownloadFailed(Exception ex) { }

        protected bool OverMaxAttempts()
        {
            return _numRetries >= MaxRetryAttempts;
        }

        private void CloseDownload()
        {
            if (_client == null)
                return;

            if (_client.IsBusy)
            {
                // CancelAsync still raises the completion event, with Cancelled set.
                _client.CancelAsync();
            }

            _client.Dispose();
            _client = null;
        }

        private void StopRetryTimer()
        {
            if (_retryTimer != null)
            {
                _retryTimer.Stop();
                _retryTimer = null;
            }
        }

        public static WebExceptionStatus GetWebExceptionStatus(Exception e)
        {
            WebException exception = e as WebException;
            if (exception == null)
            {
                return WebExceptionStatus.UnknownError;
            }

            return exception.Status;
        }
    }
}
