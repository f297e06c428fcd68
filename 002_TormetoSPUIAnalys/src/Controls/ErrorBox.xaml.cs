/*
 * WPF user control code-behind whose constructor only builds the layout declared in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Tormeto.SP.UI.Analys.Controls
{
    public partial class ErrorBox : UserControl
    {
        public ErrorBox()
        {
            InitializeComponent();
        }
    }
}
