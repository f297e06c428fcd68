using System.Collections.Generic;
using Telerik.Windows.Data;

namespace Tormeto.SP.UI.Analys.ViewModel
{
    /// <summary>
    /// A filter, or a group of filters, in a query's filter tree.
    /// </summary>
    public interface IFilterPart
    {
    }

    public class FieldFilter : IFilterPart
    {
        public Field Field { get; set; }
        public FilterOperator Operator { get; set; }

        /// <summary>
        /// The value compared with; for a lookup field, the ID (a Guid) of a lookup value.
        /// </summary>
        public object Value { get; set; }
    }

    public class FilterGroup : IFilterPart
    {
        public GroupOperator Operator { get; set; }
        public List<IFilterPart> Parts { get; set; }
    }
}
