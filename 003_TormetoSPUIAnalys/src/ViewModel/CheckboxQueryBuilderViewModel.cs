/*
 * Holds the state of a checkbox-style query builder around one Query and keeps entity and field
 * check marks consistent with the chosen primary entity. Setting PrimaryEntity checks that entity,
 * clears IsPrimary on the others, and unchecks and disables every entity listed as incompatible
 * with it; switching to a different primary first calls Reset. When the Query raises a change for
 * Entities, the fields of unchecked entities are unchecked. RelatedEntities, SelectedEntities and
 * HasEntitySelected are computed from Query.Entities on every read, so each state change re-raises
 * their names for bound views.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Tormeto.SP.UI.Analys.ViewModel
{
    public class CheckboxQueryBuilderViewModel : INotifyPropertyChanged
    {
        #region Fields
        private Query query;
        private Entity primaryEntity;
        private bool selectionModeSelectQuery = false;
        #endregion

        #region Constructor
        public CheckboxQueryBuilderViewModel()
        {
            Query = new Query();
            Query.PropertyChanged += Query_PropertyChanged;
            SavedQueries = new List<Query>();
        }

        /// <summary>
        /// Reacts only to an Entities change. It clears the fields under unchecked entities first,
        /// then re-announces the derived properties so that bindings read them again.
        /// </summary>
        private void Query_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Entities")
            {
                DisableFields();
                OnPropertyChanged("HasEntitySelected");
                OnPropertyChanged("PrimaryEntity");
                OnPropertyChanged("RelatedEntities");
                OnPropertyChanged("Query");
            }
        }

        /// <summary>
        /// For example, if entity B is unchecked while its fields X and Y are checked, both fields
        /// become unchecked. Fields of checked entities are left as they are.
        /// </summary>
        public void DisableFields()
        {
            List<Entity> notSelectedEntities = this.Query.Entities.Where(e => e.Checked == false).ToList();
            foreach ( var e  in notSelectedEntities)
            {
                //unselect all fields from unselected entities
                e.Fields.ForEach(fi => fi.Checked = false);
            } 
            
        }

        #endregion

        #region Properties
        public Query Query
        {
            get
            {
                return query;
            }
            set
            {
                // A null value is ignored, so Query is never null after construction. The handler
                // moves from the old query to the new one.
                if (value != null)
                {
                    if (query != null)
                        query.PropertyChanged -= Query_PropertyChanged;
                    query = value;
                    query.PropertyChanged += Query_PropertyChanged;
                    OnPropertyChanged("HasEntitySelected");
                    OnPropertyChanged("PrimaryEntity");
                    OnPropertyChanged("RelatedEntities");
                    OnPropertyChanged("Query");
                    OnPropertyChanged("SelectedEntities");
                }
            }
        }

        public List<Query> SavedQueries { get; set; }

        /// <summary>
        /// A null value is ignored. Entities are matched by Name, so the value need not be the
        /// instance held in Query.Entities, but exactly one entity must carry that name or Single
        /// throws.
        /// </summary>
        public Entity PrimaryEntity
        {
            get { return primaryEntity; }
            set
            {
                if (value != null)
                {
                    if (primaryEntity != null && primaryEntity != value)
                    {
                        // Switching to a different primary clears check marks, enablement,
                        // filters, name and ID before the new primary is applied. The first
                        // assignment, or assigning the same instance again, skips this step.
                        Reset();
                    }
                     primaryEntity = value;
                    this.Query.Entities.ForEach(e => e.IsPrimary = false);
                    this.Query.Entities.Single(e => e.Name == primaryEntity.Name).IsPrimary = true;
                    this.Query.Entities.Single(e => e.Name == primaryEntity.Name).Checked = true;
                    // Example: with entities A, B and C, where A lists C as incompatible, A
                    // becomes primary and checked, C is unchecked and disabled with its fields
                    // unchecked, and B keeps its state.
                    this.Query.Entities.Where(entity => primaryEntity.CannotBeCombinedWith.Any(name => name == entity.Name)).ToList().ForEach(incompatibleEntity =>
                    {
                        incompatibleEntity.Checked = false;
                        incompatibleEntity.IsEnabled = false;
                        incompatibleEntity.Fields.ForEach(f =>
                        {
                            f.Checked = false;
                        });
                    });

                    OnPropertyChanged("HasEntitySelected");
                    OnPropertyChanged("PrimaryEntity");
                    OnPropertyChanged("RelatedEntities");
                    OnPropertyChanged("Query");
                    OnPropertyChanged("SelectedEntities");
                }
            }
        }

        /// <summary>
        /// Empty while no primary entity is set; otherwise holds the enabled entities other than
        /// the primary, which is only B in the example above. Each read builds a new list.
        /// </summary>
        public List<Entity> RelatedEntities
        {
            get
            {
                return this.Query.Entities.Where(e => PrimaryEntity != null && e.IsEnabled && e.Name != PrimaryEntity.Name).ToList();
            }
        }

        public List<Entity> SelectedEntities
        {
            get
            {
                return this.Query.Entities.Where(e => e.Checked).ToList();
            }
        }

        public bool HasEntitySelected
        {
            get
            {
                return this.Query.Entities.Any(e => e.Checked);
            }
        }

        public bool SelectionModeSelectQuery
        {
            get
            {
                return selectionModeSelectQuery;
            }
            set
            {
                selectionModeSelectQuery = value;
                OnPropertyChanged("SelectionModeSelectQuery");
            }
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
        #endregion

        #region Methods
        public void Reset()
        {
            // Every entity is unchecked and re-enabled, which undoes the disabling applied to
            // incompatible entities, and all of its fields are unchecked.
            query.Entities.ForEach(e =>
                                       {
                                           e.Checked = false;
                                           e.IsEnabled = true;
                                           e.Fields.ForEach(f =>
                                                                {
                                                                    f.Checked = false;
                                                                });
                                       });
            // The backing field is cleared directly because the PrimaryEntity setter ignores null.
            primaryEntity = null;

            this.Query.Filters.Clear();
            this.Query.Name = string.Empty;
            this.Query.ID = 0;
            this.Query.IsPersonal = true;
            this.RelatedEntities.Clear();

            OnPropertyChanged("HasEntitySelected");
            OnPropertyChanged("PrimaryEntity");
            OnPropertyChanged("RelatedEntities");
            OnPropertyChanged("Query");
            OnPropertyChanged("SelectedEntities");

        }
        #endregion
    }
}
