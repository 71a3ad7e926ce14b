/*
 * A control that shows XAML downloaded by its HttpControl base: each download's bytes are checked,
 * parsed with XamlReader, and the resulting object becomes Content. State follows the download:
 * Empty when Source changes, Loading when a download starts, Loaded on success, NetworkError on a
 * failed download, and XamlError when checking, parsing or measuring throws. Before parsing,
 * CheckXaml reads the markup once with a XamlXmlReader and rejects object types outside the WPF
 * presentation assemblies and this library, as well as some members.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xaml;

namespace BelbeTia.Controls.WPF
{
    public class RemoteXamlLoader : HttpControl
    {
        #region State Dependency Property

        /// <summary>
        /// Read-only for callers; only this class's overrides set it, through StatePropertyKey.
        /// </summary>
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
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(RemoteXamlLoader),
                new FrameworkPropertyMetadata(null));

        #endregion

        static RemoteXamlLoader()
        {
            // Gives the control its own default style key, so its look comes from a style keyed on
            // RemoteXamlLoader.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RemoteXamlLoader), new FrameworkPropertyMetadata(typeof(RemoteXamlLoader)));
        }

        public RemoteXamlLoader()
        {
        }

        protected override void OnSourceChanged(object oldValue, object newValue)
        {
            base.OnSourceChanged(oldValue, newValue);
            // A new Source discards the old content at once, before the new one is downloaded.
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
            // Exceptions thrown while laying out the loaded content end in XamlError, with the
            // content removed and a size of zero.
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
                // The check must run first, because XamlReader.Load creates objects as it reads;
                // markup that fails the check is never instantiated.
                CheckXaml(data);
                Content = System.Windows.Markup.XamlReader.Load(new System.IO.MemoryStream(data));
                State = RemoteXamlLoaderState.Loaded;
            }
            catch
            {
                // Any failure, whether from the check or from the parser, sets XamlError.
                State = RemoteXamlLoaderState.XamlError;
            }
            // Asks commands to query CanExecute again, since that may depend on the new State or
            // Content.
            CommandManager.InvalidateRequerySuggested();

        }

        /// <summary>
        /// Throws unless the downloaded markup holds only the presentation types of WPF and of this
        /// library: no data provider, navigation host, theme dictionary, dictionary source, event
        /// or factory method, through which a server could create any object, call any method or
        /// have markup loaded that is not checked.
        /// </summary>
        private static void CheckXaml(byte[] data)
        {
            // Reads a second stream over the same bytes with the WPF schema context, so element
            // names resolve to WPF types.
            using (XamlXmlReader reader = new XamlXmlReader(new System.IO.MemoryStream(data), System.Windows.Markup.XamlReader.GetWpfSchemaContext()))
            {
                while (reader.Read())
                {
                    // Every object element is checked. reader.Type.UnderlyingType is null for a
                    // type the schema cannot resolve, and IsAllowedType rejects null.
                    if (reader.NodeType == XamlNodeType.StartObject && !IsAllowedType(reader.Type.UnderlyingType))
                        throw new System.Windows.Markup.XamlParseException("Type not allowed in remote markup: " + reader.Type.Name);
                    // The rejected members are any event, x:FactoryMethod, x:Code and
                    // ResourceDictionary.Source.
                    if (reader.NodeType == XamlNodeType.StartMember && (reader.Member.IsEvent
                        || reader.Member == XamlLanguage.FactoryMethod || reader.Member == XamlLanguage.Code
                        || (reader.Member.Name == "Source" && reader.Member.DeclaringType != null && reader.Member.DeclaringType.UnderlyingType == typeof(ResourceDictionary))))
                        throw new System.Windows.Markup.XamlParseException("Member not allowed in remote markup: " + reader.Member.Name);
                }
            }
        }

        private static bool IsAllowedType(Type t)
        {
            // The deny list is checked before the assembly test, because these types live in
            // presentation assemblies that would otherwise pass. IsAssignableFrom also catches
            // their subclasses.
            if (t == null || typeof(DataSourceProvider).IsAssignableFrom(t) || typeof(Frame).IsAssignableFrom(t)
                || typeof(NavigationWindow).IsAssignableFrom(t) || typeof(WebBrowser).IsAssignableFrom(t)
                || typeof(ThemeDictionaryExtension).IsAssignableFrom(t))
                return false;
            // Primitives, enums, string, object and every type in this library pass.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object) || t.Assembly == typeof(RemoteXamlLoader).Assembly)
                return true;
            string assembly = t.Assembly.GetName().Name;
            // Any other type passes only if the simple name of its assembly is one of these four.
            return assembly == "PresentationFramework" || assembly == "PresentationCore" || assembly == "WindowsBase" || assembly == "System.Xaml";
        }
    }
}
