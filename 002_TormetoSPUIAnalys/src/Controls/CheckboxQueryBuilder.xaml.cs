/*
 * A WPF query-builder control that lets the user pick entities, fields and filters, run the
 * resulting query, and save, load or delete saved queries through the AnalyseServiceWrapper
 * singleton. The view model is reached through DataContext, and assigning DataContext subscribes
 * to the model's PropertyChanged, so a new Query raises FieldsUpdated and gives the filter panel
 * the selected entities. Go copies the filters from FilterContainer into the query, then raises
 * FieldsUpdated and FilterReady. Saving opens a RadWindow prompt whose Closed handler,
 * OnSavePromptClosed, writes the name and filters into the query and calls the personal or global
 * save. Saves and deletes reload the saved-query list, which LoadQueries rebuilds as a
 * shared-queries heading row, the shared queries, a personal-queries heading row and the personal
 * queries. Selecting a saved query resets the model and copies its entity and field check marks,
 * its primary entity and its filters onto the current entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Tormeto.SP.UI.Analys.Data;
using Tormeto.SP.UI.Analys.Domain;
using Tormeto.SP.UI.Analys.ViewModel;
using Telerik.Windows.Controls;

namespace Tormeto.SP.UI.Analys.Controls
{
    public partial class CheckboxQueryBuilder
    {
        /// <summary>
        /// Text of the heading row above shared queries; a query with this name is also treated as
        /// a heading when selected and as unnamed when saved.
        /// </summary>
        internal static string GlobalQueriesText = "Delade urval:";
        internal static string PersonalQueriesHeading = "Dina urval:";
        /// <summary>
        /// Raised with the query to run by Go, and with null by Reset; the empty delegate lets it
        /// be raised without a null check.
        /// </summary>
        public event EventHandler<GenericEventArgs<Query>> FilterReady = delegate
                                                                             {
                                                                             };

        /// <summary>
        /// Raised with the fields the fields tree should show; Reset passes an empty list to clear
        /// it.
        /// </summary>
        public event EventHandler<GenericEventArgs<List<Field>>> FieldsUpdated = delegate
                                                                                     {
                                                                                     };

        /// <summary>
        /// Null when DataContext holds anything else, and the handlers below assume it is set.
        /// </summary>
        private CheckboxQueryBuilderViewModel viewModel
        {
            get { return DataContext as CheckboxQueryBuilderViewModel; }
        }

        public CheckboxQueryBuilder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base DataContext, so the subscription below happens only for assignments made
        /// through this control's type, not through a FrameworkElement reference or a binding.
        /// </summary>
        public new object DataContext
        {
            get
            {
                return base.DataContext;
            }
            set
            {
                base.DataContext = value;
                // The value must be a CheckboxQueryBuilderViewModel, or viewModel is null here and
                // the subscription throws.
                viewModel.PropertyChanged += new PropertyChangedEventHandler(viewModel_PropertyChanged);
                
            }
        }

        void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored.
            if (e.PropertyName == "Query")
            {
                // when setting a new query, update the fields tree
                FieldsUpdated(this, new GenericEventArgs<List<Field>>(viewModel.Query.DisplayFields));

                // The filter panel can only offer filters on the entities that are currently
                // selected.
                FilterContainer.SetDataSource(viewModel.SelectedEntities);
            }
        }

        /// <summary>
        /// Toggles between saved-query mode and new-selection mode by swapping the heading styles
        /// and showing or hiding the list and its Save and Delete buttons; only the switch back to
        /// new-selection mode reloads the saved queries.
        /// </summary>
        private void ShowQuerySelection_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (SavedQueryChoice.Visibility == Visibility.Collapsed)
            {
                SavedQueryChoice.Visibility = Visibility.Visible;
                SaveButton.Visibility = Visibility.Visible;
                DeleteButton.Visibility = Visibility.Visible;
                SelectSavedSelection.Style = Application.Current.Resources["QueryBuilderHeading"] as Style;
                CreateNewSelection.Style = Application.Current.Resources["QueryBuilderHeadingDisabled"] as Style;
            }
            else
            {
                SavedQueryChoice.Visibility = Visibility.Collapsed;
                SaveButton.Visibility = Visibility.Collapsed;
                DeleteButton.Visibility = Visibility.Collapsed;
                SelectSavedSelection.Style = Application.Current.Resources["QueryBuilderHeadingDisabled"] as Style;
                CreateNewSelection.Style = Application.Current.Resources["QueryBuilderHeading"] as Style;
                LoadQueries();
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Query query = viewModel.Query;

            // Only administrators may overwrite a shared query, so other users are sent to Save
            // as.
            if (query.IsPersonal == false && UserInfo.Instance.HasAdminPriveleges == false)
            {
                RadWindow.Alert("Du behöver administratörsbehörighet för att spara en global fråga. Använd spara som för att spara din personliga kopia av frågan.");
                return;
            }

            // A query still named like a heading of the saved-query list is treated as unnamed,
            // so the prompt starts empty.
            bool filterNameIsDefaultQueryName = query.Name == GlobalQueriesText || query.Name == PersonalQueriesHeading;
            var sp = new SavePrompt();
            // The admin part of the prompt, with its shared-query check box, is shown only to
            // administrators.
            sp.AdminPart.Visibility = UserInfo.Instance.HasAdminPriveleges ? Visibility.Visible : Visibility.Collapsed;
            sp.cbIsGlobal.IsChecked = !query.IsPersonal;
            // Carries the current ID to OnSavePromptClosed, so saving here replaces that stored
            // query.
            sp.QueryID = query.ID;
            // Example: an administrator saving the shared query "Sales" is offered "Sales", while
            // a query still named "Dina urval:" gets an empty field.
            DialogParameters dp = new DialogParameters
            {
                Content = sp,
                DefaultPromptResultValue = (filterNameIsDefaultQueryName == false && (UserInfo.Instance.HasAdminPriveleges || query.IsPersonal)) ? query.Name : string.Empty,
                Header = "Tormeto",
                Closed = OnSavePromptClosed
            };
            RadWindow.Prompt(dp);
        }
        
        /// <summary>
        /// Reset discards the current selection and rebuilds the view model from freshly fetched
        /// entities.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Reset();
            // LoadQueries is passed as the callback because it copies viewModel.Query.Entities
            // into the heading rows, which must be the newly fetched entities.
            GetEntities(() => { LoadQueries(); });

            FilterContainer.Reset();
            ErrorHandler.Instance.ClearError();
            // A null query tells listeners there is nothing to run.
            FilterReady(this, new GenericEventArgs<Query>(null));
            this.FieldsUpdated(this, new GenericEventArgs<List<Field>>(new List<Field>()));
            // Returns to new-selection mode, matching the styles and visibility set after it.
            viewModel.SelectionModeSelectQuery = true;
            SelectSavedSelection.Style = Application.Current.Resources["QueryBuilderHeadingDisabled"] as Style;
            CreateNewSelection.Style = Application.Current.Resources["QueryBuilderHeading"] as Style;
            SavedQueryChoice.Visibility = Visibility.Collapsed;
            SaveButton.Visibility = Visibility.Collapsed;
            DeleteButton.Visibility = Visibility.Collapsed;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no query, or a heading row (ID 0), is selected.
            if(SavedQueryChoice.SelectedItem != null && ((Query)SavedQueryChoice.SelectedItem).ID != 0)
            {
                var query = (Query) SavedQueryChoice.SelectedItem;
                // On success the list is reloaded and the service's message is shown; failures go
                // to ErrorHandler.
                AnalyseServiceWrapper.Instance.DeleteQuery(query.ID, result =>
                                                                         {
                                                                             LoadQueries();
                                                                             RadWindow.Alert(result);
                                                                         }, ex =>
                                                                                {
                                                                                    ErrorHandler.Instance.HandleError(ex);
                                                                                });
            }
        }

        /// <summary>
        /// Administrators get a SavePrompt, so they can choose a shared query; other users get
        /// plain text, which OnSavePromptClosed treats as a new personal query.
        /// </summary>
        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            object content;

            if (UserInfo.Instance.HasAdminPriveleges)
            {
                SavePrompt savePrompt = new SavePrompt();
                content = savePrompt;
            }
            else content = "Spara personlig fråga";

            DialogParameters dp = new DialogParameters
            {
                Content = content,
                Header = "Tormeto",
                Closed = OnSavePromptClosed
            };
            RadWindow.Prompt(dp);
        }

        /// <summary>
        /// The Closed handler of the save prompts. With OK the query takes the typed name; a
        /// SavePrompt says which saved query it replaces and whether it is shared, and a prompt
        /// without one (Save as for a user who is not an administrator) saves a new personal query.
        /// </summary>
        internal void OnSavePromptClosed(object sender, WindowClosedEventArgs e)
        {
            // DialogResult is null or false when the prompt is cancelled or closed, and nothing is
            // saved.
            if (e.DialogResult != true)
                return;

            Query query = viewModel.Query;
            query.Name = e.PromptResult;
            // The filters are taken from the panel at save time, so edits not yet run are saved
            // too.
            query.Filters = FilterContainer.GetCurrentFilters();

            // The prompt window holds a RadPrompt, whose content is what the dialog was given.
            RadPrompt prompt = ((RadWindow)sender).Content as RadPrompt;
            // A null here means the dialog content was plain text, which only Save as uses, for
            // users without administrator rights.
            SavePrompt savePrompt = prompt != null ? prompt.Content as SavePrompt : null;

            Action<string> onSaved = result =>
                                         {
                                             LoadQueries();
                                             RadWindow.Alert(result);
                                         };
            Action<Exception> onError = ex =>
                                            {
                                                ErrorHandler.Instance.HandleError(ex);
                                            };

            if (savePrompt == null)
            {
                // ID 0 makes the service store a new personal query instead of replacing one.
                query.ID = 0;
                AnalyseServiceWrapper.Instance.SavePersonalQuery(query, onSaved, onError);
                return;
            }

            // A QueryID of 0 (Save as) makes the service store a new query.
            query.ID = savePrompt.QueryID;
            // A null IsChecked counts as unchecked and saves a personal query.
            if (savePrompt.cbIsGlobal.IsChecked == true)
                AnalyseServiceWrapper.Instance.SaveGlobalQuery(query, onSaved, onError);
            else
                AnalyseServiceWrapper.Instance.SavePersonalQuery(query, onSaved, onError);
        }

        private void GoButton_Click(object sender, RoutedEventArgs e)
        {
            Query query = viewModel.Query;
            // Filters are read from the filter panel when the query is run or saved, so edits made in
            // the panel are not in viewModel.Query until then.
            query.Filters = FilterContainer.GetCurrentFilters();
            
            // update the fields tree
            FieldsUpdated(this, new GenericEventArgs<List<Field>>(query.DisplayFields));

            // Raised after FieldsUpdated, so the fields tree is updated before listeners run the
            // query.
            FilterReady(this, new GenericEventArgs<Query>(query));

            // A successful run request clears any error still shown from an earlier action.
            ErrorHandler.Instance.ClearError();
        }

        /// <summary>
        /// The fetched entities go into a new view model that replaces DataContext through the
        /// hiding property, which subscribes to its PropertyChanged; onSuccess runs only when the
        /// fetch succeeds.
        /// </summary>
        private void GetEntities(Action onSuccess)
        {
            AnalyseServiceWrapper.Instance.GetEntities(entities =>
                                                           {
                                                               var viewModel = new CheckboxQueryBuilderViewModel();
                                                               viewModel.Query.Entities = entities.ToList();
                                                               DataContext = viewModel;
                                                               onSuccess();
                                                           }, ex =>
                                                                  {
                                                                      ErrorHandler.Instance.HandleError(ex);
                                                                  });
        }

        /// <summary>
        /// The list is emptied at once and filled only when the service answers, so it stays empty
        /// until then or after an error.
        /// </summary>
        private void LoadQueries()
        {
            viewModel.SavedQueries.Clear();

            AnalyseServiceWrapper.Instance.GetPersonalQueries(result =>
                                                                  {
                                                                      // Heading rows have ID 0 and the current entities
                                                                      // with no filters; Delete skips them by ID and
                                                                      // selection skips them by name.
                                                                      viewModel.SavedQueries.Add(new Query()
                                                                                                     {
                                                                                                         ID = 0,
                                                                                                         Name = GlobalQueriesText,
                                                                                                         Entities = viewModel.Query.Entities,
                                                                                                         Filters = new List<IFilterPart>()
                                                                                                     });
                                                                      // Example: a result with two shared and one personal
                                                                      // query gives five rows: heading, two shared,
                                                                      // heading, one personal.
                                                                      result.Where(q => q.IsPersonal == false).ToList().ForEach(q => viewModel.SavedQueries.Add(q));

                                                                      viewModel.SavedQueries.Add(new Query()
                                                                                                     {
                                                                                                         ID = 0,
                                                                                                         Name = PersonalQueriesHeading,
                                                                                                         Entities = viewModel.Query.Entities,
                                                                                                         Filters = new List<IFilterPart>()
                                                                                                     });
                                                                      result.Where(q => q.IsPersonal).ToList().ForEach(q => viewModel.SavedQueries.Add(q));
                                                                      // Clearing ItemsSource first makes the list rebind,
                                                                      // because the same collection instance is assigned
                                                                      // again.
                                                                      SavedQueryChoice.ItemsSource = null;
                                                                      SavedQueryChoice.ItemsSource = viewModel.SavedQueries;
                                                                  }, ex =>
                                                                         {
                                                                             ErrorHandler.Instance.HandleError(ex);
                                                                         });
        }

        private void SavedQueryChoice_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (SavedQueryChoice.SelectedItem != null)
            {
                // The reset comes before the heading check, so picking a heading row also clears
                // the current selection.
                viewModel.Reset();
                if(SavedQueryChoice.SelectedItem is Query && (((Query)SavedQueryChoice.SelectedItem).Name == CheckboxQueryBuilder.GlobalQueriesText || ((Query)SavedQueryChoice.SelectedItem).Name == CheckboxQueryBuilder.PersonalQueriesHeading))
                {
                    return;
                }
                try
                {
                    var savedQuery = (Query)SavedQueryChoice.SelectedItem;
                    viewModel.Query.Name = savedQuery.Name;
                    viewModel.Query.ID = savedQuery.ID;
                    viewModel.Query.IsPersonal = savedQuery.IsPersonal;

                    // SingleOrDefault throws when several saved entities are marked primary; the
                    // catch below hands that to ErrorHandler.
                    var primaryEntity = savedQuery.Entities.SingleOrDefault(p => p.IsPrimary);

                    foreach (var qEntity in savedQuery.Entities)
                    {
                        // A saved entity that no longer exists is skipped.
                        var existingEntity = viewModel.Query.Entities.SingleOrDefault(p => p.Name == qEntity.Name);
                        if (existingEntity == null)
                            continue;
                        // Saved entities are matched to current ones by name, and only their
                        // primary flag and check mark are copied.
                        existingEntity.IsPrimary = qEntity.IsPrimary;
                        existingEntity.Checked = qEntity.Checked;

                        foreach (var qField in qEntity.Fields)
                        {
                            // Single throws if a saved field is missing from the current entity,
                            // and the catch reports it while leaving the entities already copied
                            // in place.
                            var existingField = existingEntity.Fields.Single(f => f.InternalName == qField.InternalName);
                            existingField.Checked = qField.Checked;
                        }
                    }


                    // A saved query with no primary entity leaves the primary entity unset.
                    if (primaryEntity != null)
                        viewModel.PrimaryEntity = viewModel.Query.Entities.SingleOrDefault(p => p.Name == primaryEntity.Name);

                    // Filters are restored last, after the entity and field check marks.
                    FilterContainer.SetFilters(savedQuery.Filters);

                }
                catch (Exception ex)
                {
                    ErrorHandler.Instance.HandleError(ex);
                }
            }
        }
    }
}
