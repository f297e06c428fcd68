// Replacement for the analysis service, which can't be had here: it hosts the ClientAnalysService
// contract (same actions and namespaces as the client's proxy) over the binding that WCFHelper
// builds for http. Entities, fields, rows and lookup values come from analysis-data.xml; saved
// queries are kept in memory while it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Tormeto.SP.UI.Analys.Data.AnalyseService;

namespace AnalysisService
{
    [ServiceContract(Namespace = "http://Tormeto.SP.Services", Name = "ClientAnalysService")]
    public interface IClientAnalysService
    {
        [OperationContract]
        QueryResult ExecuteQuery(Query query);

        [OperationContract]
        ObservableCollection<Entity> GetEntities();

        [OperationContract]
        ObservableCollection<LookupField> GetLookupInformation();

        [OperationContract]
        ObservableCollection<Query> GetPersonalQueries();

        [OperationContract]
        void SavePersonalQuery(Query query);

        [OperationContract]
        void SaveGlobalQuery(Query query);

        [OperationContract]
        void DeleteQuery(int queryId);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class ClientAnalysService : IClientAnalysService
    {
        private readonly XElement data;
        private readonly Dictionary<int, Query> savedQueries = new Dictionary<int, Query>();
        private readonly Dictionary<Tuple<string, Guid>, string> lookupTexts;
        private readonly Dictionary<string, Dictionary<string, Type>> fieldTypes;

        public ClientAnalysService(string dataFile)
        {
            data = XDocument.Load(dataFile).Root;
            // A lookup value's text by its field and ID, read once for the filters of every query.
            lookupTexts = GetLookupInformation().SelectMany(l => l.Values.Select(v => new { l.FieldName, v.ID, v.Value }))
                .ToDictionary(v => Tuple.Create(v.FieldName, v.ID), v => v.Value);
            // Each entity's field types by internal name, read once for the rows of every query.
            fieldTypes = data.Elements("entity").ToDictionary(e => (string)e.Attribute("name"), e => e.Elements("field")
                .ToDictionary(f => (string)f.Attribute("internalName"), f => Type.GetType((string)f.Attribute("dataType"))));
        }

        /// <summary>
        /// Hosts the service on the address, with the data file beside this assembly.
        /// </summary>
        public static ServiceHost Open(string address)
        {
            string folder = Path.GetDirectoryName(new Uri(typeof(ClientAnalysService).Assembly.CodeBase).LocalPath);
            var host = new ServiceHost(new ClientAnalysService(Path.Combine(folder, "analysis-data.xml")));
            host.AddServiceEndpoint(typeof(IClientAnalysService),
                new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly) { MaxReceivedMessageSize = Int32.MaxValue }, new Uri(address));
            host.Open();
            return host;
        }

