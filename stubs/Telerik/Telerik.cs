// Stand-in for Telerik UI for Silverlight: the filter operators and the localization manager
// that the analysis client's data layer uses.
namespace Telerik.Windows.Data
{
    /// <summary>
    /// The operators of a filter descriptor, in Telerik's order: the analysis service's own
    /// FilterOperator is cast to and from this one by value.
    /// </summary>
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsContainedIn,
        IsNotContainedIn
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Gives the controls their texts; a subclass set as Manager overrides them by key.
    /// </summary>
    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; }

        /// <summary>
        /// Null: no override, so a control keeps its own wording for the key.
        /// </summary>
        public virtual string GetStringOverride(string key)
        {
            return null;
        }
    }
}
