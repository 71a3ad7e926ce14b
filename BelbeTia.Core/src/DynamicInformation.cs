using System.Linq;
using System.Text;
using System.Windows;

using BelbeTia.Core.Configuration;

namespace BelbeTia.Core
{
    /// <summary>
    /// Holds the client's help, support and sign-up links as dependency properties so the UI can
    /// bind to them. Each default is read from RemoteSettings once, when the static property is
    /// registered, so later changes to the remote settings are not seen by properties that have
    /// already been registered.
    /// </summary>
    public class DynamicInformation : DependencyObject
    {
        private const string _profileSignUpURL = "https://login.portal.example/loginUnique.aspx";

        /// <summary>
        /// Internal, so only this assembly can create instances.
        /// </summary>
        internal DynamicInformation()
        { }

        public static readonly DependencyProperty ProfileSignUpURLProperty = DependencyProperty.Register(
            "ProfileSignUpURL",
            typeof(string),
            typeof(DynamicInformation),
            new PropertyMetadata(RemoteSettings.Default.GetString("Information.ProfileSignUpURL", _profileSignUpURL)));

        /// <summary>
        /// Url that is launched when the user tries to signup for ComrADE from the ComrADE client
        /// </summary>
        public string ProfileSignUpURL
        {
            get
            {
                return (string)GetValue(ProfileSignUpURLProperty);
            }

            // An empty or null value is replaced with the built-in URL, so this property can never
            // hold an empty sign-up link through the setter. Setting the value through SetValue
            // directly skips this check.
            set
            {
                // Make sure they can't manually set this quickly to null by backdooring it
                if (string.IsNullOrEmpty(value))
                    value = _profileSignUpURL;

                SetValue(ProfileSignUpURLProperty, value);
            }
        }

        /// <summary>
        /// Define which slides should be shown/hidden during startup tutorials
        /// </summary>
        public static readonly DependencyProperty ComradeStartupTutorialsProperty = DependencyProperty.Register(
            "ComradeStartupTutorials",
            typeof(string),
            typeof(DynamicInformation),
            new PropertyMetadata(RemoteSettings.Default.GetString("Information.ComradeStartupTutorials", string.Empty)));

        /// <summary>
        /// Allows the slides to be shown or hidden on launch
        /// </summary>
        public string ComradeStartupTutorials
        {
            get
            {
                return (string)GetValue(ComradeStartupTutorialsProperty);
            }
            set
            {
                SetValue(ComradeStartupTutorialsProperty, value);
            }
        }

        public static readonly DependencyProperty ComradeWalkThroughProperty = DependencyProperty.Register(
            "ComradeWalkThrough",
            typeof(string),
            typeof(DynamicInformation),
            new PropertyMetadata(RemoteSettings.Default.GetString("Information.ComradeWalkThrough", "http://portal.example/Help/default.aspx")));

        /// <summary>
        /// Url that is launched when the user clicks the walk through
        /// </summary>
        public string ComradeWalkThrough
        {
            get
            {
                return (string)GetValue(ComradeWalkThroughProperty);
            }
            set
            {
                SetValue(ComradeWalkThroughProperty, value);
            }
        }

        public static readonly DependencyProperty ComradeQuickStartURLProperty = DependencyProperty.Register(
            "ComradeQuickStartURL",
            typeof(string),
            typeof(DynamicInformation),
            new PropertyMetadata(RemoteSettings.Default.GetString("Information.ComradeQuickStartURL", "http://portal.example/help/faq.aspx")));

        /// <summary>
        /// Url to view quick start guide
        /// </summary>
        public string ComradeQuickStartURL
        {
            get
            {
                return (string)GetValue(ComradeQuickStartURLProperty);
            }
            set
            {
                SetValue(ComradeQuickStartURLProperty, value);
            }
        }

        public static readonly DependencyProperty ComradeForumURLProperty = DependencyProperty.Register(
            "ComradeForumURL",
            typeof(string),
            typeof(DynamicInformation),
            new PropertyMetadata(RemoteSettings.Default.GetString("Information.ComradeForumURL", string.Empty)));

        /// <summary>
        /// Url that launches when the user clicks Forum link
        /// </summary>
        public string ComradeForumURL
        {
            get
            {
                return (string)GetValue(ComradeForumURLProperty);
            }
            set
            {
                SetValue(ComradeForumURLProperty, value);
            }
        }

        public static readonly DependencyProperty ComradeSupportProperty = DependencyProperty.Register(
            "ComradeSupport",
            typeof(string),
            typeof(DynamicInformation),
            new PropertyMetadata(RemoteSettings.Default.GetString("Information.ComradeSupport", "http://support.portal.example/ics/support/default.asp?deptID=3235")));

        /// <summary>
        /// Url that launches when the user clicks on support link
        /// </summary>
        public string ComradeSupport
        {
            get
            {
                return (string)GetValue(ComradeSupportProperty);
            }
            // Unlike ProfileSignUpURL, this setter accepts null or empty unchanged.
            set
            {
                SetValue(ComradeSupportProperty, value);
            }
        }
    }
}
