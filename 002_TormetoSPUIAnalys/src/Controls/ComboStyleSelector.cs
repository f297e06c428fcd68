/*
 * Gives combo box items that are Query objects named with one of QueryBuilder's two heading texts
 * the application's HeadingStyle resource, and all other items the base style.
 */
namespace Tormeto.SP.UI.Analys.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using Tormeto.SP.UI.Analys.ViewModel;

    public class ComboStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var query = item as Query;
            if (query != null)
            {
                // Headings are recognised by name alone, so a saved query with the same name is
                // also styled as a heading.
                if (query.Name == QueryBuilder.PersonalQueriesHeading || query.Name == QueryBuilder.GlobalQueriesText)
                    return Application.Current.Resources["HeadingStyle"] as Style;
            }
           return base.SelectStyle(item, container);
            
        }
    
    }

}
