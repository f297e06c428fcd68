using System;

namespace Tormeto.SP.UI.Analys.ViewModel
{
    /// <summary>
    /// A column of an entity: its names in the grid and in the query builder, its internal name
    /// (the key of its value in a result row) and its types.
    /// </summary>
    public class Field : NotifyingObject
    {
        private bool isChecked;

        public string NameInGrid { get; set; }
        public string NameInQueryBuilder { get; set; }
        public string InternalName { get; set; }
        public Type DataType { get; set; }
        public Type DataTypeInGrid { get; set; }

        /// <summary>
        /// The lookup field whose values this field takes; empty for a plain field.
        /// </summary>
        public string LookupColumn { get; set; }

        public bool Checked
        {
            get { return isChecked; }
            set { Set(ref isChecked, value, "Checked"); }
        }
    }
}
