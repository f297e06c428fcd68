using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Tormeto.SP.UI.Analys.ViewModel
{
    public class QueryResult
    {
        /// <summary>
        /// One dictionary a row, from a field's InternalName to its value, as the grid binds
        /// each column to row[InternalName].
        /// </summary>
        public ObservableCollection<Dictionary<string, object>> Data { get; set; }
        public string ErrorMessage { get; set; }
        public bool HasError { get; set; }
    }

    /// <summary>
    /// The values that a lookup field can take.
    /// </summary>
    public class LookupField
    {
        public string FieldName { get; set; }
        public List<LookupValue> Values { get; set; }
    }

    public class LookupValue
    {
        public Guid ID { get; set; }
        public string Value { get; set; }
    }
}
