/*
 * A user control that hides its entity title panel on load when HideEntityTitle is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Tormeto.SP.UI.Analys.Controls
{
    public partial class CheckboxFieldPicker : UserControl
    {
        /// <summary>
        /// Read only in the Loaded handler, so it must be set before the control loads; later
        /// changes do not show or hide the panel.
        /// </summary>
        public bool HideEntityTitle { get; set; }

        public CheckboxFieldPicker()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(CheckboxFieldPicker_Loaded);
        }

        private void CheckboxFieldPicker_Loaded(object sender, RoutedEventArgs e)
        {
            if (HideEntityTitle)
                EntityTitlePanel.Visibility = Visibility.Collapsed;
        }
    }
}
