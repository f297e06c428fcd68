/*
 * Hosts a query panel and a result grid, and switches between showing both or only the grid. A
 * finished query from the panel goes to AnalyseServiceWrapper, and the data it returns fills the
 * grid. Field changes from the panel go straight to the grid. Errors raised through the shared
 * ErrorHandler open an error row 100 high, and a reset collapses that row to zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Tormeto.SP.UI.Analys.Data;
using Tormeto.SP.UI.Analys.ViewModel;
using Tormeto.SP.UI.Analys.Domain;
using Tormeto.SP.UI.Analys.Data.Model;
using System.Runtime.Serialization;

namespace Tormeto.SP.UI.Analys
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Grid shows only the result grid, and GridWithQuery shows the query panel with it;
        /// currentMode records the mode GoToState last applied.
        /// </summary>
        private enum Mode { Grid, GridWithQuery };
        private Mode currentMode;

        public MainPage()
        {
            InitializeComponent();

            Telerik.Windows.Controls.LocalizationManager.Manager = new CustomLocalizationManager();

            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
            // These handlers are attached to a shared singleton and never removed here.
            ErrorHandler.Instance.OnError += new EventHandler<GenericEventArgs<Exception>>(Instance_OnError);
            ErrorHandler.Instance.OnResetError += new EventHandler<GenericEventArgs<object>>(Instance_OnResetError);
        }

        void Instance_OnResetError(object sender, GenericEventArgs<object> e)
        {
            ErrorRow.Height = new System.Windows.GridLength(0);
        }

        void Instance_OnError(object sender, GenericEventArgs<Exception> e)
        {
            // An InvalidDataContractException gets a fixed message about an invalid filter, and
            // any other exception shows its own Message.
            if (e.Item is InvalidDataContractException) {
                ErrorText.Text = "Ogiltigt filter.";
            } else {
                ErrorText.Text = e.Item.Message;
            }
            ErrorRow.Height = new System.Windows.GridLength(100);
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The QueryBox handlers are attached on Loaded, so events the panel raises before then
            // reach no handler here.
            GoToState(Mode.GridWithQuery);
            QueryBox.FilterReady += new EventHandler<GenericEventArgs<Query>>(QueryBox_FilterReady);
            QueryBox.FieldsUpdated += new EventHandler<GenericEventArgs<List<Field>>>(QueryBox_FieldsUpdated);
        }

        void QueryBox_FieldsUpdated(object sender, GenericEventArgs<List<Field>> e)
        {
            GridBox.SetFields(e.Item);
        }

        void QueryBox_FilterReady(object sender, GenericEventArgs<Query> e)
        {
            // A null query clears the grid without calling the service.
            if (e.Item == null) {
                GridBox.SetData(null);
            } else {
                // On failure the exception goes to ErrorHandler, which opens the error row through
                // Instance_OnError.
                AnalyseServiceWrapper.Instance.ExecuteQuery(e.Item,
                    result =>
                    {
                        GridBox.SetData(result.Data);
                        // Forces the filter panel visible again after results arrive, even if the
                        // user had hidden it, with the grid height that goes with it.
                        GoToState(Mode.GridWithQuery);
                        GridBox.SetHeight(335);
                    },
                    ex => ErrorHandler.Instance.HandleError(ex));
            }
        }

        private void ShowQueryButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the mode and resizes the grid to match: 335 with the panel shown,
            // 720 without it.
            if (currentMode == Mode.Grid) {
                GoToState(Mode.GridWithQuery);
                GridBox.SetHeight(335);
            } else {
                GoToState(Mode.Grid);
                GridBox.SetHeight(720);
            }
        }

        /// <summary>
        /// Sets only visibility and the toggle label, so callers set the grid height themselves;
        /// the first call on Loaded leaves the height unchanged.
        /// </summary>
        private void GoToState(Mode newMode)
        {
            currentMode = newMode;
            switch (currentMode)
            {
                case Mode.Grid:
                    QueryBox.Visibility = System.Windows.Visibility.Collapsed;
                    GridBox.Visibility = System.Windows.Visibility.Visible;
                    QueryToggle.Content = "Visa urval ›";
                    break;
                case Mode.GridWithQuery:
                    QueryBox.Visibility = System.Windows.Visibility.Visible;
                    GridBox.Visibility = System.Windows.Visibility.Visible;
                    QueryToggle.Content = "Göm urval ›";
                    break;
            }
        }
    }


}
