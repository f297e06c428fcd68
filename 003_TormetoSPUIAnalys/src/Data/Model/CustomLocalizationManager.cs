/*
 * Supplies Swedish display text for Telerik filtering and grid grouping controls by overriding the
 * string lookup of the Telerik localization manager. A key matched in the switch returns a fixed
 * Swedish string. Any other key falls through to the base manager, so texts not listed here keep
 * the library's own wording.
 */
using Telerik.Windows.Controls;

namespace Tormeto.SP.UI.Analys.Data.Model
{
    /// <summary>
    /// Only the string lookup is changed; every other part of the manager's behaviour is inherited
    /// unchanged.
    /// </summary>
    public class CustomLocalizationManager : Telerik.Windows.Controls.LocalizationManager
    {
        /// <summary>
        /// Keys are compared exactly and case-sensitively, so a key that differs only in letter
        /// case from a listed one gets no Swedish text and is passed to the base lookup instead.
        /// </summary>
        public override string GetStringOverride(string key)
        {
            switch (key)
            {
                // The plain Filter keys here and the GridViewFilter keys below map to identical
                // Swedish texts, so a wording change made in one group needs the same edit in the
                // other to keep the two consistent.
                case "FilterAnd": return "Och";
                case "FilterContains": return "Innehåller";
                case "FilterDoesNotContain": return "Innehåller inte";
                case "FilterEndsWith": return "Slutar med";
                case "FilterIsContainedIn": return "Finns i";
                case "FilterIsEqualTo": return "Är lika med";
                case "FilterIsGreaterThan": return "Är större än";
                case "FilterIsGreaterThanOrEqualTo": return "Är större än eller lika med";
                case "FilterIsLessThan": return "Är mindre än";
                case "FilterIsLessThanOrEqualTo": return "Är mindre än eller lika med";
                case "FilterIsNotContainedIn": return "Finns inte i";
                case "FilterIsNotEqualTo": return "Är inte lika med";
                case "FilterMatchCase": return "Matcha stora bokstäver";
                case "FilterOr": return "Eller";
                case "FilterStartsWith": return "Börjar med";
                case "FilterIsEmpty": return "Är tom";
                case "FilterIsNotEmpty": return "Är inte tom";

                case "GridViewFilter": return "Filtrera";
                case "GridViewClearFilter": return "Rensa filter";
                case "GridViewFilterSelectAll": return "Välj alla";
                case "GridViewFilterShowRowsWithValueThat": return "Visa rader med värde som";
                case "GridViewFilterAnd": return "Och";
                case "GridViewFilterOr": return "Eller";
                case "GridViewFilterContains": return "Innehåller";
                case "GridViewFilterDoesNotContain": return "Innehåller inte";
                case "GridViewFilterEndsWith": return "Slutar med";
                case "GridViewFilterStartsWith": return "Börjar med";
                case "GridViewFilterIsEqualTo": return "Är lika med";
                case "GridViewFilterIsNotEqualTo": return "Är inte lika med";
                case "GridViewFilterIsGreaterThan": return "Är större än";
                case "GridViewFilterIsGreaterThanOrEqualTo": return "Är större än eller lika med";
                case "GridViewFilterIsLessThan": return "Är mindre än";
                case "GridViewFilterIsLessThanOrEqualTo": return "Är mindre än eller lika med";
                case "GridViewFilterIsContainedIn": return "Finns i";
                case "GridViewFilterIsNotContainedIn": return "Finns inte i";
                case "GridViewFilterMatchCase": return "Matcha stora bokstäver";
                case "GridViewGroupPanelText": return "Dra en kolumnrubrik hit för att gruppera efter den kolumnen";
                case "GridViewGroupPanelTopText": return "Grupperingsrubrik";
                case "GridViewGroupPanelTopTextGrouped": return "Grupperat efter";
            }
            // A null key matches no case in a string switch, so it also ends up here along with
            // every unlisted key.
            return base.GetStringOverride(key);
        }

    }
}
