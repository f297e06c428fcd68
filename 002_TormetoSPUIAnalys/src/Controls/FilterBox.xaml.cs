/*
 * Translates between the Telerik data filter's descriptor tree and the application's IFilterPart
 * tree, in which FieldFilter leaves sit inside FilterGroup nodes joined by And or Or.
 * SetDataSource keeps the filter's property definitions in step with the chosen entity types and
 * records them in currentTypesInFilters, which GetFieldByName searches later to turn a descriptor
 * member back into a Field. When the control loads it fetches lookup information. From then on,
 * lookup fields are edited through a combo box of display values, while their IFilterPart values
 * hold the matching ID. SetFiltersRecursive and AddPartsRecursive convert between the two. A
 * button shows or hides the filter pane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tormeto.SP.UI.Analys.Data;
using Tormeto.SP.UI.Analys.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataFilter;
using Telerik.Windows.Data;

namespace Tormeto.SP.UI.Analys.Controls
{
    public partial class FilterBox
    {
        /// <summary>
        /// Entity types whose fields are currently offered as filter properties, matched by Name.
        /// SetDataSource adds and removes entries, and GetFieldByName searches them in list order.
        /// </summary>
        List<Entity> currentTypesInFilters;
        /// <summary>
        /// Stays null until the lookup call in FilterBox_Loaded returns; until then SetFilters and
        /// GetCurrentFilters treat every field as a plain one.
        /// </summary>
        List<LookupField> lookupInfo;
        public FilterBox()
        {
            InitializeComponent();
            currentTypesInFilters = new List<Entity>();
            Loaded += FilterBox_Loaded;
        }

        /// <summary>
        /// With two or more top-level descriptors, wraps them in one FilterGroup that carries the
        /// collection's logical operator. For example, A and B joined by Or give a single Group(Or,
        /// [A, B]). With exactly one descriptor, that part is returned alone and the collection's
        /// operator is not kept. With none, the list is empty.
        /// </summary>
        public List<IFilterPart> GetCurrentFilters()
        {
            List<IFilterPart> filterParts = new List<IFilterPart>();
            if (Filter.FilterDescriptors.Count > 1)
            {
                FilterGroup top = new FilterGroup();
                top.Operator = Filter.FilterDescriptors.LogicalOperator == FilterCompositionLogicalOperator.And ? GroupOperator.And : GroupOperator.Or;
                top.Parts = new List<IFilterPart>();
                filterParts.Add(top);
                foreach (var item in Filter.FilterDescriptors)
                {
                    AddPartsRecursive(top.Parts, item);
                }
            }
            else if (Filter.FilterDescriptors.Count == 1)
            {
                AddPartsRecursive(filterParts, Filter.FilterDescriptors.First());
            }
            return filterParts;
        }

        /// <summary>
        /// Takes the IsContainedIn and IsNotContainedIn operators out of the choices offered for
        /// every property.
        /// </summary>
        public void FilterOperatorsLoading(object sender, FilterOperatorsLoadingEventArgs args)
        {
            if (args.AvailableOperators.Contains(FilterOperator.IsNotContainedIn))
                args.AvailableOperators.Remove(FilterOperator.IsNotContainedIn);
            if (args.AvailableOperators.Contains(FilterOperator.IsContainedIn))
                args.AvailableOperators.Remove(FilterOperator.IsContainedIn);
        }

        public void SetFilters(List<IFilterPart> filters)
        {
            SetFiltersRecursive(filters, Filter.FilterDescriptors);
        }

        /// <summary>
        /// Clears the target collection first, so a call replaces the existing filters instead of
        /// appending. The same method fills the top-level collection and each new composite's
        /// collection.
        /// </summary>
        private void SetFiltersRecursive(List<IFilterPart> filters, FilterDescriptorCollection descriptors)
        {

            descriptors.Clear();
            filters.ForEach(filterPart =>
            {
                if (filterPart is FieldFilter)
                {
                    // Lookup fields are matched on LookupColumn, the same name SetDataSource uses
                    // as PropertyName. The stored value is cast to Guid and swapped for the
                    // display value with that ID. The cast throws if the value is not a Guid, and
                    // First throws if no value has that ID.
                    if (lookupInfo != null && lookupInfo.Any(li => li.FieldName == (filterPart as FieldFilter).Field.LookupColumn))
                    {
                        var lookup = lookupInfo.First(li => li.FieldName == (filterPart as FieldFilter).Field.LookupColumn);
                        descriptors.Add(new FilterDescriptor
                        {
                            Member = (filterPart as FieldFilter).Field.LookupColumn,
                            Operator = (filterPart as FieldFilter).Operator,
                            Value = lookup.Values.First(v => v.ID == (Guid)(filterPart as FieldFilter).Value).Value
                        });
                    }
                    else
                    {
                        descriptors.Add(new FilterDescriptor
                        {
                            Member = (filterPart as FieldFilter).Field.InternalName,
                            Operator = (filterPart as FieldFilter).Operator,
                            Value = (filterPart as FieldFilter).Value
                        });
                    }
                }
                else if (filterPart is FilterGroup)
                {
                    FilterGroup group = (filterPart as FilterGroup);
                    CompositeFilterDescriptor descriptor = new CompositeFilterDescriptor();
                    descriptor.LogicalOperator = group.Operator == GroupOperator.And ? FilterCompositionLogicalOperator.And : FilterCompositionLogicalOperator.Or;

                    // The child collection is filled before the composite is added to its parent.
                    SetFiltersRecursive(group.Parts, descriptor.FilterDescriptors);
                    descriptors.Add(descriptor);
                }
            });
        }

        /// <summary>
        /// Reverse of SetFiltersRecursive: each FilterDescriptor becomes a FieldFilter, and each
        /// CompositeFilterDescriptor becomes a FilterGroup whose children are built recursively.
        /// </summary>
        private void AddPartsRecursive(List<IFilterPart> parts, IFilterDescriptor item)
        {
            if (item is FilterDescriptor)
            {
                //Single Filter                                
                FilterDescriptor descr = item as FilterDescriptor;
                // For a lookup field, the editor holds the display value, so it is mapped back to
                // that value's ID using Equals. First throws if the value is not among the lookup
                // values.
                if (lookupInfo != null && lookupInfo.Any(l => l.FieldName == descr.Member))
                {
                    var li = lookupInfo.First(l => l.FieldName == descr.Member);
                    parts.Add(new FieldFilter
                    {
                        Field = GetFieldByName(descr),
                        Operator = descr.Operator,
                        Value = li.Values.First(v => v.Value.Equals(descr.Value)).ID
                    });
                }
                else
                {
                    parts.Add(new FieldFilter
                    {
                        Field = GetFieldByName(descr),
                        Operator = descr.Operator,
                        Value = descr.Value
                    });
                }

            }
            else if (item is CompositeFilterDescriptor)
            {
                //Multi Filter
                CompositeFilterDescriptor desc = item as CompositeFilterDescriptor;
                FilterGroup group = new FilterGroup();
                group.Operator = desc.LogicalOperator == FilterCompositionLogicalOperator.And ? GroupOperator.And : GroupOperator.Or;
                group.Parts = new List<IFilterPart>();
                // The group is added to its parent before it is filled. This works because Parts
                // is the same list object that the recursion appends to.
                parts.Add(group);
                foreach (var itm in desc.FilterDescriptors)
                {
                    AddPartsRecursive(group.Parts, itm);
                }
            }
        }

        /// <summary>
        /// Returns the first field, across all tracked types, whose LookupColumn or InternalName
        /// equals the descriptor's Member. If two types share a name, the earlier tracked type
        /// wins. Returns null when nothing matches, and the FieldFilter then carries a null Field.
        /// </summary>
        private Field GetFieldByName(FilterDescriptor descr)
        {
            foreach (var item in currentTypesInFilters)
            {
                foreach (Field field in item.Fields)
                {
                    if (field.LookupColumn == descr.Member || field.InternalName == descr.Member)
                        return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds definitions for every type not yet tracked by Name. Lookup fields are named by
        /// their LookupColumn and typed as string, because the editor works with display strings.
        /// The display name is "Type - Field", and the removal step below depends on that prefix.
        /// </summary>
        public void SetDataSource(List<Entity> types)
        {
            types
                .Where(t => !currentTypesInFilters.Any(f => f.Name == t.Name))
                .ToList()
                .ForEach(currType =>
                {
                    Filter.ItemPropertyDefinitions.AddRange(currType.Fields.Select(f => new ItemPropertyDefinition
                    {
                        DisplayName = currType.Name + " - " + f.NameInQueryBuilder,
                        PropertyName = string.IsNullOrEmpty(f.LookupColumn) ? f.InternalName : f.LookupColumn,
                        PropertyType = string.IsNullOrEmpty(f.LookupColumn) ? f.DataType : typeof(string)
                    }));
                    currentTypesInFilters.Add(currType);
                });
            // Worked only after the additions, so newly added types are always in types and never
            // removed here. For example, if Order and Item are tracked and types is [Order,
            // Customer], Customer's fields are added, and Item's definitions and entry are
            // removed.
            var deselectedEntityTypes = currentTypesInFilters.Where(curr => !types.Any(t => t.Name == curr.Name)).ToList();
            deselectedEntityTypes
                .ForEach(type => 
                {
                    // Definitions are found by the "Name -" prefix of their display name, so this
                    // must match the format used when they were added.
                    var propertiesToRemove = Filter.ItemPropertyDefinitions
                        .Where(prop => prop.DisplayName.StartsWith(type.Name + " -"))
                        .ToList();
                    propertiesToRemove.ForEach(prop =>
                    {
                        Filter.ItemPropertyDefinitions.Remove(prop);
                    });
                    currentTypesInFilters.Remove(type);
                });
        }

        /// <summary>
        /// Clears only the descriptors. Property definitions and tracked types stay.
        /// </summary>
        public void Reset()
        {
            Filter.FilterDescriptors.Clear();
        }

        /// <summary>
        /// The lookup call returns through callbacks. Until the success callback runs, lookupInfo
        /// stays null and every field is treated as plain.
        /// </summary>
        void FilterBox_Loaded(object sender, RoutedEventArgs e)
        {
            PaneGroup.Visibility = Visibility.Collapsed;
            AnalyseServiceWrapper.Instance.GetLookupInformation(
                (result) =>
                {
                    lookupInfo = result;
                    lookupInfo.ForEach((field) =>
                    {
                        // Each lookup field name gets the ComboBoxEditor template.
                        // Filter_EditorCreated relies on this when it casts the editor to
                        // RadComboBox.
                        EditorTemplateSelector.EditorTemplateRules.Add(new FilterComponents.EditorTemplateRule
                        {
                            PropertyName = field.FieldName,
                            DataTemplate = (DataTemplate)Resources["ComboBoxEditor"]
                        });
                    });
                    PaneGroup.Visibility = Visibility.Collapsed;
                    ExpandImage.Visibility = Visibility.Visible;
                    CollapseImage.Visibility = Visibility.Collapsed;
                },
                (ex) =>
                {
                    // On failure, lookupInfo stays null, so lookup fields keep behaving as plain
                    // fields.
                    ErrorHandler.Instance.HandleError(ex);
                });
        }

        void Filter_EditorCreated(object sender, EditorCreatedEventArgs e)
        {
            //Setting fixed values for look up columns
            var lookupField = lookupInfo != null ? lookupInfo.FirstOrDefault(item => item.FieldName == e.ItemPropertyDefinition.PropertyName) : null;
            // The display values are set only when the combo box has no items yet, so an editor
            // that already has them is left as it is.
            if (lookupField != null)
            {
                if (((RadComboBox)e.Editor).ItemsSource == null)
                {
                    ((RadComboBox)e.Editor).ItemsSource = lookupField.Values.Select(v => v.Value);
                }
            }
            //updating layouting for windows as the resizing of the filter component isn"t done during the normal gui layouting process.
            LayoutRoot.InvalidateArrange();
            // The measure and arrange passes are forced here, on both the layout root and the
            // filter, so the grown filter is sized again right away.
            LayoutRoot.InvalidateMeasure();
            LayoutRoot.UpdateLayout();

            Filter.InvalidateArrange();
            Filter.InvalidateMeasure();
            Filter.UpdateLayout();
        }

        private void ToggleFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            // Swaps between the collapsed state (expand icon shown) and the visible state
            // (collapse icon shown).
            if (PaneGroup.Visibility == Visibility.Visible)
            {
                PaneGroup.Visibility = Visibility.Collapsed;
                ExpandImage.Visibility = Visibility.Visible;
                CollapseImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                PaneGroup.Visibility = Visibility.Visible;
                ExpandImage.Visibility = Visibility.Collapsed;
                CollapseImage.Visibility = Visibility.Visible;
            }
        }
    }
}
