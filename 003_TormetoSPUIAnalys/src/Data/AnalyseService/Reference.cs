namespace Tormeto.SP.UI.Analys.Data.AnalyseService {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ClientAnalysServiceClient : System.ServiceModel.ClientBase<ClientAnalysService>, ClientAnalysService {
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginExecuteQueryDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndExecuteQueryDelegate;
        
        private System.Threading.SendOrPostCallback onExecuteQueryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginGetEntitiesDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndGetEntitiesDelegate;
        
        private System.Threading.SendOrPostCallback onGetEntitiesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginGetLookupInformationDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndGetLookupInformationDelegate;
        
        private System.Threading.SendOrPostCallback onGetLookupInformationCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginGetPersonalQueriesDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndGetPersonalQueriesDelegate;
        
        private System.Threading.SendOrPostCallback onGetPersonalQueriesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginSavePersonalQueryDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndSavePersonalQueryDelegate;
        
        private System.Threading.SendOrPostCallback onSavePersonalQueryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginSaveGlobalQueryDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndSaveGlobalQueryDelegate;
        
        private System.Threading.SendOrPostCallback onSaveGlobalQueryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginDeleteQueryDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndDeleteQueryDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteQueryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public ClientAnalysServiceClient() {
        }
        
        public ClientAnalysServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ClientAnalysServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientAnalysServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientAnalysServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpCookieContai" +
                            "nerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<ExecuteQueryCompletedEventArgs> ExecuteQueryCompleted;
        
        public event System.EventHandler<GetEntitiesCompletedEventArgs> GetEntitiesCompleted;
        
        public event System.EventHandler<GetLookupInformationCompletedEventArgs> GetLookupInformationCompleted;
        
        public event System.EventHandler<GetPersonalQueriesCompletedEventArgs> GetPersonalQueriesCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SavePersonalQueryCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SaveGlobalQueryCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DeleteQueryCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ClientAnalysService.BeginExecuteQuery(Query query, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExecuteQuery(query, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        QueryResult ClientAnalysService.EndExecuteQuery(System.IAsyncResult result) {
            return base.Channel.EndExecuteQuery(result);
        }
        
        private System.IAsyncResult OnBeginExecuteQuery(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Query query = ((Query)(inValues[0]));
            return ((ClientAnalysService)(this)).BeginExecuteQuery(query, callback, asyncState);
        }
        
        private object[] OnEndExecuteQuery(System.IAsyncResult result) {
            QueryResult retVal = ((ClientAnalysService)(this)).EndExecuteQuery(result);
            return new object[] {
                    retVal};
        }
        
        private void OnExecuteQueryCompleted(object state) {
            if ((this.ExecuteQueryCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.ExecuteQueryCompleted(this, new ExecuteQueryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExecuteQueryAsync(Query query) {
            this.ExecuteQueryAsync(query, null);
        }
        
        public void ExecuteQueryAsync(Query query, object userState) {
            if ((this.onBeginExecuteQueryDelegate == null)) {
                this.onBeginExecuteQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginExecuteQuery);
            }
            if ((this.onEndExecuteQueryDelegate == null)) {
                this.onEndExecuteQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndExecuteQuery);
            }
            if ((this.onExecuteQueryCompletedDelegate == null)) {
                this.onExecuteQueryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExecuteQueryCompleted);
            }
            base.InvokeAsync(this.onBeginExecuteQueryDelegate, new object[] {
                        query}, this.onEndExecuteQueryDelegate, this.onExecuteQueryCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ClientAnalysService.BeginGetEntities(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetEntities(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<Entity> ClientAnalysService.EndGetEntities(System.IAsyncResult result) {
            return base.Channel.EndGetEntities(result);
        }
        
        private System.IAsyncResult OnBeginGetEntities(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((ClientAnalysService)(this)).BeginGetEntities(callback, asyncState);
        }
        
        private object[] OnEndGetEntities(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<Entity> retVal = ((ClientAnalysService)(this)).EndGetEntities(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetEntitiesCompleted(object state) {
            if ((this.GetEntitiesCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetEntitiesCompleted(this, new GetEntitiesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetEntitiesAsync() {
            this.GetEntitiesAsync(null);
        }
        
        public void GetEntitiesAsync(object userState) {
            if ((this.onBeginGetEntitiesDelegate == null)) {
                this.onBeginGetEntitiesDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginGetEntities);
            }
            if ((this.onEndGetEntitiesDelegate == null)) {
                this.onEndGetEntitiesDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndGetEntities);
            }
            if ((this.onGetEntitiesCompletedDelegate == null)) {
                this.onGetEntitiesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetEntitiesCompleted);
            }
            base.InvokeAsync(this.onBeginGetEntitiesDelegate, null, this.onEndGetEntitiesDelegate, this.onGetEntitiesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ClientAnalysService.BeginGetLookupInformation(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLookupInformation(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<LookupField> ClientAnalysService.EndGetLookupInformation(System.IAsyncResult result) {
            return base.Channel.EndGetLookupInformation(result);
        }
        
        private System.IAsyncResult OnBeginGetLookupInformation(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((ClientAnalysService)(this)).BeginGetLookupInformation(callback, asyncState);
        }
        
        private object[] OnEndGetLookupInformation(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<LookupField> retVal = ((ClientAnalysService)(this)).EndGetLookupInformation(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLookupInformationCompleted(object state) {
            if ((this.GetLookupInformationCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetLookupInformationCompleted(this, new GetLookupInformationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLookupInformationAsync() {
            this.GetLookupInformationAsync(null);
        }
        
        public void GetLookupInformationAsync(object userState) {
            if ((this.onBeginGetLookupInformationDelegate == null)) {
                this.onBeginGetLookupInformationDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginGetLookupInformation);
            }
            if ((this.onEndGetLookupInformationDelegate == null)) {
                this.onEndGetLookupInformationDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndGetLookupInformation);
            }
            if ((this.onGetLookupInformationCompletedDelegate == null)) {
                this.onGetLookupInformationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLookupInformationCompleted);
            }
            base.InvokeAsync(this.onBeginGetLookupInformationDelegate, null, this.onEndGetLookupInformationDelegate, this.onGetLookupInformationCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ClientAnalysService.BeginGetPersonalQueries(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPersonalQueries(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<Query> ClientAnalysService.EndGetPersonalQueries(System.IAsyncResult result) {
            return base.Channel.EndGetPersonalQueries(result);
        }
        
        private System.IAsyncResult OnBeginGetPersonalQueries(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((ClientAnalysService)(this)).BeginGetPersonalQueries(callback, asyncState);
        }
        
        private object[] OnEndGetPersonalQueries(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<Query> retVal = ((ClientAnalysService)(this)).EndGetPersonalQueries(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetPersonalQueriesCompleted(object state) {
            if ((this.GetPersonalQueriesCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetPersonalQueriesCompleted(this, new GetPersonalQueriesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetPersonalQueriesAsync() {
            this.GetPersonalQueriesAsync(null);
        }
        
        public void GetPersonalQueriesAsync(object userState) {
            if ((this.onBeginGetPersonalQueriesDelegate == null)) {
                this.onBeginGetPersonalQueriesDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginGetPersonalQueries);
            }
            if ((this.onEndGetPersonalQueriesDelegate == null)) {
                this.onEndGetPersonalQueriesDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndGetPersonalQueries);
            }
            if ((this.onGetPersonalQueriesCompletedDelegate == null)) {
                this.onGetPersonalQueriesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPersonalQueriesCompleted);
            }
            base.InvokeAsync(this.onBeginGetPersonalQueriesDelegate, null, this.onEndGetPersonalQueriesDelegate, this.onGetPersonalQueriesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ClientAnalysService.BeginSavePersonalQuery(Query query, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSavePersonalQuery(query, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void ClientAnalysService.EndSavePersonalQuery(System.IAsyncResult result) {
            base.Channel.EndSavePersonalQuery(result);
        }
        
        private System.IAsyncResult OnBeginSavePersonalQuery(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Query query = ((Query)(inValues[0]));
            return ((ClientAnalysService)(this)).BeginSavePersonalQuery(query, callback, asyncState);
        }
        
        private object[] OnEndSavePersonalQuery(System.IAsyncResult result) {
            ((ClientAnalysService)(this)).EndSavePersonalQuery(result);
            return null;
        }
        
        private void OnSavePersonalQueryCompleted(object state) {
            if ((this.SavePersonalQueryCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.SavePersonalQueryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SavePersonalQueryAsync(Query query) {
            this.SavePersonalQueryAsync(query, null);
        }
        
        public void SavePersonalQueryAsync(Query query, object userState) {
            if ((this.onBeginSavePersonalQueryDelegate == null)) {
                this.onBeginSavePersonalQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginSavePersonalQuery);
            }
            if ((this.onEndSavePersonalQueryDelegate == null)) {
                this.onEndSavePersonalQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndSavePersonalQuery);
            }
            if ((this.onSavePersonalQueryCompletedDelegate == null)) {
                this.onSavePersonalQueryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSavePersonalQueryCompleted);
            }
            base.InvokeAsync(this.onBeginSavePersonalQueryDelegate, new object[] {
                        query}, this.onEndSavePersonalQueryDelegate, this.onSavePersonalQueryCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ClientAnalysService.BeginSaveGlobalQuery(Query query, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveGlobalQuery(query, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void ClientAnalysService.EndSaveGlobalQuery(System.IAsyncResult result) {
            base.Channel.EndSaveGlobalQuery(result);
        }
        
        private System.IAsyncResult OnBeginSaveGlobalQuery(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Query query = ((Query)(inValues[0]));
            return ((ClientAnalysService)(this)).BeginSaveGlobalQuery(query, callback, asyncState);
        }
        
        private object[] OnEndSaveGlobalQuery(System.IAsyncResult result) {
            ((ClientAnalysService)(this)).EndSaveGlobalQuery(result);
            return null;
        }
        
        private void OnSaveGlobalQueryCompleted(object state) {
            if ((this.SaveGlobalQueryCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.SaveGlobalQueryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SaveGlobalQueryAsync(Query query) {
            this.SaveGlobalQueryAsync(query, null);
        }
        
        public void SaveGlobalQueryAsync(Query query, object userState) {
            if ((this.onBeginSaveGlobalQueryDelegate == null)) {
                this.onBeginSaveGlobalQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginSaveGlobalQuery);
            }
            if ((this.onEndSaveGlobalQueryDelegate == null)) {
                this.onEndSaveGlobalQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndSaveGlobalQuery);
            }
            if ((this.onSaveGlobalQueryCompletedDelegate == null)) {
                this.onSaveGlobalQueryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveGlobalQueryCompleted);
            }
            base.InvokeAsync(this.onBeginSaveGlobalQueryDelegate, new object[] {
                        query}, this.onEndSaveGlobalQueryDelegate, this.onSaveGlobalQueryCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ClientAnalysService.BeginDeleteQuery(int queryId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteQuery(queryId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void ClientAnalysService.EndDeleteQuery(System.IAsyncResult result) {
            base.Channel.EndDeleteQuery(result);
        }
        
        private System.IAsyncResult OnBeginDeleteQuery(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int queryId = ((int)(inValues[0]));
            return ((ClientAnalysService)(this)).BeginDeleteQuery(queryId, callback, asyncState);
        }
        
        private object[] OnEndDeleteQuery(System.IAsyncResult result) {
            ((ClientAnalysService)(this)).EndDeleteQuery(result);
            return null;
        }
        
        private void OnDeleteQueryCompleted(object state) {
            if ((this.DeleteQueryCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteQueryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteQueryAsync(int queryId) {
            this.DeleteQueryAsync(queryId, null);
        }
        
        public void DeleteQueryAsync(int queryId, object userState) {
            if ((this.onBeginDeleteQueryDelegate == null)) {
                this.onBeginDeleteQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginDeleteQuery);
            }
            if ((this.onEndDeleteQueryDelegate == null)) {
                this.onEndDeleteQueryDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndDeleteQuery);
            }
            if ((this.onDeleteQueryCompletedDelegate == null)) {
                this.onDeleteQueryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteQueryCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteQueryDelegate, new object[] {
                        queryId}, this.onEndDeleteQueryDelegate, this.onDeleteQueryCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ClientAnalysService>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<ClientAnalysService>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override ClientAnalysService CreateChannel() {
            return new ClientAnalysServiceClientChannel(this);
        }
        
        private class ClientAnalysServiceClientChannel : ChannelBase<ClientAnalysService>, ClientAnalysService {
            
            public ClientAnalysServiceClientChannel(System.ServiceModel.ClientBase<ClientAnalysService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginExecuteQuery(Query query, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = query;
                System.IAsyncResult _result = base.BeginInvoke("ExecuteQuery", _args, callback, asyncState);
                return _result;
            }
            
            public QueryResult EndExecuteQuery(System.IAsyncResult result) {
                object[] _args = new object[0];
                QueryResult _result = ((QueryResult)(base.EndInvoke("ExecuteQuery", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetEntities(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("GetEntities", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.ObjectModel.ObservableCollection<Entity> EndGetEntities(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<Entity> _result = ((System.Collections.ObjectModel.ObservableCollection<Entity>)(base.EndInvoke("GetEntities", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetLookupInformation(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("GetLookupInformation", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.ObjectModel.ObservableCollection<LookupField> EndGetLookupInformation(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<LookupField> _result = ((System.Collections.ObjectModel.ObservableCollection<LookupField>)(base.EndInvoke("GetLookupInformation", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetPersonalQueries(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("GetPersonalQueries", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.ObjectModel.ObservableCollection<Query> EndGetPersonalQueries(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<Query> _result = ((System.Collections.ObjectModel.ObservableCollection<Query>)(base.EndInvoke("GetPersonalQueries", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSavePersonalQuery(Query query, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = query;
                System.IAsyncResult _result = base.BeginInvoke("SavePersonalQuery", _args, callback, asyncState);
                return _result;
            }
            
            public void EndSavePersonalQuery(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("SavePersonalQuery", _args, result);
            }
            
            public System.IAsyncResult BeginSaveGlobalQuery(Query query, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = query;
                System.IAsyncResult _result = base.BeginInvoke("SaveGlobalQuery", _args, callback, asyncState);
                return _result;
            }
            
            public void EndSaveGlobalQuery(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("SaveGlobalQuery", _args, result);
            }
            
            public System.IAsyncResult BeginDeleteQuery(int queryId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = queryId;
                System.IAsyncResult _result = base.BeginInvoke("DeleteQuery", _args, callback, asyncState);
                return _result;
            }
            
            public void EndDeleteQuery(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("DeleteQuery", _args, result);
            }
        }
    }
}
