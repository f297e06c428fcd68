/*
 * Converts between the AnalyseService data contracts and the view-model classes in both
 * directions, and holds no state of its own. Loading goes through ToQueryViewModel, which calls
 * the entity, field and filter converters. Saving goes through ToQueryServiceModel, which rebuilds
 * every collection as a new ObservableCollection. Filters form a tree of field filters and groups,
 * and both filter converters recurse over group parts. Field data types are strings on the service
 * side and Type objects in the view model.
 */
using System;
using System.Collections.Generic;
using Tormeto.SP.UI.Analys.ViewModel;
using System.Linq;
using Telerik.Windows.Data;

namespace Tormeto.SP.UI.Analys.Data.Mapping
{
    public static class Mapper
    {
        /// <summary>
        /// IsEnabled is always set to true and Checked comes from the service entity's IsChecked. A
        /// null CannotBeCombinedWith becomes an empty list, so later code can enumerate it without
        /// a null check; Fields, by contrast, must not be null because Select is called on it.
        /// </summary>
        public static Entity ToEntityViewModel(this Tormeto.SP.UI.Analys.Data.AnalyseService.Entity entity, bool isChecked)
        {
            Entity entityViewModel = new Entity
                                         {
                                             Name = entity.Name,
                                             Fields = entity.Fields.Select(f => f.ToFieldViewModel()).ToList(),
                                             CannotBeCombinedWith = entity.CannotBeCombinedWith != null ? entity.CannotBeCombinedWith.ToList() : new List<string>(),
                                             Checked = entity.IsChecked,
                                             IsEnabled = true,
                                             IsPrimary = entity.IsPrimary
                                         };

            return entityViewModel;
        }

        /// <summary>
        /// Type names are resolved with Type.GetType, which returns null for a name it cannot
        /// resolve, so DataType or DataTypeInGrid can end up null. Names of types outside the core
        /// library must be assembly-qualified to resolve.
        /// </summary>
        public static Field ToFieldViewModel(this Tormeto.SP.UI.Analys.Data.AnalyseService.Field field)
        {
            Field fieldViewModel = new Field
                                       {
                                           NameInGrid = field.NameInGrid,
                                           NameInQueryBuilder = field.NameInQueryBuilder,
                                           InternalName = field.InternalName,
                                           DataType = Type.GetType(field.DataType),
                                           DataTypeInGrid = Type.GetType(field.DataTypeInGrid),
                                           LookupColumn = field.LookupColumn,
                                           Checked = field.IsChecked
                                       };

            return fieldViewModel;
        }

        /// <summary>
        /// Takes object because service filter parts arrive untyped. A FieldFilter maps directly
        /// and a FilterGroup maps its Parts recursively, keeping the same tree shape; any other
        /// input, null included, yields null. Operators are cast by numeric value, so the service
        /// and view-model enums must keep matching underlying values.
        /// </summary>
        public static IFilterPart ToFilterViewModel(object filter)
        {
            IFilterPart filterViewModel = null;

            if (filter is Tormeto.SP.UI.Analys.Data.AnalyseService.FieldFilter)
            {
                Tormeto.SP.UI.Analys.Data.AnalyseService.FieldFilter serviceFilter = filter as Tormeto.SP.UI.Analys.Data.AnalyseService.FieldFilter;
                filterViewModel = new FieldFilter
                {
                    Field = ToFieldViewModel(serviceFilter.Field),
                    Operator = (FilterOperator)serviceFilter.Operator,
                    Value = serviceFilter.Value
                };
            }
            else if (filter is Tormeto.SP.UI.Analys.Data.AnalyseService.FilterGroup)
            {
                Tormeto.SP.UI.Analys.Data.AnalyseService.FilterGroup serviceFilterGroup = filter as Tormeto.SP.UI.Analys.Data.AnalyseService.FilterGroup;
                FilterGroup viewModelFilterGroup = new FilterGroup
                {
                    Operator = (GroupOperator)serviceFilterGroup.Operator,
                    Parts = serviceFilterGroup.Parts.Select(p => ToFilterViewModel(p)).ToList()
                };

                filterViewModel = viewModelFilterGroup;
            }

            return filterViewModel;
        }

        public static QueryResult ToQueryResultViewModel(this Tormeto.SP.UI.Analys.Data.AnalyseService.QueryResult result)
        {
            return new QueryResult
                       {
                           Data = result.Data,
                           ErrorMessage = result.ErrorMessage,
                           HasError = result.HasError
                       };
        }

        /// <summary>
        /// Each service lookup value becomes a new LookupValue with the same ID and Value, kept in
        /// the same order.
        /// </summary>
        public static LookupField ToLookupFieldViewModel(this Tormeto.SP.UI.Analys.Data.AnalyseService.LookupField field)
        {
            return new LookupField
                      {  FieldName = field.FieldName, Values = field.Values.Select(v => new LookupValue { ID = v.ID, Value = v.Value }).ToList()};
        }

        /// <summary>
        /// Every filter part goes through ToFilterViewModel, so a part of an unknown type appears
        /// as a null entry in Filters rather than being dropped.
        /// </summary>
        public static Query ToQueryViewModel(this Tormeto.SP.UI.Analys.Data.AnalyseService.Query query)
        {
            Query queryViewModel = new Query
                                       {
                                           ID = query.QueryID,
                                           Name = query.Name,
                                           Entities = query.Entities.Select(e => e.ToEntityViewModel(true)).ToList(),
                                           Filters = query.Filters.Select(f => ToFilterViewModel(f)).ToList(),
                                           IsPersonal = query.IsPersonal
                                       };
            return queryViewModel;
        }

