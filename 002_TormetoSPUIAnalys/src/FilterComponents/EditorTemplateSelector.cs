/*
 * Picks the editor template for a filter field by matching the field's property name against a
 * list of rules. If no rule matches, it falls back to the base selector.
 */
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataFilter;
using System.Windows.Controls;

namespace Tormeto.SP.UI.Analys.FilterComponents
{
    public class EditorTemplateSelector : Telerik.Windows.Controls.DataTemplateSelector
    {
        private List<EditorTemplateRule> editorTemplateRules;

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
	    {
		    // The cast throws if the item is not an ItemPropertyDefinition.
		    ItemPropertyDefinition data = (ItemPropertyDefinition)item;
		
		    // Rules are checked in list order, so the first rule whose name matches wins and any
		    // later duplicates are never reached.
		    foreach (EditorTemplateRule editorTemplateRule in this.EditorTemplateRules)
		    {
			    if (editorTemplateRule.PropertyName == data.PropertyName)
			    {
				    return editorTemplateRule.DataTemplate;
			    }
		    }

		    return base.SelectTemplate(item, container);
	    }

        public List<EditorTemplateRule> EditorTemplateRules
	    {
		    get
		    {
			    if (this.editorTemplateRules == null)
			    {
				    this.editorTemplateRules = new List<EditorTemplateRule>();
			    }
			    return this.editorTemplateRules;
		    }
	    }
    }
}
