/*
 * Tests view-model rules without any service. It covers a round trip through the mapping
 * extensions, the query builder's reactions to choosing, unticking and resetting, and the
 * localization overrides. NewEntity gives each entity two fields shown in the grid under the
 * entity's name. One is an int field, the entity name plus Id. The other is a string field, the
 * entity name plus Text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using Tormeto.SP.UI.Analys.Data.Mapping;
using Tormeto.SP.UI.Analys.Data.Model;
using Tormeto.SP.UI.Analys.ViewModel;
using Xunit;

namespace Tormeto.SP.UI.Analys.Tests
{
    public class ViewModelRuleTests
    {
        private static Entity NewEntity(string name, params string[] cannotBeCombinedWith)
        {
            return new Entity
            {
                Name = name,
                CannotBeCombinedWith = cannotBeCombinedWith.ToList(),
                Fields = new List<Field>
                {
                    new Field { InternalName = name + "Id", NameInGrid = name, NameInQueryBuilder = name, DataType = typeof(int), DataTypeInGrid = typeof(int), LookupColumn = "" },
                    new Field { InternalName = name + "Text", NameInGrid = name, NameInQueryBuilder = name, DataType = typeof(string), DataTypeInGrid = typeof(string), LookupColumn = "" }
                }
            };
        }

        [Fact]
        public void MapperTakesNestedFilterGroupsToTheServiceAndBackUnchanged()
        {
            Entity entity = NewEntity("A");
            entity.Checked = true;
            entity.IsPrimary = true;
            entity.Fields[1].Checked = true;
            Guid id = Guid.NewGuid();
            var query = new Query
            {
                ID = 7,
                Name = "Nested",
                IsPersonal = false,
                Entities = new List<Entity> { entity },
                Filters = new List<IFilterPart>
                {
                    new FilterGroup
                    {
                        Operator = GroupOperator.Or,
                        Parts = new List<IFilterPart>
                        {
                            new FieldFilter { Field = entity.Fields[0], Operator = FilterOperator.IsGreaterThan, Value = 3 },
                            new FilterGroup
                            {
                                Operator = GroupOperator.And,
                                Parts = new List<IFilterPart> { new FieldFilter { Field = entity.Fields[1], Operator = FilterOperator.IsNotContainedIn, Value = id } }
                            }
                        }
                    }
                }
            };

            var service = query.ToQueryServiceModel();
            // Only the Text field is ticked, so the service model's single display field carries
            // the grid name A.
            Assert.Equal("A", service.DisplayFields.Single().NameInGrid);
            Query back = service.ToQueryViewModel();

            Assert.Equal(7, back.ID);
            Assert.Equal("Nested", back.Name);
            Assert.False(back.IsPersonal);
            Assert.True(back.Entities.Single().IsPrimary);
            var outer = Assert.IsType<FilterGroup>(back.Filters.Single());
            Assert.Equal(GroupOperator.Or, outer.Operator);
            var first = Assert.IsType<FieldFilter>(outer.Parts[0]);
            Assert.Equal(FilterOperator.IsGreaterThan, first.Operator);
            // The expected 3 and the boxed value are compared as objects with Equals, so the round
            // trip must keep the value an int rather than another numeric type.
            Assert.Equal(3, first.Value);
            Assert.Equal(typeof(int), first.Field.DataType);
            var inner = Assert.IsType<FilterGroup>(outer.Parts[1]);
            Assert.Equal(GroupOperator.And, inner.Operator);
            var last = Assert.IsType<FieldFilter>(inner.Parts.Single());
            Assert.Equal(FilterOperator.IsNotContainedIn, last.Operator);
            Assert.Equal(id, last.Value);
            Assert.Equal("AText", last.Field.InternalName);
        }

        [Fact]
        public void QueryBuilderMarksPrimaryExcludesIncompatibleClearsUntickedAndResets()
        {
            var viewModel = new CheckboxQueryBuilderViewModel();
            // A lists C as incompatible, and C and B are ticked before A becomes primary, so
            // choosing A has to undo existing ticks.
            Entity a = NewEntity("A", "C"), b = NewEntity("B"), c = NewEntity("C");
            viewModel.Query.Entities = new List<Entity> { a, b, c };
            c.Checked = true;
            c.Fields[0].Checked = true;
            b.Checked = true;
            b.Fields[0].Checked = true;

            viewModel.PrimaryEntity = a;

            Assert.True(a.IsPrimary && a.Checked);
            Assert.False(c.Checked || c.IsEnabled || c.Fields[0].Checked);
            // A is left out of RelatedEntities as the primary and C as excluded. That leaves B's
            // field as the only ticked display field.
            Assert.Equal(new[] { b }, viewModel.RelatedEntities);
            Assert.Equal(new[] { b.Fields[0] }, viewModel.Query.DisplayFields);

            b.Checked = false;
            Assert.False(b.Fields[0].Checked);

            // The name is set first so that the empty name afterwards shows Reset clearing it.
            viewModel.Query.Name = "Named";
            viewModel.Reset();
            Assert.Null(viewModel.PrimaryEntity);
            Assert.All(viewModel.Query.Entities, e => Assert.True(!e.Checked && e.IsEnabled));
            Assert.Equal("", viewModel.Query.Name);
            Assert.True(viewModel.Query.IsPersonal);
            Assert.Empty(viewModel.Query.Filters);
        }

        [Fact]
        public void LocalizationGivesSwedishForKnownKeysAndBaseWordingOtherwise()
        {
            var manager = new CustomLocalizationManager();

            Assert.Equal("Och", manager.GetStringOverride("FilterAnd"));
            // The lowercase key is expected to yield exactly what a plain Telerik
            // LocalizationManager gives for it.
            Assert.Equal(new Telerik.Windows.Controls.LocalizationManager().GetStringOverride("filterand"), manager.GetStringOverride("filterand"));
        }
    }
}
