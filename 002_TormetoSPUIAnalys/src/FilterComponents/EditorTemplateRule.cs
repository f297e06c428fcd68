/*
 * Pairs a property name with a WPF DataTemplate as a plain mutable holder with no validation, so
 * either value stays null until it is set.
 */
using System.Windows;

namespace Tormeto.SP.UI.Analys.FilterComponents
{
    public class EditorTemplateRule
    {
        private string propertyName;
        private DataTemplate dataTemplate;

        public string PropertyName
        {
            get { return this.propertyName; }
            set { this.propertyName = value; }
        }

        public DataTemplate DataTemplate
        {
            get { return this.dataTemplate; }
            set { this.dataTemplate = value; }
        }
    }
}
