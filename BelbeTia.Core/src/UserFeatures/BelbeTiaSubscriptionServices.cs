namespace BelbeTia.Core.UserFeatures {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BelbeTia Subscription ServicesSoap", Namespace="http://www.subscriptions.example/webservices")]
    public class BelbeTiaSubscriptionServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback IGNUserHasFeatureOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserHasFeatureOperationCompleted;
        
        private System.Threading.SendOrPostCallback IGNGetFeaturesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFeaturesOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        public BelbeTiaSubscriptionServices() {
            this.Url = global::BelbeTia.Core.Properties.Settings.Default.BelbeTia_Core_UserFeatures_BelbeTia_x0020_Subscription_x0020_Services;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event IGNUserHasFeatureCompletedEventHandler IGNUserHasFeatureCompleted;
        
        public event UserHasFeatureCompletedEventHandler UserHasFeatureCompleted;
        
        public event IGNGetFeaturesCompletedEventHandler IGNGetFeaturesCompleted;
        
        public event GetFeaturesCompletedEventHandler GetFeaturesCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.subscriptions.example/webservices/IGNUserHasFeature", RequestNamespace="http://www.subscriptions.example/webservices", ResponseNamespace="http://www.subscriptions.example/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IGNUserHasFeature(string IGNUser, int featureID) {
            object[] results = this.Invoke("IGNUserHasFeature", new object[] {
                        IGNUser,
                        featureID});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginIGNUserHasFeature(string IGNUser, int featureID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IGNUserHasFeature", new object[] {
                        IGNUser,
                        featureID}, callback, asyncState);
        }
        
        public bool EndIGNUserHasFeature(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void IGNUserHasFeatureAsync(string IGNUser, int featureID) {
            this.IGNUserHasFeatureAsync(IGNUser, featureID, null);
        }
        
        public void IGNUserHasFeatureAsync(string IGNUser, int featureID, object userState) {
            if ((this.IGNUserHasFeatureOperationCompleted == null)) {
                this.IGNUserHasFeatureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIGNUserHasFeatureOperationCompleted);
            }
            this.InvokeAsync("IGNUserHasFeature", new object[] {
                        IGNUser,
                        featureID}, this.IGNUserHasFeatureOperationCompleted, userState);
        }
        
        private void OnIGNUserHasFeatureOperationCompleted(object arg) {
            if ((this.IGNUserHasFeatureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IGNUserHasFeatureCompleted(this, new IGNUserHasFeatureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.subscriptions.example/webservices/UserHasFeature", RequestNamespace="http://www.subscriptions.example/webservices", ResponseNamespace="http://www.subscriptions.example/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UserHasFeature(int userID, int featureID) {
            object[] results = this.Invoke("UserHasFeature", new object[] {
                        userID,
                        featureID});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginUserHasFeature(int userID, int featureID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UserHasFeature", new object[] {
                        userID,
                        featureID}, callback, asyncState);
        }
        
        public bool EndUserHasFeature(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void UserHasFeatureAsync(int userID, int featureID) {
            this.UserHasFeatureAsync(userID, featureID, null);
        }
        
        public void UserHasFeatureAsync(int userID, int featureID, object userState) {
            if ((this.UserHasFeatureOperationCompleted == null)) {
                this.UserHasFeatureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUserHasFeatureOperationCompleted);
            }
            this.InvokeAsync("UserHasFeature", new object[] {
                        userID,
                        featureID}, this.UserHasFeatureOperationCompleted, userState);
        }
        
        private void OnUserHasFeatureOperationCompleted(object arg) {
            if ((this.UserHasFeatureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UserHasFeatureCompleted(this, new UserHasFeatureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.subscriptions.example/webservices/IGNGetFeatures", RequestNamespace="http://www.subscriptions.example/webservices", ResponseNamespace="http://www.subscriptions.example/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserSubscriptionFeature[] IGNGetFeatures(string IGNUser) {
            object[] results = this.Invoke("IGNGetFeatures", new object[] {
                        IGNUser});
            return ((UserSubscriptionFeature[])(results[0]));
        }
        
        public System.IAsyncResult BeginIGNGetFeatures(string IGNUser, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IGNGetFeatures", new object[] {
                        IGNUser}, callback, asyncState);
        }
        
        public UserSubscriptionFeature[] EndIGNGetFeatures(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((UserSubscriptionFeature[])(results[0]));
        }
        
        public void IGNGetFeaturesAsync(string IGNUser) {
            this.IGNGetFeaturesAsync(IGNUser, null);
        }
        
        public void IGNGetFeaturesAsync(string IGNUser, object userState) {
            if ((this.IGNGetFeaturesOperationCompleted == null)) {
                this.IGNGetFeaturesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIGNGetFeaturesOperationCompleted);
            }
            this.InvokeAsync("IGNGetFeatures", new object[] {
                        IGNUser}, this.IGNGetFeaturesOperationCompleted, userState);
        }
        
        private void OnIGNGetFeaturesOperationCompleted(object arg) {
            if ((this.IGNGetFeaturesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IGNGetFeaturesCompleted(this, new IGNGetFeaturesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.subscriptions.example/webservices/GetFeatures", RequestNamespace="http://www.subscriptions.example/webservices", ResponseNamespace="http://www.subscriptions.example/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserSubscriptionFeature[] GetFeatures(int userID) {
            object[] results = this.Invoke("GetFeatures", new object[] {
                        userID});
            return ((UserSubscriptionFeature[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetFeatures(int userID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFeatures", new object[] {
                        userID}, callback, asyncState);
        }
        
        public UserSubscriptionFeature[] EndGetFeatures(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((UserSubscriptionFeature[])(results[0]));
        }
        
        public void GetFeaturesAsync(int userID) {
            this.GetFeaturesAsync(userID, null);
        }
        
        public void GetFeaturesAsync(int userID, object userState) {
            if ((this.GetFeaturesOperationCompleted == null)) {
                this.GetFeaturesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFeaturesOperationCompleted);
            }
            this.InvokeAsync("GetFeatures", new object[] {
                        userID}, this.GetFeaturesOperationCompleted, userState);
        }
        
        private void OnGetFeaturesOperationCompleted(object arg) {
            if ((this.GetFeaturesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFeaturesCompleted(this, new GetFeaturesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.subscriptions.example/webservices")]
    public class UserSubscriptionFeature {
        
        private int featureIDField;
        
        public int FeatureID {
            get {
                return this.featureIDField;
            }
            set {
                this.featureIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class IGNUserHasFeatureCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal IGNUserHasFeatureCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class UserHasFeatureCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal UserHasFeatureCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class IGNGetFeaturesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal IGNGetFeaturesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public UserSubscriptionFeature[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserSubscriptionFeature[])(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetFeaturesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;

        internal GetFeaturesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public UserSubscriptionFeature[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserSubscriptionFeature[])(this.results[0]));
            }
        }
    }
}
