using System.Collections.Generic;

namespace Tormeto.SP.UI.Analys.ViewModel
{
    /// <summary>
    /// A table that a query can take fields from.
    /// </summary>
    public class Entity : NotifyingObject
    {
        private string name;
        private bool isChecked;
        private bool isEnabled = true;
        private bool isPrimary;
        private bool expanded;

        public Entity()
        {
            Fields = new List<Field>();
            CannotBeCombinedWith = new List<string>();
        }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value, "Name"); }
        }

        public List<Field> Fields { get; set; }

        /// <summary>
        /// The names of the entities that cannot be in a query with this one as its primary.
        /// </summary>
        public List<string> CannotBeCombinedWith { get; set; }

        public bool Checked
        {
            get { return isChecked; }
            set { Set(ref isChecked, value, "Checked"); }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { Set(ref isEnabled, value, "IsEnabled"); }
        }

        public bool IsPrimary
        {
            get { return isPrimary; }
            set { Set(ref isPrimary, value, "IsPrimary"); }
        }

        public bool Expanded
        {
            get { return expanded; }
            set { Set(ref expanded, value, "Expanded"); }
        }
    }
}
