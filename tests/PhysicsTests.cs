using System.Collections;
using Agilent.Physics;
using Agilent.SAPhysics.HWCapability;
using Xunit;

namespace Tests
{
    public class PhysicsTests
    {
        [Fact]
        public void HWCapabilityRequest_Process_RaisesCompleteWithTheCapabilityReport()
        {
            var request = new HWCapabilityRequest();
            Assert.Null(Record.Exception(() => request.Process()));

            CompleteEventArgs received = null;
            ((IHWCapabilityEvents)request).Complete += (sender, outputs) => received = (CompleteEventArgs)outputs;
            request.Process();

            Assert.NotNull(received);
            Assert.Equal("Not Supported", received.ModelNumber);
            Hashtable difCapability = Assert.Single(received.DIFCapability);
            Assert.Equal(new[] { "IQPairs" }, (string[])difCapability["SupportedAcquisitionRequests"]);
            Assert.Equal("WideBandIF", difCapability["IFType"]);
            Assert.Equal(100, difCapability["MinIQPoints"]);
            Assert.Equal(4000000, difCapability["MaxIQPoints"]);
            Assert.Equal(10.0, difCapability["MinSampleRate"]);
            Assert.Equal(100000000.0, difCapability["MaxSampleRate"]);
        }
    }
}
