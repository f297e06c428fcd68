/*
 * Shows entities and their fields in a Telerik tree view, loaded asynchronously through
 * AnalyseServiceWrapper, and tracks which of them the user has checked. The check and uncheck
 * handlers write the Checked flag onto the bound Entity and Field objects. They then raise
 * EntitiesSelected or FieldsUpdated with lists rebuilt from the tree's top-level items. Checking
 * an entity disables and clears the entities named in its CannotBeCombinedWith list.
 * SetCheckedItems restores a saved selection, and Reset reloads the data.
 */
using System;
using System.Linq;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Tormeto.SP.UI.Analys.Domain;
using Tormeto.SP.UI.Analys.Data;
using System.Collections.Generic;
using Tormeto.SP.UI.Analys.ViewModel;
using System.Windows.Controls;
using System.Windows;

namespace Tormeto.SP.UI.Analys.Controls
{
    public partial class TreeContainer : UserControl
    {
        public event EventHandler<GenericEventArgs<List<Entity>>> EntitiesSelected = (sender, e) => { }; //För att det inte ska vara null vid invokning
        public event EventHandler<GenericEventArgs<List<Field>>> FieldsUpdated = (sender, e) => { }; //För att det inte ska vara null vid invokning
        public TreeContainer()
        {
            InitializeComponent();
            // Loading is deferred to the Loaded event, so ItemsSource is still null right after
            // construction.
            Loaded += TreeContainer_Loaded;
        }

        private void TreeContainer_Loaded(object sender, RoutedEventArgs e)
        {
            GetData(() => { });
        }

        /// <summary>
        /// ItemsSource is cleared first, so the old tree disappears while the request runs.
        /// onSuccess runs only after the new entities are bound. On failure the error goes to
        /// ErrorHandler, onSuccess is never called and the tree stays empty.
        /// </summary>
        private void GetData(Action onSuccess)
        {
            EntityTree.ItemsSource = null;
            AnalyseServiceWrapper.Instance.GetEntities(entities =>
            {
                EntityTree.ItemsSource = entities;
                onSuccess();
            },
            ex =>
            {
                ErrorHandler.Instance.HandleError(ex);
            });
        }

        private void EntityTree_Checked(object sender, RadRoutedEventArgs e)
        {
            var item = e.OriginalSource as RadTreeViewItem;
            if (item.Item != null)
            {
                if (item.Item is Field) //Sätt entitetens checkvärde till true om värdet inte redan är true.
                {
                    var field = item.Item as Field;
                    field.Checked = true;
                    // FieldsUpdated is raised before the parent entity is checked, and checking a
                    // field never raises EntitiesSelected.
                    RaiseFieldsUpdatedEvent();
                    // The cast to Entity relies on each Field item sitting directly under an
                    // Entity item.
                    var parent = item.ParentItem;
                    (parent.Item as Entity).Checked = true;
                }
                else
                {
                    var entity = item.Item as Entity;
                    entity.Checked = true;
                    // Incompatible entities are cleared before the event fires, so subscribers
                    // already see them unchecked.
                    DisableIncompatible(entity);
                    RaiseEntitiesUpdatedEvent();
                }
            }
        }

        /// <summary>
        /// For example, if currEntity lists "B", the top-level entity named B is unchecked,
        /// disabled and has all its fields unchecked. ToList builds the match list before anything
        /// is changed.
        /// </summary>
        private void DisableIncompatible(Entity currEntity)
        {
            EntityTree.Items.OfType<Entity>()
                .Where(ent => currEntity.CannotBeCombinedWith.Any(name => name == ent.Name))
                .ToList()
                .ForEach(incompatibleEntity =>
                {
                    incompatibleEntity.Checked = false;
                    incompatibleEntity.IsEnabled = false;
                    incompatibleEntity.Fields.ForEach(f =>
                    {
                        f.Checked = false;
                    });
                });
        }

        private void RaiseFieldsUpdatedEvent()
        {
            FieldsUpdated(this, new GenericEventArgs<List<Field>>(GetCurrentFields()));
        }

        /// <summary>
        /// Entities are matched by Name and fields by InternalName, and fields only inside matched
        /// entities. No event is raised, and nothing happens if the tree has not loaded yet.
        /// </summary>
        public void SetCheckedItems(List<Entity> entities, List<Field> fields)
        {
            EntityTree.Items.OfType<Entity>().ToList().ForEach(entity =>
            {

                if (entities.Any(e => e.Name == entity.Name))
                {
                    entity.Checked = true;
                    entity.Expanded = true;
                    if (entity.CannotBeCombinedWith.Any())
                    {
                        DisableIncompatible(entity);
                    }
                    entity.Fields.ForEach(f =>
                    {
                        if (fields.Any(qf => qf.InternalName == f.InternalName))
                            f.Checked = true;
                    });
                }
            });
        }

        /// <summary>
        /// Checked fields are gathered in tree order from every top-level entity, whether or not
        /// that entity itself is checked.
        /// </summary>
        public List<Field> GetCurrentFields()
        {
            var fields = new List<Field>();
            EntityTree.Items.OfType<Entity>().ToList().ForEach(e => fields.AddRange(e.Fields.Where(f => f.Checked)));

            return fields;
        }

        /// <summary>
        /// onSuccess runs only once the reloaded entities are bound.
        /// </summary>
        public void Reset(Action onSuccess)
        {
            this.GetData(onSuccess);
        }

        public List<Entity> GetCurrentEntities()
        {
            return EntityTree.Items.OfType<Entity>().Where(e => e.Checked).ToList();
        }

        private void EntityTree_Unchecked(object sender, RadRoutedEventArgs e)
        {
            var item = e.OriginalSource as RadTreeViewItem;
            if (item.Item is Field)
            {
                var field = item.Item as Field;
                field.Checked = false;
                RaiseFieldsUpdatedEvent();
            }
            else
            {
                var entity = item.Item as Entity;
                entity.Checked = false;
                // All fields of the entity are cleared, but only EntitiesSelected is raised, not
                // FieldsUpdated.
                entity.Fields.ForEach(f =>
                {
                    f.Checked = false;
                });
                // When the unchecked entity has an incompatibility list, every top-level entity is
                // enabled again, not only the ones it disabled.
                if (entity.CannotBeCombinedWith.Any())
                {
                    EntityTree.Items.OfType<Entity>().ToList().ForEach(ent =>
                    {
                        ent.IsEnabled = true;
                    });
                }
                RaiseEntitiesUpdatedEvent();
            }
        }

        private void RaiseEntitiesUpdatedEvent()
        {
            List<Entity> checkedEntities = EntityTree.Items.OfType<Entity>().Where(item => item.Checked).ToList();

            this.EntitiesSelected(this, new GenericEventArgs<List<Entity>>(checkedEntities));
        }

        private void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
        {

        }
    }
}