        /// <summary>
        /// Display fields, filters and entities are each rebuilt in their original order into a
        /// newly created ObservableCollection.
        /// </summary>
        public static Tormeto.SP.UI.Analys.Data.AnalyseService.Query ToQueryServiceModel(this Query query)
        {
            Tormeto.SP.UI.Analys.Data.AnalyseService.Query serviceModel = new Tormeto.SP.UI.Analys.Data.AnalyseService.Query();

            serviceModel.Name = query.Name;
            //display fields
            serviceModel.DisplayFields = new System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.Field>();
            serviceModel.IsPersonal = query.IsPersonal;
            serviceModel.QueryID = query.ID;
            // Every display field goes through ToFieldServiceModel, so each one needs non-null
            // DataType and DataTypeInGrid.
            query.DisplayFields.ForEach(f => serviceModel.DisplayFields.Add(f.ToFieldServiceModel()));

            //filters
            serviceModel.Filters = new System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.IFilterPart>();
            query.Filters.ForEach(part => serviceModel.Filters.Add(part.ToFilterServiceModel()));

            //entities
            serviceModel.Entities = new System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.Entity>();
            query.Entities.ToList().ForEach(entity => serviceModel.Entities.Add(entity.ToEntityServiceModel()));

            return serviceModel;
        }

        /// <summary>
        /// Checked maps back to IsChecked; IsEnabled is not carried over. CannotBeCombinedWith must
        /// be non-null here, which ToEntityViewModel ensures by substituting an empty list.
        /// </summary>
        public static Tormeto.SP.UI.Analys.Data.AnalyseService.Entity ToEntityServiceModel(this Tormeto.SP.UI.Analys.ViewModel.Entity entity)
        {
            //entities 
            Tormeto.SP.UI.Analys.Data.AnalyseService.Entity serviceModel = new Tormeto.SP.UI.Analys.Data.AnalyseService.Entity
            {
                Name = entity.Name,
                IsChecked = entity.Checked,
                IsPrimary = entity.IsPrimary
            };

            serviceModel.Fields = new System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.Field>();

            entity.Fields.ForEach(field => serviceModel.Fields.Add(field.ToFieldServiceModel()));

            serviceModel.CannotBeCombinedWith = new System.Collections.ObjectModel.ObservableCollection<string>();
            entity.CannotBeCombinedWith.ForEach(field => serviceModel.CannotBeCombinedWith.Add(field));

            return serviceModel;
        }

        public static Tormeto.SP.UI.Analys.Data.AnalyseService.Field ToFieldServiceModel(this Tormeto.SP.UI.Analys.ViewModel.Field field)
        {
            // Type.ToString gives the full type name, for example System.String, which
            // Type.GetType in ToFieldViewModel turns back into the same Type for core types. Both
            // types must be non-null here, since ToString is called on them.
            Tormeto.SP.UI.Analys.Data.AnalyseService.Field serviceModel = new Tormeto.SP.UI.Analys.Data.AnalyseService.Field
            {
                DataType = field.DataType.ToString(),
                DataTypeInGrid = field.DataTypeInGrid.ToString(),
                InternalName = field.InternalName,
                NameInGrid = field.NameInGrid,
                NameInQueryBuilder = field.NameInQueryBuilder,
                LookupColumn = field.LookupColumn,
                IsChecked = field.Checked
            };

            return serviceModel;
        }

        /// <summary>
        /// Anything that is not a FieldFilter is treated as a FilterGroup, so the tree may hold
        /// only those two kinds. The field operator is cast by numeric value, but the group
        /// operator is chosen by comparison: And maps to And and every other value maps to Or.
        /// </summary>
        public static Tormeto.SP.UI.Analys.Data.AnalyseService.IFilterPart ToFilterServiceModel(this IFilterPart filterpart)
        {
            if (filterpart is FieldFilter)
            {
                FieldFilter viewFilter = filterpart as FieldFilter;

                return new Tormeto.SP.UI.Analys.Data.AnalyseService.FieldFilter
                {
                    Field = viewFilter.Field.ToFieldServiceModel(),
                    Operator = (Tormeto.SP.UI.Analys.Data.AnalyseService.FilterOperator)viewFilter.Operator,
                    Value = viewFilter.Value
                };
            }
            else
            {
                FilterGroup viewFilter = filterpart as FilterGroup;
                var parts = new System.Collections.ObjectModel.ObservableCollection<Tormeto.SP.UI.Analys.Data.AnalyseService.IFilterPart>();
                // Parts are converted depth first, so a nested group is fully built before its
                // parent group object is created.
                viewFilter.Parts.ForEach(part => parts.Add(part.ToFilterServiceModel()));

                return new Tormeto.SP.UI.Analys.Data.AnalyseService.FilterGroup
                {
                    Operator = viewFilter.Operator == GroupOperator.And ? Tormeto.SP.UI.Analys.Data.AnalyseService.GroupOperator.And : Tormeto.SP.UI.Analys.Data.AnalyseService.GroupOperator.Or,
                    Parts = parts
                };
            }
        }
    }
}
