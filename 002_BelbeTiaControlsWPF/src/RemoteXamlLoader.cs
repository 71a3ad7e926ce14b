using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace BelbeTia.Controls.WPF
{
    public class RemoteXamlLoader : HttpControl
    {
        #region State Dependency Property

        public RemoteXamlLoaderState State
        {
            get { return (RemoteXamlLoaderState)GetValue(StateProperty); }
            private set { SetValue(StatePropertyKey, value); }
        }

        private static readonly DependencyPropertyKey StatePropertyKey
            = DependencyProperty.RegisterReadOnly("State", typeof(RemoteXamlLoaderState), typeof(RemoteXamlLoader),
                        new FrameworkPropertyMetadata(RemoteXamlLoaderState.Empty));

        public static readonly DependencyProperty StateProperty = StatePropertyKey.DependencyProperty;

        #endregion

        #region Content Dependency Property

        public object Content
        {
            get { return (object)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(RemoteXamlLoader),
                new FrameworkPropertyMetadata(null));

        #endregion

        static RemoteXamlLoader()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RemoteXamlLoader), new FrameworkPropertyMetadata(typeof(RemoteXamlLoader)));
        }

        public RemoteXamlLoader()
        {
        }

        protected override void OnSourceChanged(object oldValue, object newValue)
        {
            base.OnSourceChanged(oldValue, newValue);
            Content = null;
            State = RemoteXamlLoaderState.Empty;
        }

        protected override void OnDownloadInitiated()
        {
            base.OnDownloadInitiated();
            Content = null;
            State = RemoteXamlLoaderState.Loading;
        }

        protected override void OnDownloadComplete(byte[] result)
        {
            base.OnDownloadComplete(result);
            LoadXaml(result);
        }

        protected override void OnDownloadFailed(Exception ex)
        {
            base.OnDownloadFailed(ex);
            Content = null;
            State = RemoteXamlLoaderState.NetworkError;

        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = new Size(0, 0);
            try
            {   //handles layout xaml errors
                size = base.MeasureOverride(constraint);
            }
            catch
            {
                State = RemoteXamlLoaderState.XamlError;
                Content = null;
            }
            return size;
        }

        private void LoadXaml(byte[] data)
        {
            try
            {
                Content = XamlReader.Load(new System.IO.MemoryStream(data));
                State = RemoteXamlLoaderState.Loaded;
            }
            catch
            {
                State = RemoteXamlLoaderState.XamlError;
            }
            CommandManager.InvalidateRequerySuggested();

        }
    }
}
