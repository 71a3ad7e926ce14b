using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using BelbeTia.Core.Properties;

namespace BelbeTia.Core.Sake {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="StorageServerSoap", Namespace="http://belbetia.net/sake")]
    public class StorageServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback CreateRecordOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateRecordOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteRecordOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchForRecordsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMyRecordsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSpecificRecordsOperationCompleted;
        
        private System.Threading.SendOrPostCallback RateRecordOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRecordLimitOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public StorageServer() {
            this.Url = Settings.Default.BelbeTia_Core_Sake_StorageServer;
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
        
        public event CreateRecordCompletedEventHandler CreateRecordCompleted;
        
        public event UpdateRecordCompletedEventHandler UpdateRecordCompleted;
        
        public event DeleteRecordCompletedEventHandler DeleteRecordCompleted;
        
        public event SearchForRecordsCompletedEventHandler SearchForRecordsCompleted;
        
        public event GetMyRecordsCompletedEventHandler GetMyRecordsCompleted;
        
        public event GetSpecificRecordsCompletedEventHandler GetSpecificRecordsCompleted;
        
        public event RateRecordCompletedEventHandler RateRecordCompleted;
        
        public event GetRecordLimitCompletedEventHandler GetRecordLimitCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/CreateRecord", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result CreateRecord(int gameid, string loginTicket, string tableid, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] RecordField[] values, out int recordid) {
            object[] results = this.Invoke("CreateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        values});
            recordid = ((int)(results[1]));
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginCreateRecord(int gameid, string loginTicket, string tableid, RecordField[] values, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        values}, callback, asyncState);
        }
        
        public Result EndCreateRecord(System.IAsyncResult asyncResult, out int recordid) {
            object[] results = this.EndInvoke(asyncResult);
            recordid = ((int)(results[1]));
            return ((Result)(results[0]));
        }
        
        public void CreateRecordAsync(int gameid, string loginTicket, string tableid, RecordField[] values) {
            this.CreateRecordAsync(gameid, loginTicket, tableid, values, null);
        }
        
        public void CreateRecordAsync(int gameid, string loginTicket, string tableid, RecordField[] values, object userState) {
            if ((this.CreateRecordOperationCompleted == null)) {
                this.CreateRecordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateRecordOperationCompleted);
            }
            this.InvokeAsync("CreateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        values}, this.CreateRecordOperationCompleted, userState);
        }
        
        private void OnCreateRecordOperationCompleted(object arg) {
            if ((this.CreateRecordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateRecordCompleted(this, new CreateRecordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/UpdateRecord", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result UpdateRecord(int gameid, string loginTicket, string tableid, int recordid, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] RecordField[] values) {
            object[] results = this.Invoke("UpdateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid,
                        values});
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginUpdateRecord(int gameid, string loginTicket, string tableid, int recordid, RecordField[] values, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid,
                        values}, callback, asyncState);
        }
        
        public Result EndUpdateRecord(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Result)(results[0]));
        }
        
        public void UpdateRecordAsync(int gameid, string loginTicket, string tableid, int recordid, RecordField[] values) {
            this.UpdateRecordAsync(gameid, loginTicket, tableid, recordid, values, null);
        }
        
        public void UpdateRecordAsync(int gameid, string loginTicket, string tableid, int recordid, RecordField[] values, object userState) {
            if ((this.UpdateRecordOperationCompleted == null)) {
                this.UpdateRecordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateRecordOperationCompleted);
            }
            this.InvokeAsync("UpdateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid,
                        values}, this.UpdateRecordOperationCompleted, userState);
        }
        
        private void OnUpdateRecordOperationCompleted(object arg) {
            if ((this.UpdateRecordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateRecordCompleted(this, new UpdateRecordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/DeleteRecord", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result DeleteRecord(int gameid, string loginTicket, string tableid, int recordid) {
            object[] results = this.Invoke("DeleteRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid});
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteRecord(int gameid, string loginTicket, string tableid, int recordid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid}, callback, asyncState);
        }
        
        public Result EndDeleteRecord(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Result)(results[0]));
        }
        
        public void DeleteRecordAsync(int gameid, string loginTicket, string tableid, int recordid) {
            this.DeleteRecordAsync(gameid, loginTicket, tableid, recordid, null);
        }
        
        public void DeleteRecordAsync(int gameid, string loginTicket, string tableid, int recordid, object userState) {
            if ((this.DeleteRecordOperationCompleted == null)) {
                this.DeleteRecordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteRecordOperationCompleted);
            }
            this.InvokeAsync("DeleteRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid}, this.DeleteRecordOperationCompleted, userState);
        }
        
        private void OnDeleteRecordOperationCompleted(object arg) {
            if ((this.DeleteRecordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteRecordCompleted(this, new DeleteRecordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/SearchForRecords", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result SearchForRecords(int gameid, string loginTicket, string tableid, string[] fields, string filter, string sort, int offset, int max, [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfRecordValue")] [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false, NestingLevel=1)] out RecordValue[][] values) {
            object[] results = this.Invoke("SearchForRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        fields,
                        filter,
                        sort,
                        offset,
                        max});
            values = ((RecordValue[][])(results[1]));
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginSearchForRecords(int gameid, string loginTicket, string tableid, string[] fields, string filter, string sort, int offset, int max, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SearchForRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        fields,
                        filter,
                        sort,
                        offset,
                        max}, callback, asyncState);
        }
        
        public Result EndSearchForRecords(System.IAsyncResult asyncResult, out RecordValue[][] values) {
            object[] results = this.EndInvoke(asyncResult);
            values = ((RecordValue[][])(results[1]));
            return ((Result)(results[0]));
        }
        
        public void SearchForRecordsAsync(int gameid, string loginTicket, string tableid, string[] fields, string filter, string sort, int offset, int max) {
            this.SearchForRecordsAsync(gameid, loginTicket, tableid, fields, filter, sort, offset, max, null);
        }
        
        public void SearchForRecordsAsync(int gameid, string loginTicket, string tableid, string[] fields, string filter, string sort, int offset, int max, object userState) {
            if ((this.SearchForRecordsOperationCompleted == null)) {
                this.SearchForRecordsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchForRecordsOperationCompleted);
            }
            this.InvokeAsync("SearchForRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        fields,
                        filter,
                        sort,
                        offset,
                        max}, this.SearchForRecordsOperationCompleted, userState);
        }
        
        private void OnSearchForRecordsOperationCompleted(object arg) {
            if ((this.SearchForRecordsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchForRecordsCompleted(this, new SearchForRecordsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/GetMyRecords", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result GetMyRecords(int gameid, string loginTicket, string tableid, string[] fields, [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfRecordValue")] [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false, NestingLevel=1)] out RecordValue[][] values) {
            object[] results = this.Invoke("GetMyRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        fields});
            values = ((RecordValue[][])(results[1]));
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginGetMyRecords(int gameid, string loginTicket, string tableid, string[] fields, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetMyRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        fields}, callback, asyncState);
        }
        
        public Result EndGetMyRecords(System.IAsyncResult asyncResult, out RecordValue[][] values) {
            object[] results = this.EndInvoke(asyncResult);
            values = ((RecordValue[][])(results[1]));
            return ((Result)(results[0]));
        }
        
        public void GetMyRecordsAsync(int gameid, string loginTicket, string tableid, string[] fields) {
            this.GetMyRecordsAsync(gameid, loginTicket, tableid, fields, null);
        }
        
        public void GetMyRecordsAsync(int gameid, string loginTicket, string tableid, string[] fields, object userState) {
            if ((this.GetMyRecordsOperationCompleted == null)) {
                this.GetMyRecordsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMyRecordsOperationCompleted);
            }
            this.InvokeAsync("GetMyRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        fields}, this.GetMyRecordsOperationCompleted, userState);
        }
        
        private void OnGetMyRecordsOperationCompleted(object arg) {
            if ((this.GetMyRecordsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMyRecordsCompleted(this, new GetMyRecordsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/GetSpecificRecords", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result GetSpecificRecords(int gameid, string loginTicket, string tableid, int[] recordids, string[] fields, [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfRecordValue")] [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false, NestingLevel=1)] out RecordValue[][] values) {
            object[] results = this.Invoke("GetSpecificRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordids,
                        fields});
            values = ((RecordValue[][])(results[1]));
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginGetSpecificRecords(int gameid, string loginTicket, string tableid, int[] recordids, string[] fields, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetSpecificRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordids,
                        fields}, callback, asyncState);
        }

        public Result EndGetSpecificRecords(System.IAsyncResult asyncResult, out RecordValue[][] values) {
            object[] results = this.EndInvoke(asyncResult);
            values = ((RecordValue[][])(results[1]));
            return ((Result)(results[0]));
        }
        
        public void GetSpecificRecordsAsync(int gameid, string loginTicket, string tableid, int[] recordids, string[] fields) {
            this.GetSpecificRecordsAsync(gameid, loginTicket, tableid, recordids, fields, null);
        }
        
        public void GetSpecificRecordsAsync(int gameid, string loginTicket, string tableid, int[] recordids, string[] fields, object userState) {
            if ((this.GetSpecificRecordsOperationCompleted == null)) {
                this.GetSpecificRecordsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSpecificRecordsOperationCompleted);
            }
            this.InvokeAsync("GetSpecificRecords", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordids,
                        fields}, this.GetSpecificRecordsOperationCompleted, userState);
        }
        
        private void OnGetSpecificRecordsOperationCompleted(object arg) {
            if ((this.GetSpecificRecordsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSpecificRecordsCompleted(this, new GetSpecificRecordsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/RateRecord", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result RateRecord(int gameid, string loginTicket, string tableid, int recordid, byte rating, out int numRatings, out float averageRating) {
            object[] results = this.Invoke("RateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid,
                        rating});
            numRatings = ((int)(results[1]));
            averageRating = ((float)(results[2]));
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginRateRecord(int gameid, string loginTicket, string tableid, int recordid, byte rating, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid,
                        rating}, callback, asyncState);
        }
        
        public Result EndRateRecord(System.IAsyncResult asyncResult, out int numRatings, out float averageRating) {
            object[] results = this.EndInvoke(asyncResult);
            numRatings = ((int)(results[1]));
            averageRating = ((float)(results[2]));
            return ((Result)(results[0]));
        }
        
        public void RateRecordAsync(int gameid, string loginTicket, string tableid, int recordid, byte rating) {
            this.RateRecordAsync(gameid, loginTicket, tableid, recordid, rating, null);
        }
        
        public void RateRecordAsync(int gameid, string loginTicket, string tableid, int recordid, byte rating, object userState) {
            if ((this.RateRecordOperationCompleted == null)) {
                this.RateRecordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRateRecordOperationCompleted);
            }
            this.InvokeAsync("RateRecord", new object[] {
                        gameid,
                        loginTicket,
                        tableid,
                        recordid,
                        rating}, this.RateRecordOperationCompleted, userState);
        }
        
        private void OnRateRecordOperationCompleted(object arg) {
            if ((this.RateRecordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RateRecordCompleted(this, new RateRecordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belbetia.net/sake/GetRecordLimit", RequestNamespace="http://belbetia.net/sake", ResponseNamespace="http://belbetia.net/sake", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result GetRecordLimit(int gameid, string loginTicket, string tableid, out int limitPerOwner, out int numOwned) {
            object[] results = this.Invoke("GetRecordLimit", new object[] {
                        gameid,
                        loginTicket,
                        tableid});
            limitPerOwner = ((int)(results[1]));
            numOwned = ((int)(results[2]));
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginGetRecordLimit(int gameid, string loginTicket, string tableid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRecordLimit", new object[] {
                        gameid,
                        loginTicket,
                        tableid}, callback, asyncState);
        }
        
        public Result EndGetRecordLimit(System.IAsyncResult asyncResult, out int limitPerOwner, out int numOwned) {
            object[] results = this.EndInvoke(asyncResult);
            limitPerOwner = ((int)(results[1]));
            numOwned = ((int)(results[2]));
            return ((Result)(results[0]));
        }
        
        public void GetRecordLimitAsync(int gameid, string loginTicket, string tableid) {
            this.GetRecordLimitAsync(gameid, loginTicket, tableid, null);
        }
        
        public void GetRecordLimitAsync(int gameid, string loginTicket, string tableid, object userState) {
            if ((this.GetRecordLimitOperationCompleted == null)) {
                this.GetRecordLimitOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecordLimitOperationCompleted);
            }
            this.InvokeAsync("GetRecordLimit", new object[] {
                        gameid,
                        loginTicket,
                        tableid}, this.GetRecordLimitOperationCompleted, userState);
        }
        
        private void OnGetRecordLimitOperationCompleted(object arg) {
            if ((this.GetRecordLimitCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRecordLimitCompleted(this, new GetRecordLimitCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://belbetia.net/sake")]
    [System.Serializable()]
    public class RecordField {
        
        private string nameField;
        
        private RecordValue valueField;

        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public RecordValue value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://belbetia.net/sake")]
    [System.Serializable()]
    public class RecordValue {
        
        private ByteValue byteValueField;
        
        private ShortValue shortValueField;
        
        private IntValue intValueField;

        private FloatValue floatValueField;

        private AsciiStringValue asciiStringValueField;

        private UnicodeStringValue unicodeStringValueField;

        private BooleanValue booleanValueField;

        private DateAndTimeValue dateAndTimeValueField;

        private BinaryDataValue binaryDataValueField;

        public ByteValue byteValue {
            get {
                return this.byteValueField;
            }
            set {
                this.byteValueField = value;
            }
        }
        
        public ShortValue shortValue {
            get {
                return this.shortValueField;
            }
            set {
                this.shortValueField = value;
            }
        }
        
        public IntValue intValue {
            get {
                return this.intValueField;
            }
            set {
                this.intValueField = value;
            }
        }
        
        public FloatValue floatValue {
            get {
                return this.floatValueField;
            }
            set {
                this.floatValueField = value;
            }
        }
        
        public AsciiStringValue asciiStringValue {
            get {
                return this.asciiStringValueField;
            }
            set {
                this.asciiStringValueField = value;
            }
        }
        
        public UnicodeStringValue unicodeStringValue {
            get {
                return this.unicodeStringValueField;
            }
            set {
                this.unicodeStringValueField = value;
            }
        }
        
        public BooleanValue booleanValue {
            get {
                return this.booleanValueField;
            }
            set {
                this.booleanValueField = value;
            }
        }
        
        public DateAndTimeValue dateAndTimeValue {
            get {
                return this.dateAndTimeValueField;
            }
            set {
                this.dateAndTimeValueField = value;
            }
        }
        
        public BinaryDataValue binaryDataValue {
            get {
                return this.binaryDataValueField;
            }
            set {
                this.binaryDataValueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://belbetia.net/sake")]
    [System.Serializable()]
    public class ByteValue {
        
        private byte valueField;

        public byte value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://belbetia.net/sake")]
    [System.Serializable()]
    public class BinaryDataValue {
        
        private byte[] valueField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://belbetia.net/sake")]
    [System.Serializable()]
    public class DateAndTimeValue {
        
        private System.DateTime valueField;

        public System.DateTime value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
