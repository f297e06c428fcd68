/*
 * Wraps calls to a remote analysis service behind one shared object whose methods each take a
 * success callback and an error callback. Each call except GetAnalyseInfoLinkUrl needs ServiceUrl
 * to be set; when it is null the method returns at once and neither callback runs. Otherwise it
 * builds a new client from WCFHelper for that URL, attaches a completion handler and then starts
 * the asynchronous request. The handler maps the service results into view-model types through the
 * Mapping extension methods and passes them to onSuccess, or passes the error to onError, and then
 * closes that client.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Tormeto.SP.UI.Analys.Data.Mapping;
using Tormeto.SP.UI.Analys.ViewModel;
using System.Linq;

namespace Tormeto.SP.UI.Analys.Data
{
    public class AnalyseServiceWrapper
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static AnalyseServiceWrapper instance;

        /// <summary>
        /// Endpoint address read by each call. It must be set before use and must be a valid URI
        /// string, since each call passes it to new Uri, which throws on a malformed value.
        /// </summary>
        public string ServiceUrl { get; set; }

        public static AnalyseServiceWrapper Instance
        {
            get
            {
                // Created on the first read and then reused, so every caller shares the same
                // ServiceUrl.
                if (instance == null)
                    instance = new AnalyseServiceWrapper();
                return instance;
            }
        }

        public void GetEntities(Action<ObservableCollection<Entity>> onSuccess, Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            var factory = WCFHelper.GetServiceFactory(new Uri(ServiceUrl));
            // The handler is attached before GetEntitiesAsync starts the request, so the
            // completion event cannot fire before anyone is listening.
            factory.GetEntitiesCompleted += (source, result) =>
                                                {
                                                    // A communication or service failure arrives in
                                                    // result.Error, and in that case result.Result is
                                                    // not read.
                                                    if (result.Error != null)
                                                    {
                                                        onError(result.Error);
                                                    }
                                                    else
                                                    {
                                                        var entities = new ObservableCollection<Entity>();
                                                        foreach (var entity in result.Result)
                                                        {
                                                            // Each service entity is converted with false passed
                                                            // to ToEntityViewModel. An empty result gives
                                                            // onSuccess an empty collection.
                                                            entities.Add(entity.ToEntityViewModel(false));
                                                        }
                                                        onSuccess(entities);
                                                    }

                                                    // Runs after either branch, so the client is closed
                                                    // once per call, whether the call succeeded or
                                                    // failed.
                                                    factory.CloseAsync();
                                                };
            factory.GetEntitiesAsync();
        }

        public void ExecuteQuery(Query query, Action<QueryResult> onSuccess, Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            var factory = WCFHelper.GetServiceFactory(new Uri(ServiceUrl));
            factory.ExecuteQueryCompleted += (source, result) =>
                                                 {
                                                     if (result.Error != null)
                                                     {
                                                         onError(result.Error);
                                                     }
                                                     else
                                                     {
                                                         // Two kinds of failure reach onError: a
                                                         // communication error, and a result that the service
                                                         // itself marks with HasError, whose ErrorMessage is
                                                         // wrapped in a new Exception.
                                                         if (result.Result != null && result.Result.HasError)
                                                         {
                                                             onError(new Exception(result.Result.ErrorMessage));
                                                         }
                                                         else 
                                                         {
                                                            onSuccess(result.Result.ToQueryResultViewModel());
                                                         }
                                                     }
                                                     factory.CloseAsync();
                                                 };
            // The view-model query is converted to the service's own model before it is sent.
            factory.ExecuteQueryAsync(query.ToQueryServiceModel());
        }

        public void GetLookupInformation(Action<List<LookupField>> onSuccess, Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            var factory = WCFHelper.GetServiceFactory(new Uri(ServiceUrl));
            factory.GetLookupInformationCompleted += (source, result) =>
            {
                // On success, each returned item becomes a LookupField through
                // ToLookupFieldViewModel and is collected into a new list.
                if (result.Error != null)
                    onError(result.Error);
                else
                    onSuccess(result.Result.Select(d => d.ToLookupFieldViewModel()).ToList());

                factory.CloseAsync();
            };
            factory.GetLookupInformationAsync();
        }

        public void GetPersonalQueries(Action<List<Query>> onSuccess, Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            var factory = WCFHelper.GetServiceFactory(new Uri(ServiceUrl));
             factory.GetPersonalQueriesCompleted += (source, result) =>
            {
                // Saved queries come back as service models, and each one is mapped to a Query
                // view model for the caller.
                if (result.Error != null)
                    onError(result.Error);
                else
                    onSuccess(result.Result.Select(d => d.ToQueryViewModel()).ToList());

                factory.CloseAsync();
            };
             factory.GetPersonalQueriesAsync();
        }

        public void SavePersonalQuery(Query query, Action<string> onSuccess, Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            var factory = WCFHelper.GetServiceFactory(new Uri(ServiceUrl));
            factory.SavePersonalQueryCompleted += (source, result) =>
            {
                // On success the callback receives a fixed confirmation text instead of any data
                // from the service.
                if (result.Error != null)
                    onError(result.Error);
                else
                    onSuccess("Urval sparat!");
                    

                factory.CloseAsync();
            };
            factory.SavePersonalQueryAsync(query.ToQueryServiceModel());
        }

        public void SaveGlobalQuery(Query query, Action<string> onSuccess, Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            var factory = WCFHelper.GetServiceFactory(new Uri(ServiceUrl));
            factory.SaveGlobalQueryCompleted +=  (source, result) =>
            {
                // This method differs from SavePersonalQuery only in the service operation it
                // calls. Its success callback gets the same fixed text.
                if (result.Error != null)
                    onError(result.Error);
                else
                    onSuccess("Urval sparat!");

                factory.CloseAsync();
            };
            factory.SaveGlobalQueryAsync(query.ToQueryServiceModel());
        }

        public void DeleteQuery(int id, Action<string> onSuccess, Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            var factory = WCFHelper.GetServiceFactory(new Uri(ServiceUrl));
            factory.DeleteQueryCompleted += (source, result) =>
            {
                // The success callback gets a fixed text that differs from the one used by the
                // save methods.
                if (result.Error != null)
                    onError(result.Error);
                else
                    onSuccess("Urval borttaget!");
                
                factory.CloseAsync();
            };
            // Only the numeric id is sent, not a whole query.
            factory.DeleteQueryAsync(id);
        }

        /// <summary>
        /// Only the ServiceUrl check runs, and neither callback is invoked in any case.
        /// </summary>
        public void GetAnalyseInfoLinkUrl( Action<string> onSucess , Action<Exception> onError)
        {
            if (ServiceUrl == null)
                return;

            
        }
    }
}
