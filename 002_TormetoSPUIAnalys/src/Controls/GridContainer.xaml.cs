/*
 * Hosts a Telerik grid whose columns and rows are supplied from outside: SetFields rebuilds the
 * columns from Field descriptions, SetData binds the rows, and the export button writes the grid
 * to an ExcelML file. Each column binds through an indexer path keyed by the field's internal
 * name, so each row must expose its values through an indexer that takes that name. The
 * constructor also replaces the Telerik localization manager so the group panel prompt is shown in
 * Swedish.
 */
namespace Tormeto.SP.UI.Analys.Controls
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Globalization;
    using System.Windows.Data;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Tormeto.SP.UI.Analys.ViewModel;
    using Tormeto.SP.UI.Analys.Converters;

    public partial class GridContainer : UserControl
    {
        public GridContainer()
        {
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(GridContainer_Loaded);
            // Manager is a static property, so this replacement reaches beyond this one control.
            LocalizationManager.Manager = new CustomLocalizationManager();
            Grid.Rebind();
        }

        public class CustomLocalizationManager : LocalizationManager
        {
            /// <summary>
            /// Only the group panel key is overridden; every other key falls through to the base
            /// lookup.
            /// </summary>
            public override string GetStringOverride(string key)
            {
                switch (key)
                {
                    case "GridViewGroupPanelText":
                        return "Dra kolumner hit för att gruppera dem";
                }
                return base.GetStringOverride(key);                
            }
        }

        void GridContainer_Loaded(object sender, RoutedEventArgs e)
        {
        }

        internal void SetFields(List<Field> list)
        {
            // Clearing first makes repeated calls replace the layout rather than append to it; an
            // empty list leaves the grid with no columns.
            Grid.Columns.Clear();
            Grid.Columns.AddRange(list.Select(f => CreateColumn(f.DataTypeInGrid, f.InternalName, f.NameInGrid)));
        }

        public void SetHeight(int value)
        {
            this.Grid.Height = value;
        }

        public void SetData(object data)
        {
            Grid.ItemsSource = data;
        }

        /// <summary>
        /// Builds a 200-wide wrapping column bound through the row indexer, so dataPath Title gives
        /// the binding path [Title]. DateTime columns are formatted day, month, then four-digit
        /// year, using en-GB culture.
        /// </summary>
        private static GridViewColumn CreateColumn(Type columnType, string dataPath, string header)
        {
            var column = new GridViewDataColumn();
            column.DataType = columnType;
            column.UniqueName = dataPath;
            column.Header = header;
            column.Width = 200;
            column.TextWrapping = TextWrapping.Wrap;
            column.DataMemberBinding = new Binding("[" + dataPath +"]");
            if (columnType == typeof(DateTime))
            {
                column.DataMemberBinding.StringFormat = "dd/MM/yyyy";
                column.DataMemberBinding.ConverterCulture = new CultureInfo("en-GB");
            }

            return column;

        }

        /// <summary>
        /// Exports in ExcelML format under an .xml default extension. ShowDialog returns a nullable
        /// bool, so comparing with true skips the export when the dialog is cancelled. The using
        /// block disposes the stream after the export.
        /// </summary>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            string extension = "xml";
            ExportFormat format = ExportFormat.ExcelML;

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = extension;
            dialog.Filter = String.Format("Excel xml files (*.{0})|*.{0}|All files (*.*)|*.*", extension);
            dialog.FilterIndex = 1;

            if (dialog.ShowDialog() == true)
            {
                using (Stream stream = dialog.OpenFile())
                {
                    GridViewExportOptions exportOptions = new GridViewExportOptions();
                    exportOptions.Format = format;
                    exportOptions.ShowColumnFooters = true;
                    exportOptions.ShowColumnHeaders = true;
                    exportOptions.ShowGroupFooters = false;
                    this.Grid.Export(stream, exportOptions);
                }
            }
        }
    }
}
