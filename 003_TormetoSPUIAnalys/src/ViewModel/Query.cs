/*
 * A view-model query that turns tick changes on its entities and fields into one Entities change
 * notification, so bindings on Entities and DisplayFields refresh. The Entities setter
 * unsubscribes from the old list's entities and fields and subscribes to the new list's.
 * DisplayFields is computed afresh on every read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Tormeto.SP.UI.Analys.ViewModel
{
    /// <summary>
    /// A query as the builder edits it. "Entities" is raised when the list is set and when an
    /// entity or field in it is ticked or unticked.
    /// </summary>
    public class Query : NotifyingObject
    {
        private int id;
        private string name;
        private bool isPersonal = true;
        private List<Entity> entities;

        public Query()
        {
            Entities = new List<Entity>();
            Filters = new List<IFilterPart>();
        }

        public int ID
        {
            get { return id; }
            set { Set(ref id, value, "ID"); }
        }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value, "Name"); }
        }

        public bool IsPersonal
        {
            get { return isPersonal; }
            set { Set(ref isPersonal, value, "IsPersonal"); }
        }

        public List<Entity> Entities
        {
            get { return entities; }
            set
            {
                // Unsubscribing first keeps a replaced list from raising Entities on this query
                // when its items are later ticked.
                if (entities != null)
                    Listen(entities, false);
                entities = value;
                if (entities != null)
                    Listen(entities, true);
                OnPropertyChanged("Entities");
            }
        }

        public List<IFilterPart> Filters { get; set; }

        /// <summary>
        /// The ticked fields of the ticked entities.
        /// </summary>
        public List<Field> DisplayFields
        {
            // Example: entity A ticked with field x ticked and y not, and entity B unticked with
            // field z ticked, give [x]; a field under an unticked entity is left out.
            get { return Entities.Where(e => e.Checked).SelectMany(e => e.Fields.Where(f => f.Checked)).ToList(); }
        }

        private void Listen(List<Entity> list, bool listen)
        {
            // Subscriptions follow the items in the list at the moment Entities is set; items
            // added to or removed from that list afterwards are not subscribed or released here.
            foreach (Entity entity in list)
            {
                if (listen) entity.PropertyChanged += Part_PropertyChanged;
                else entity.PropertyChanged -= Part_PropertyChanged;

                // An entity whose Fields is null counts as having no fields, so subscribing does
                // not throw.
                foreach (Field field in entity.Fields ?? new List<Field>())
                {
                    if (listen) field.PropertyChanged += Part_PropertyChanged;
                    else field.PropertyChanged -= Part_PropertyChanged;
                }
            }
        }

        private void Part_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Checked counts; changes to Expanded, IsEnabled or Name on an entity do not
            // raise Entities.
            if (e.PropertyName == "Checked")
                OnPropertyChanged("Entities");
        }
    }
}
