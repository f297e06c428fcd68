/*
 * Code-behind for a user control that stores a query ID and loads its XAML layout when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using Tormeto.SP.UI.Analys.Data;


namespace Tormeto.SP.UI.Analys.Controls
{
    public partial class SavePrompt : UserControl
    {
        int queryId;
        /// <summary>
        /// Holds 0 until a caller assigns it.
        /// </summary>
        public int QueryID { get { return queryId; } set { queryId = value; } }


        public SavePrompt() { InitializeComponent(); }
    }
}