        public ObservableCollection<Entity> GetEntities()
        {
            return new ObservableCollection<Entity>(data.Elements("entity").Select(entity => new Entity
            {
                Name = (string)entity.Attribute("name"),
                Fields = new ObservableCollection<Field>(entity.Elements("field").Select(field => new Field
                {
                    InternalName = (string)field.Attribute("internalName"),
                    NameInGrid = (string)field.Attribute("nameInGrid"),
                    NameInQueryBuilder = (string)field.Attribute("nameInQueryBuilder"),
                    DataType = (string)field.Attribute("dataType"),
                    DataTypeInGrid = (string)field.Attribute("dataTypeInGrid") ?? (string)field.Attribute("dataType"),
                    LookupColumn = (string)field.Attribute("lookupColumn")
                })),
                CannotBeCombinedWith = new ObservableCollection<string>(((string)entity.Attribute("cannotBeCombinedWith") ?? "")
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            }));
        }

        public ObservableCollection<LookupField> GetLookupInformation()
        {
            return new ObservableCollection<LookupField>(data.Elements("lookup").Select(lookup => new LookupField
            {
                FieldName = (string)lookup.Attribute("fieldName"),
                Values = new ObservableCollection<LookupValue>(lookup.Elements("value").Select(value => new LookupValue
                {
                    ID = (Guid)value.Attribute("id"),
                    Value = (string)value.Attribute("value")
                }))
            }));
        }

        /// <summary>
        /// The rows of the query's primary entity that its filters let through (the top-level
        /// parts all must match), each with the values of the query's ticked fields, those of the
        /// ticked related entities taken from the related row that the row names.
        /// </summary>
        public QueryResult ExecuteQuery(Query query)
        {
            Entity primary = (query.Entities ?? new ObservableCollection<Entity>()).FirstOrDefault(e => e.IsPrimary);
            if (primary == null)
                return new QueryResult { HasError = true, ErrorMessage = "Frågan har ingen primär entitet." };

            XElement entity = EntityData(primary.Name);
            var related = query.Entities.Where(e => e.IsChecked && !e.IsPrimary).Select(e => EntityData(e.Name)).ToList();
            var rows = entity.Elements("row").Select(row =>
            {
                var values = Values(entity, row);
                // A row names the row of a related entity that it belongs to: the entity's name, the row's id.
                foreach (XElement other in related)
                {
                    string id = (string)row.Attribute((string)other.Attribute("name"));
                    foreach (var value in Values(other, other.Elements("row").FirstOrDefault(r => id != null && (string)r.Attribute("id") == id)))
                        values[value.Key] = value.Value;
                }
                return values;
            });

            var result = new QueryResult { Data = new ObservableCollection<Dictionary<string, object>>() };
            foreach (var row in rows.Where(row => (query.Filters ?? new ObservableCollection<IFilterPart>()).All(part => Matches(part, row))))
            {
                var values = new Dictionary<string, object>();
                foreach (Field field in query.DisplayFields ?? new ObservableCollection<Field>())
                {
                    object value;
                    row.TryGetValue(field.InternalName, out value);
                    values[field.InternalName] = value;
                }
                result.Data.Add(values);
            }
            return result;
        }

        private XElement EntityData(string name)
        {
            return data.Elements("entity").Single(e => (string)e.Attribute("name") == name);
        }

        /// <summary>
        /// The row's field values, typed as the entity's fields; none for no row.
        /// </summary>
        private Dictionary<string, object> Values(XElement entity, XElement row)
        {
            var types = fieldTypes[(string)entity.Attribute("name")];
            return (row == null ? Enumerable.Empty<XAttribute>() : row.Attributes()).Where(a => types.ContainsKey(a.Name.LocalName)).ToDictionary(
                a => a.Name.LocalName, a => Convert.ChangeType(a.Value, types[a.Name.LocalName], CultureInfo.InvariantCulture));
        }

        private bool Matches(IFilterPart part, Dictionary<string, object> row)
        {
            FilterGroup group = part as FilterGroup;
            if (group != null)
                return group.Operator == GroupOperator.And ? group.Parts.All(p => Matches(p, row)) : group.Parts.Any(p => Matches(p, row));

            FieldFilter filter = (FieldFilter)part;
            object wanted = filter.Value;
            if (!string.IsNullOrEmpty(filter.Field.LookupColumn) && wanted is Guid)
            {
                string text;
                lookupTexts.TryGetValue(Tuple.Create(filter.Field.LookupColumn, (Guid)wanted), out text);
                wanted = text;
            }
            object actual;
            row.TryGetValue(filter.Field.InternalName, out actual);
            return Compare(actual, filter.Operator, wanted);
        }

        private static bool Compare(object actual, FilterOperator op, object wanted)
        {
            string actualText = Convert.ToString(actual, CultureInfo.InvariantCulture) ?? "";
            string wantedText = Convert.ToString(wanted, CultureInfo.InvariantCulture) ?? "";
            switch (op)
            {
                case FilterOperator.StartsWith: return actualText.StartsWith(wantedText, StringComparison.OrdinalIgnoreCase);
                case FilterOperator.EndsWith: return actualText.EndsWith(wantedText, StringComparison.OrdinalIgnoreCase);
                case FilterOperator.Contains: return actualText.IndexOf(wantedText, StringComparison.OrdinalIgnoreCase) >= 0;
                case FilterOperator.DoesNotContain: return actualText.IndexOf(wantedText, StringComparison.OrdinalIgnoreCase) < 0;
                case FilterOperator.IsContainedIn: return wantedText.IndexOf(actualText, StringComparison.OrdinalIgnoreCase) >= 0;
                case FilterOperator.IsNotContainedIn: return wantedText.IndexOf(actualText, StringComparison.OrdinalIgnoreCase) < 0;
            }

            if (actual == null || wanted == null)
                return op == FilterOperator.IsNotEqualTo ? actual != wanted : op == FilterOperator.IsEqualTo && actual == wanted;

            int order = actual is string
                ? string.Compare(actualText, wantedText, StringComparison.OrdinalIgnoreCase)
                : Comparer.DefaultInvariant.Compare(actual, Convert.ChangeType(wanted, actual.GetType(), CultureInfo.InvariantCulture));
            switch (op)
            {
                case FilterOperator.IsLessThan: return order < 0;
                case FilterOperator.IsLessThanOrEqualTo: return order <= 0;
                case FilterOperator.IsEqualTo: return order == 0;
                case FilterOperator.IsNotEqualTo: return order != 0;
                case FilterOperator.IsGreaterThanOrEqualTo: return order >= 0;
                default: return order > 0;
            }
        }

        public ObservableCollection<Query> GetPersonalQueries()
        {
            return new ObservableCollection<Query>(savedQueries.OrderBy(q => q.Key).Select(q => q.Value));
        }

        public void SavePersonalQuery(Query query)
        {
            Save(query, true);
        }

        public void SaveGlobalQuery(Query query)
        {
            Save(query, false);
        }

        /// <summary>
        /// A query with QueryID 0 has not been saved: it gets the next free ID. Any other replaces
        /// the one saved under its ID.
        /// </summary>
        private void Save(Query query, bool personal)
        {
            query.IsPersonal = personal;
            if (query.QueryID == 0)
                query.QueryID = savedQueries.Keys.DefaultIfEmpty(0).Max() + 1;
            savedQueries[query.QueryID] = query;
        }

        public void DeleteQuery(int queryId)
        {
            savedQueries.Remove(queryId);
        }
    }
}
