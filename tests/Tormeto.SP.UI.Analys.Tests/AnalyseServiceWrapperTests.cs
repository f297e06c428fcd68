/*
 * Runs the analysis wrapper against a WCF service host on a free loopback port. It checks the
 * entity, lookup and query calls through the wrapper's callback methods. The fixture points the
 * wrapper's singleton at that host, so all tests here share one URL and the service's stored
 * queries. Call turns a wrapper method's success and error callbacks into one awaitable task, and
 * each test awaits it for every result it needs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using Telerik.Windows.Data;
using Tormeto.SP.UI.Analys.Data;
using Tormeto.SP.UI.Analys.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tormeto.SP.UI.Analys.Tests
{
    /// <summary>
    /// The analysis service replacement on a free 127.0.0.1 port, with the wrapper pointed at it.
    /// </summary>
    public class AnalysisServiceFixture : IDisposable
    {
        private readonly ServiceHost _host;

        public AnalysisServiceFixture()
        {
            // Binding port 0 lets the system pick a free port, and stopping the listener releases
            // it for the service host.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string url = string.Format("http://127.0.0.1:{0}/analys", port);
            _host = AnalysisService.ClientAnalysService.Open(url);
            AnalyseServiceWrapper.Instance.ServiceUrl = url;
        }

        public void Dispose()
        {
            _host.Abort();
        }
    }

    public class AnalyseServiceWrapperTests : IClassFixture<AnalysisServiceFixture>
    {
        private readonly AnalyseServiceWrapper _service = AnalyseServiceWrapper.Instance;

        /// <summary>
        /// Asking for the fixture makes xUnit open the host and set the URL before this class's
        /// first test.
        /// </summary>
        public AnalyseServiceWrapperTests(AnalysisServiceFixture service)
        {
        }

        /// <summary>
        /// Makes a wrapper call off the test's synchronization context and waits for its callback.
        /// </summary>
        private static async Task<T> Call<T>(Action<Action<T>, Action<Exception>> call)
        {
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline on
            // the thread that invokes the callback.
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Task.Run only waits for the wrapper method to return. Its callback may fire later,
            // which is why the result is awaited separately.
            await Task.Run(() => call(result => done.SetResult(result), error => done.SetException(error)));
            // If neither callback fires within 30 seconds, the test fails with a timeout instead
            // of hanging. A call to the error callback makes the final await rethrow that
            // exception.
            if (await Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromSeconds(30))) != done.Task)
                throw new TimeoutException("The wrapper did not call back.");
            return await done.Task;
        }

        private async Task<Query> ProjectQuery(params string[] tickedFields)
        {
            var viewModel = new CheckboxQueryBuilderViewModel();
            viewModel.Query.Entities = (await Call<ObservableCollection<Entity>>(_service.GetEntities)).ToList();
            // Setting PrimaryEntity through the view model lets it mark the entity primary and
            // checked before the fields are ticked.
            viewModel.PrimaryEntity = viewModel.Query.Entities.Single(e => e.Name == "Projekt");
            viewModel.PrimaryEntity.Fields.Where(f => tickedFields.Contains(f.InternalName)).ToList().ForEach(f => f.Checked = true);
            return viewModel.Query;
        }

        [Fact]
        public async Task EntitiesLoad()
        {
            var entities = await Call<ObservableCollection<Entity>>(_service.GetEntities);

            var project = entities.Single(e => e.Name == "Projekt");
            Assert.Equal(new[] { "Faktura" }, project.CannotBeCombinedWith);
            Assert.True(project.IsEnabled);
            var budget = project.Fields.Single(f => f.InternalName == "Budget");
            Assert.Equal(typeof(double), budget.DataType);
            Assert.Equal("Budget (kr)", budget.NameInGrid);
            Assert.Equal("Status", project.Fields.Single(f => f.InternalName == "Status").LookupColumn);
        }

        [Fact]
        public async Task QueryReturnsItsRowsFiltered()
        {
            var lookups = await Call<List<LookupField>>(_service.GetLookupInformation);
            // The status filter compares against a lookup value's ID, not its text, so the ID of
            // Avslutad is fetched first.
            Guid finished = lookups.Single(l => l.FieldName == "Status").Values.Single(v => v.Value == "Avslutad").ID;
            Query query = await ProjectQuery("ProjectName", "Budget");
            Field budget = query.Entities[0].Fields.Single(f => f.InternalName == "Budget");
            Field status = query.Entities[0].Fields.Single(f => f.InternalName == "Status");
            Field name = query.Entities[0].Fields.Single(f => f.InternalName == "ProjectName");
            Entity customer = query.Entities.Single(e => e.Name == "Kund");
            customer.Checked = true;
            customer.Fields.Single(f => f.InternalName == "City").Checked = true;
            query.Filters = new List<IFilterPart>
            {
                new FilterGroup
                {
                    Operator = GroupOperator.Or,
                    Parts = new List<IFilterPart>
                    {
                        new FieldFilter { Field = budget, Operator = FilterOperator.IsGreaterThanOrEqualTo, Value = 100000.0 },
                        new FieldFilter { Field = status, Operator = FilterOperator.IsEqualTo, Value = finished }
                    }
                },
                new FieldFilter { Field = name, Operator = FilterOperator.DoesNotContain, Value = "amm" }
            };

            var result = await Call<QueryResult>((ok, error) => _service.ExecuteQuery(query, ok, error));

            // Beta's budget of 45000 is below 100000, so it can only pass through the status
            // branch of the Or group. Status is filtered on but not ticked, so each row holds just
            // ProjectName, Budget and City.
            Assert.Equal(new[] { "Alfa", "Beta" }, result.Data.Select(row => row["ProjectName"]));
            Assert.Equal(new object[] { 120000.0, 45000.0 }, result.Data.Select(row => row["Budget"]));
            Assert.Equal(new object[] { "Umeå", "Malmö" }, result.Data.Select(row => row["City"]));
            Assert.All(result.Data, row => Assert.Equal(3, row.Count));
        }

        [Fact]
        public async Task QueryWithoutPrimaryEntityComesBackThroughOnError()
        {
            var query = new Query { Entities = (await Call<ObservableCollection<Entity>>(_service.GetEntities)).ToList() };

            // ThrowsAsync matches the exact type, so the wrapper must hand the error callback a
            // plain Exception.
            var error = await Assert.ThrowsAsync<Exception>(() => Call<QueryResult>((ok, onError) => _service.ExecuteQuery(query, ok, onError)));
            Assert.Equal("Frågan har ingen primär entitet.", error.Message);
        }

        [Fact]
        public async Task LookupInformationLoads()
        {
            var lookups = await Call<List<LookupField>>(_service.GetLookupInformation);

            var status = lookups.Single(l => l.FieldName == "Status");
            Assert.Equal(new[] { "Pågår", "Avslutad", "Planerad" }, status.Values.Select(v => v.Value));
            Assert.All(status.Values, v => Assert.NotEqual(Guid.Empty, v.ID));
        }

        [Fact]
        public async Task QueryIsSavedListedAndDeleted()
        {
            Query query = await ProjectQuery("ProjectName");
            // A unique name lets Single find this test's query among any others the service
            // already holds.
            query.Name = "Stora projekt " + Guid.NewGuid();

            Assert.Equal("Urval sparat!", await Call<string>((ok, error) => _service.SavePersonalQuery(query, ok, error)));
            var saved = (await Call<List<Query>>(_service.GetPersonalQueries)).Single(q => q.Name == query.Name);
            Assert.True(saved.IsPersonal);
            Assert.NotEqual(0, saved.ID);
            Assert.True(saved.Entities.Single(e => e.Name == "Projekt").IsPrimary);

            // Saving the listed query as global, with its ID attached, replaces the stored one. It
            // keeps its ID and stops being personal, yet GetPersonalQueries still returns it.
            await Call<string>((ok, error) => _service.SaveGlobalQuery(saved, ok, error));
            var replaced = (await Call<List<Query>>(_service.GetPersonalQueries)).Single(q => q.Name == query.Name);
            Assert.Equal(saved.ID, replaced.ID);
            Assert.False(replaced.IsPersonal);

            Assert.Equal("Urval borttaget!", await Call<string>((ok, error) => _service.DeleteQuery(saved.ID, ok, error)));
            Assert.DoesNotContain(await Call<List<Query>>(_service.GetPersonalQueries), q => q.Name == query.Name);
        }
    }
}
