namespace Tormeto.SP.UI.Analys.Data.AnalyseService
{
    using System.Runtime.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Tormeto.SP.Services", ConfigurationName="AnalyseService.ClientAnalysService")]
    public interface ClientAnalysService
    {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://Tormeto.SP.Services/ClientAnalysService/ExecuteQuery", ReplyAction="http://Tormeto.SP.Services/ClientAnalysService/ExecuteQueryResponse")]
        System.IAsyncResult BeginExecuteQuery(Tormeto.SP.UI.Analys.Data.AnalyseService.Query query, System.AsyncCallback callback, object asyncState);
        
        Tormeto.SP.UI.Analys.Data.AnalyseService.QueryResult EndExecuteQuery(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://Tormeto.SP.Services/ClientAnalysService/GetEntities", ReplyAction="http://Tormeto.SP.Services/ClientAnalysService/GetEntitiesResponse")]
        System.IAsyncResult BeginGetEntities(System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.Entity> EndGetEntities(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://Tormeto.SP.Services/ClientAnalysService/GetLookupInformation", ReplyAction="http://Tormeto.SP.Services/ClientAnalysService/GetLookupInformationResponse")]
        System.IAsyncResult BeginGetLookupInformation(System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.LookupField> EndGetLookupInformation(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://Tormeto.SP.Services/ClientAnalysService/GetPersonalQueries", ReplyAction="http://Tormeto.SP.Services/ClientAnalysService/GetPersonalQueriesResponse")]
        System.IAsyncResult BeginGetPersonalQueries(System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.Query> EndGetPersonalQueries(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://Tormeto.SP.Services/ClientAnalysService/SavePersonalQuery", ReplyAction="http://Tormeto.SP.Services/ClientAnalysService/SavePersonalQueryResponse")]
        System.IAsyncResult BeginSavePersonalQuery(Tormeto.SP.UI.Analys.Data.AnalyseService.Query query, System.AsyncCallback callback, object asyncState);
        
        void EndSavePersonalQuery(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://Tormeto.SP.Services/ClientAnalysService/SaveGlobalQuery", ReplyAction="http://Tormeto.SP.Services/ClientAnalysService/SaveGlobalQueryResponse")]
        System.IAsyncResult BeginSaveGlobalQuery(Tormeto.SP.UI.Analys.Data.AnalyseService.Query query, System.AsyncCallback callback, object asyncState);
        
        void EndSaveGlobalQuery(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://Tormeto.SP.Services/ClientAnalysService/DeleteQuery", ReplyAction="http://Tormeto.SP.Services/ClientAnalysService/DeleteQueryResponse")]
        System.IAsyncResult BeginDeleteQuery(int queryId, System.AsyncCallback callback, object asyncState);
        
        void EndDeleteQuery(System.IAsyncResult result);
    }
    
    /// <summary>
    /// Query filter operator.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="FilterOperator", Namespace="http://schemas.datacontract.org/2004/07/Talnetro.SOA.Tormeto.WCF.DataContracts.A" +
        "nalys")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum FilterOperator : int {
        
        /// <summary>
        /// Mindre än
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsLessThan = 0,

        /// <summary>
        /// Mindre än eller lika med
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsLessThanOrEqualTo = 1,

        /// <summary>
        /// Lika med
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsEqualTo = 2,

        /// <summary>
        /// Ej lika med
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsNotEqualTo = 3,

        /// <summary>
        /// Större än eller lika med
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsGreaterThanOrEqualTo = 4,

        /// <summary>
        /// Större än
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsGreaterThan = 5,

        /// <summary>
        /// Börjar med
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartsWith = 6,

        /// <summary>
        /// Slutar med
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndsWith = 7,

        /// <summary>
        /// Innehåller
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contains = 8,

        /// <summary>
        /// Innehåller inte
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DoesNotContain = 9,

        /// <summary>
        /// Är innehållet av
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsContainedIn = 10,

        /// <summary>
        /// Är inte innehållet av
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsNotContainedIn = 11,
    }
}
