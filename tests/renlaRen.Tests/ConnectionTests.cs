using System.Collections.Generic;
using FSConnectorEntities;
using Xunit;

namespace renlaRen.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void TryConnectSucceedsOnlyWhileTheSimulatorRuns()
        {
            using (var harness = new Harness())
            {
                bool encounteredCOMException;
                Assert.True(harness.Connector.TryConnect(new List<string>(), out encounteredCOMException));
                Assert.False(encounteredCOMException);
                Assert.Equal(AircraftType.Invalid, harness.Connector.GetAircraftType());
                Assert.Equal("Connected to FSX/P3D", harness.Connector.GetStatus().StatusText);

                System.IO.Directory.Delete(harness.Folder);
                Assert.False(harness.Connector.TryConnect(new List<string>(), out encounteredCOMException));
                Assert.True(encounteredCOMException);
                Assert.False(harness.Connector.GetStatus().Connected);
                Assert.False(harness.Connector.ShowText("no simulator", 1));
            }
        }
    }
}
