/*
 * Wraps an inner query editor named Query and relays its FilterReady and FieldsUpdated events, so
 * outside code subscribes only here. On load it fetches entities from the analysis service, builds
 * a new CheckboxQueryBuilderViewModel, makes it the editor's data context, then fetches saved
 * queries and lists them under a shared heading and a personal heading. Go raises the chosen
 * fields and the query. Reset reloads everything and raises an empty result. The save buttons open
 * prompts whose result is handled by the inner editor.
 */
namespace Tormeto.SP.UI.Analys.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using System.Collections.Generic;
    using Tormeto.SP.UI.Analys.ViewModel;
    using System.Linq;
    using Tormeto.SP.UI.Analys.Domain;
    using Tormeto.SP.UI.Analys.Data;

    public partial class QueryBuilder : UserControl
    {
        /// <summary>
        /// Starting with empty delegates lets the events be raised with no null check, even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<GenericEventArgs<List<Field>>> FieldsUpdated = delegate
        {
        };
        public event EventHandler<GenericEventArgs<Query>> FilterReady = delegate
        {
        };

        /// <summary>
        /// These texts are also the names of placeholder entries in the saved query list;
        /// ComboStyleSelector and SaveButton_Click recognise headings by comparing against them.
        /// </summary>
        internal static string GlobalQueriesText = "Delade urval:";
        internal static string PersonalQueriesHeading = "Dina urval:";

        private Guid currentQueryId;
        private CheckboxQueryBuilderViewModel checkBoxQueryBuilderViewModel;

        public QueryBuilder()
        {
            this.InitializeComponent();

            this.Loaded += new System.Windows.RoutedEventHandler(this.QueryBuilder_Loaded);
        }
        public void QueryBuilder_Loaded(object source, RoutedEventArgs args)
        {
            // Loaded fires again each time the control is shown again, so the handlers are taken
            // off before they are added.
            Query.FilterReady -= new EventHandler<GenericEventArgs<Query>>(Query_FilterReady);
            Query.FieldsUpdated -= new EventHandler<GenericEventArgs<List<Field>>>(Query_FieldsUpdated);
            Query.FilterReady += new EventHandler<GenericEventArgs<Query>>(Query_FilterReady);
            Query.FieldsUpdated += new EventHandler<GenericEventArgs<List<Field>>>(Query_FieldsUpdated);
            // The data context and saved list are set only in the success callback, because the
            // view model exists only once entities arrive. On failure the error goes to
            // ErrorHandler and the editor keeps its previous context.
            GetEntities(() =>
            {
                Query.DataContext = this.checkBoxQueryBuilderViewModel;
                LoadQueries();
            });
        }

        /// <summary>
        /// Both relays pass the inner editor's sender through unchanged.
        /// </summary>
        void Query_FieldsUpdated(object sender, GenericEventArgs<List<Field>> e)
        {
            FieldsUpdated(sender, e);
        }

        void Query_FilterReady(object sender, GenericEventArgs<Query> e)
        {
            FilterReady(sender, e);
        }


        /// <summary>
        /// Each successful call replaces the view model with a new one, dropping whatever query was
        /// being edited.
        /// </summary>
        private void GetEntities(Action onSuccess)
        {
            AnalyseServiceWrapper.Instance.GetEntities((entities) =>
            {
                this.checkBoxQueryBuilderViewModel = new CheckboxQueryBuilderViewModel();
                this.checkBoxQueryBuilderViewModel.Query.Entities = entities.ToList();
                onSuccess();
            },
            (ex) =>
            {
                ErrorHandler.Instance.HandleError(ex);
            });
        }


        private void LoadQueries()
        {
            // The list is cleared before the asynchronous call, so it stays empty until the
            // service answers. It is then filled as: shared heading, non-personal queries,
            // personal heading, personal queries. Each heading placeholder has ID 0, an empty
            // filter list and the current entities.
            this.checkBoxQueryBuilderViewModel.SavedQueries.Clear();
            AnalyseServiceWrapper.Instance.GetPersonalQueries((result) =>
            {
                // Global queries
                this.checkBoxQueryBuilderViewModel.SavedQueries.Add(new Query() { ID = 0, Name = GlobalQueriesText, 
                    Entities = this.checkBoxQueryBuilderViewModel.Query.Entities, Filters = new List<IFilterPart>() });
                result.Where(q => !q.IsPersonal).ToList().ForEach(q => this.checkBoxQueryBuilderViewModel.SavedQueries.Add(q));

                // Personal queries
                this.checkBoxQueryBuilderViewModel.SavedQueries.Add(new Query() { ID = 0, Name = PersonalQueriesHeading, 
                    Entities = this.checkBoxQueryBuilderViewModel.Query.Entities, Filters = new List<IFilterPart>() });
                result.Where(q => q.IsPersonal).ToList().ForEach(q => this.checkBoxQueryBuilderViewModel.SavedQueries.Add(q));
                // The filled list is handed to the combo box, as CheckboxQueryBuilder.LoadQueries does.
                Query.SavedQueryChoice.ItemsSource = null;
                Query.SavedQueryChoice.ItemsSource = this.checkBoxQueryBuilderViewModel.SavedQueries;

            }, (ex) =>
            {
                ErrorHandler.Instance.HandleError(ex);
            });
        }

        private void SavedQueryChoice_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {
        }


        private void TreeContainer_EntitiesSelected(object sender, GenericEventArgs<List<Entity>> e)
        {
        }

        private void GoButton_Click(object sender, RoutedEventArgs e)
        {
            var query = this.checkBoxQueryBuilderViewModel.Query;
            // Fields are raised before the query, so listeners receive the columns before the
            // filter; the error display is cleared only after both events.
            FieldsUpdated(this, new GenericEventArgs<List<Field>>(query.DisplayFields));
            FilterReady(this, new GenericEventArgs<Query>(query));
            ErrorHandler.Instance.ClearError();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            ErrorHandler.Instance.ClearError();
            ResetQuery();
        }

        #region Save Query
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            object content;
            var query = this.checkBoxQueryBuilderViewModel.Query;
            // This branch runs when an existing saved query is selected. Non-admins cannot
            // overwrite a shared query and are told to use Save as. Otherwise a blank default name
            // is used for a heading placeholder, and the query's own name for anything else. For
            // example, an admin with the shared query "Sales" selected is offered "Sales".
            if (this.checkBoxQueryBuilderViewModel.SelectionModeSelectQuery)
            {
                if (!query.IsPersonal && !UserInfo.Instance.HasAdminPriveleges)
                {
                    RadWindow.Alert("You have insufficient permissions to save global queries, use Save as to save your own copy of the query.");
                    return;
                }

                var isGlobalQuery = query.Name == GlobalQueriesText || query.Name == PersonalQueriesHeading;
                string result = (isGlobalQuery || (!UserInfo.Instance.HasAdminPriveleges && !query.IsPersonal)) ? string.Empty : query.Name;


                var savePrompt = new SavePrompt();
                // The admin section is shown only to admins, the global box is pre-checked for
                // non-personal queries, and the query's ID is carried into the prompt.
                savePrompt.AdminPart.Visibility = UserInfo.Instance.HasAdminPriveleges ? Visibility.Visible : Visibility.Collapsed;
                savePrompt.cbIsGlobal.IsChecked = !query.IsPersonal;
                savePrompt.QueryID = query.ID;
                content = savePrompt;

                var dialogParameters = new DialogParameters()
                {
                    Content = content,
                    DefaultPromptResultValue = result,
                    Header = "Tormeto",
                    Closed = OnSavePromptClosed
                };
                RadWindow.Prompt(dialogParameters);
            }
            else
            {
                // Without a selected saved query, Save behaves exactly like Save as.
                SaveAsButton_Click(sender, e);
            }
        }
        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            object content;
            // Admins get a SavePrompt with no ID and no default name; other users get a plain text
            // prompt. Both prompts close into OnSavePromptClosed.
            if (UserInfo.Instance.HasAdminPriveleges)
            {
                var savePrompt = new SavePrompt();
                content = savePrompt;
            }
            else
            {
                content = "Save personal query";
            }

            var dialogParameters = new DialogParameters()
            {
                Content = content,
                Header = "Tormeto",
                Closed = OnSavePromptClosed
            };
            RadWindow.Prompt(dialogParameters);
        }


        /// <summary>
        /// The wrapped query builder saves the query that it holds.
        /// </summary>
        private void OnSavePromptClosed(object sender, WindowClosedEventArgs e)
        {
            Query.OnSavePromptClosed(sender, e);
        }

        #endregion

        private void ResetQuery()
        {
            // The reload is asynchronous, so the null query and the empty field list below are
            // raised immediately, before the new view model exists.
            GetEntities(() =>
            {
                Query.DataContext = this.checkBoxQueryBuilderViewModel;
                LoadQueries();
            });

            FilterReady(this, new GenericEventArgs<Query>(null));
            FieldsUpdated(this, new GenericEventArgs<List<Field>>(new List<Field>()));
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
