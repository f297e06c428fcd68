using System.Diagnostics;
using System.Threading.Tasks;
using Galviro.Logging.Facade.SharePoint.Context;
using Xunit;

namespace Galviro.Logging.Facade.Tests
{
    public class SharePointRuntimeHelperTests
    {
        [Fact]
        public async Task EntryOutsideCallContextTakesExtRefIdFromSharePointHelper()
        {
            // A fresh thread-pool task, so no logical call context of another test is in the way.
            var entry = await Task.Run(() => new LogEntryData(TraceEventType.Information, "Area", "Cat", "sp", "Method"));

            Assert.Equal(SharePointContext.GetCorrelationId(), entry.ExtRefId);
            Assert.False(string.IsNullOrEmpty(entry.ExtRefId));
        }
    }
}
