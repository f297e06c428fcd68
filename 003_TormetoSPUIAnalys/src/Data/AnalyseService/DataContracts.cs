/*
 * Client-side data contracts for the analysis service, with the event args that its asynchronous
 * calls complete with. A query holds entities, display fields and a filter tree whose leaves are
 * FieldFilter and whose nodes are FilterGroup joined by And or Or. The KnownType attributes let
 * the serializer rebuild that tree through the IFilterPart interface. Each completed-event args
 * type keeps the call's raw results array and hands out its first element as the typed result.
 */
namespace Tormeto.SP.UI.Analys.Data.AnalyseService
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    internal static class DataContractNamespace
    {
        /// <summary>
        /// Every contract here uses this namespace; it has to equal the one the service's contracts
        /// use, because the serializer matches types and members by name and namespace.
        /// </summary>
        public const string Analys = "http://schemas.datacontract.org/2004/07/Talnetro.SOA.Tormeto.WCF.DataContracts.Analys";
    }

    /// <summary>
    /// A filter, or a group of filters, in a query's filter tree.
    /// </summary>
    public interface IFilterPart
    {
    }

    [DataContract(Namespace = DataContractNamespace.Analys)]
    public enum GroupOperator
    {
        [EnumMember] And,
        [EnumMember] Or
    }

    /// <summary>
    /// Filters is typed by the IFilterPart interface, so both concrete filter classes must be
    /// declared as known types, or the serializer cannot write or read them.
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.Analys)]
    [KnownType(typeof(FieldFilter))]
    [KnownType(typeof(FilterGroup))]
    public class Query
    {
        [DataMember] public int QueryID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public bool IsPersonal { get; set; }
        [DataMember] public ObservableCollection<Entity> Entities { get; set; }
        [DataMember] public ObservableCollection<Field> DisplayFields { get; set; }
        [DataMember] public ObservableCollection<IFilterPart> Filters { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Analys)]
    public class Entity
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public ObservableCollection<Field> Fields { get; set; }
        [DataMember] public ObservableCollection<string> CannotBeCombinedWith { get; set; }
        [DataMember] public bool IsChecked { get; set; }
        [DataMember] public bool IsPrimary { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Analys)]
    public class Field
    {
        [DataMember] public string NameInGrid { get; set; }
        [DataMember] public string NameInQueryBuilder { get; set; }
        [DataMember] public string InternalName { get; set; }
        /// <summary>The field's type by name, such as "System.Double".</summary>
        [DataMember] public string DataType { get; set; }
        [DataMember] public string DataTypeInGrid { get; set; }
        /// <summary>The lookup field whose values this field takes; empty for a plain field.</summary>
        [DataMember] public string LookupColumn { get; set; }
        [DataMember] public bool IsChecked { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Analys)]
    public class FieldFilter : IFilterPart
    {
        [DataMember] public Field Field { get; set; }
        [DataMember] public FilterOperator Operator { get; set; }
        /// <summary>The value compared with, or a lookup value's ID for a lookup field.</summary>
        [DataMember] public object Value { get; set; }
    }

    /// <summary>
    /// Parts is again typed by IFilterPart, so the same known types are declared here to let groups
    /// nest to any depth.
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.Analys)]
    [KnownType(typeof(FieldFilter))]
    [KnownType(typeof(FilterGroup))]
    public class FilterGroup : IFilterPart
    {
        [DataMember] public GroupOperator Operator { get; set; }
        [DataMember] public ObservableCollection<IFilterPart> Parts { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Analys)]
    public class QueryResult
    {
        /// <summary>One dictionary a row, from a field's InternalName to its value.</summary>
        [DataMember] public ObservableCollection<Dictionary<string, object>> Data { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
        /// <summary>
        /// A failure reported inside a call that itself completed, apart from the Error of the
        /// completed-event args.
        /// </summary>
        [DataMember] public bool HasError { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Analys)]
    public class LookupField
    {
        [DataMember] public string FieldName { get; set; }
        [DataMember] public ObservableCollection<LookupValue> Values { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Analys)]
    public class LookupValue
    {
        /// <summary>
        /// The Guid that a FieldFilter on a lookup field carries as its Value.
        /// </summary>
        [DataMember] public Guid ID { get; set; }
        [DataMember] public string Value { get; set; }
    }

    /// <summary>
    /// The completed-event args of an operation with a result: Result throws the call's error.
    /// </summary>
    public class ResultCompletedEventArgs<T> : System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// The operation's return values as the proxy passes them in; Result reads only the first.
        /// </summary>
        private readonly object[] results;

        public ResultCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public T Result
        {
            get
            {
                // Throws if the call failed or was cancelled, so reading Result without checking
                // Error or Cancelled first raises here, as a TargetInvocationException wrapping
                // the error or an InvalidOperationException on cancel.
                base.RaiseExceptionIfNecessary();
                // The cast fails if the first result is not a T; a null first result comes back as
                // null for the reference types used below.
                return (T)this.results[0];
            }
        }
    }

    /// <summary>
    /// Each subclass only fixes T, giving one operation's completed event a concrete args type.
    /// </summary>
    public class ExecuteQueryCompletedEventArgs : ResultCompletedEventArgs<QueryResult>
    {
        public ExecuteQueryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetEntitiesCompletedEventArgs : ResultCompletedEventArgs<ObservableCollection<Entity>>
    {
        public GetEntitiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetLookupInformationCompletedEventArgs : ResultCompletedEventArgs<ObservableCollection<LookupField>>
    {
        public GetLookupInformationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetPersonalQueriesCompletedEventArgs : ResultCompletedEventArgs<ObservableCollection<Query>>
    {
        public GetPersonalQueriesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }
}
