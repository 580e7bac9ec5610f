/*
 * Runs xunit facts over the request layer. A capability request raises its Complete event with a
 * fixed report. A factory builds requests from a name and a host:port address. A specifier
 * compares a requested IF type with the reported one. Requests save and recall name=value files,
 * parameters clone with their abort flag, shims pass events through, and a marshalling object
 * keeps client buffers in an indexed list. Each fact builds its own objects and shares no state
 * with the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Agilent.Physics;
using Agilent.SAPhysics.DataMarshalling;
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
            // Process is first called with no Complete handler attached, which shows that it does
            // not throw when nothing listens.
            Assert.Null(Record.Exception(() => request.Process()));

            CompleteEventArgs received = null;
            ((IHWCapabilityEvents)request).Complete += (sender, outputs) => received = (CompleteEventArgs)outputs;
            request.Process();

            Assert.NotNull(received);
            Assert.Equal("Not Supported", received.ModelNumber);
            // Assert.Single checks that the list holds exactly one entry and returns it, so the
            // report is read as one Hashtable keyed by setting name.
            Hashtable difCapability = Assert.Single(received.DIFCapability);
            Assert.Equal(new[] { "IQPairs" }, (string[])difCapability["SupportedAcquisitionRequests"]);
            Assert.Equal("WideBandIF", difCapability["IFType"]);
            // Hashtable values are boxed, so each expected literal must have the stored type: int
            // for the point counts and double for the sample rates; a boxed 100.0 would not equal
            // 100.
            Assert.Equal(100, difCapability["MinIQPoints"]);
            Assert.Equal(4000000, difCapability["MaxIQPoints"]);
            Assert.Equal(10.0, difCapability["MinSampleRate"]);
            Assert.Equal(100000000.0, difCapability["MaxSampleRate"]);
        }
        [Fact]
        public void Factory_ConstructsRequestsByName()
        {
            // The constructor parses a host:port string; the end of this fact shows that a
            // non-numeric port, an empty port and null are rejected.
            var factory = new PhysicsRequestFactory("127.0.0.1:3574");
            IPhysicsRequest request = factory.ConstructRequest("HWCapability");
            Assert.IsType<HWCapabilityRequest>(request);
            CompleteEventArgs received = null;
            ((IHWCapabilityEvents)request).Complete += (sender, outputs) => received = (CompleteEventArgs)outputs;
            request.Process();
            Assert.Single(received.DIFCapability);
            // PreviewSettings returns its report as an object, hence the IsType check before
            // reading the first capability entry.
            var preview = Assert.IsType<CompleteEventArgs>(request.PreviewSettings());
            Assert.Equal("IQPairs", ((string[])preview.DIFCapability[0]["SupportedAcquisitionRequests"])[0]);

            // The requested name becomes a type name of the form prefix + name + "." + name +
            // "Request", so "IQPairs" resolves to IQPairs.IQPairsRequest, a type in another
            // assembly.
            IPhysicsRequest iqPairs = factory.ConstructRequest("IQPairs");
            Assert.Equal("Agilent.SAPhysics.IQPairs.IQPairsRequest", iqPairs.GetType().FullName);
            Assert.Equal("Agilent.IxbeTro.Hardware", iqPairs.GetType().Assembly.GetName().Name);

            // An unknown name fails with a plain Exception whose message is the full type name
            // that was looked for.
            var unknown = Assert.Throws<Exception>(() => factory.ConstructRequest("Nothing"));
            Assert.Equal("Agilent.SAPhysics.Nothing.NothingRequest", unknown.Message);
            Assert.Throws<ArgumentException>(() => new PhysicsRequestFactory("host:port"));
            Assert.Throws<ArgumentException>(() => new PhysicsRequestFactory("host:"));
            Assert.Throws<ArgumentNullException>(() => new PhysicsRequestFactory((string)null));
        }

        [Fact]
        public void CapabilitySpecifier_MatchesOnlyTheReportedIfType()
        {
            var container = new DifCapabilitiesContainer();
            container.IFType = IFTypes.WideBandIF.ToString();
            // Matches compares the specifier's IF type with the container's IFType string, and
            // passing true as the second argument turns this WideBandIF match into a mismatch.
            Assert.True(new DifCapabilitiesSpecifier(IFTypes.WideBandIF).Matches(container));
            Assert.False(new DifCapabilitiesSpecifier(IFTypes.NarrowBandIF).Matches(container));
            Assert.False(new DifCapabilitiesSpecifier(IFTypes.WideBandIF, true).Matches(container));

            container.IFType = IFTypes.NarrowBandIF.ToString();
            // AutoIF matches a container that reports NarrowBandIF.
            Assert.True(new DifCapabilitiesSpecifier(IFTypes.AutoIF).Matches(container));

            container.MaxSampleRate = 2.5e6;
            container.SupportedFilterShapes = new[] { "Gaussian" };
            // The typed properties are stored in the public hashTable, so a value that is set
            // shows up under the same key.
            Assert.Equal(2.5e6, container.hashTable["MaxSampleRate"]);
            var copy = new DifCapabilitiesContainer();
            // Copy takes values rather than a link: after the copy, changing the source's
            // MaxSampleRate leaves the copy at 2.5e6, and the filter-shape array comes across too.
            copy.Copy(container);
            container.MaxSampleRate = 1;
            Assert.Equal(2.5e6, copy.MaxSampleRate);
            Assert.Equal(new[] { "Gaussian" }, copy.SupportedFilterShapes);
        }

        /// <summary>
        /// Records each name and value that the base Recall passes to ParsePropertyFromString,
        /// joined with "|" so that an empty value stays visible.
        /// </summary>
        class RecordingRequest : HWCapabilityRequest
        {
            public readonly List<string> Parsed = new List<string>();
            public override void ParsePropertyFromString(string name, string val) { Parsed.Add(name + "|" + val); }
        }

        [Fact]
        public void Request_SaveAndRecall_AndParameters()
        {
            string file = Path.GetTempFileName();
            try
            {
                IPhysicsRequest request = new PhysicsRequestFactory("localhost").ConstructRequest("HWCapability");
                request.Save(file);
                // A request with no settings saves only the platform line terminator.
                Assert.Equal(Environment.NewLine, File.ReadAllText(file));

                File.WriteAllLines(file, new[] { "Span=10", "no value line", "Name=" });
                var recording = new RecordingRequest();
                // Recall splits each line at "=" and skips the line that has none, while "Name="
                // gives an empty value, so three lines give two entries.
                recording.Recall(file);
                Assert.Equal(new[] { "Span|10", "Name|" }, recording.Parsed);
            }
            finally { File.Delete(file); }
            // The finally block has already deleted the file, so Recall meets a missing path and
            // throws a plain Exception ending in "does not exist".
            var missing = Assert.Throws<Exception>(() => new RecordingRequest().Recall(file));
            Assert.EndsWith("does not exist", missing.Message);

            var parameters = new PhysicsParameters { CurrentIndex = 3, TotalCount = 7, ClientName = "gui" };
            // SetAbortHandler(null) returns false before AbortRequested is set and true on a clone
            // taken after it is set.
            Assert.False(parameters.SetAbortHandler(null));
            parameters.AbortRequested = true;
            // Clone copies the Guid, the counters, the client name and the abort flag.
            var clone = (PhysicsParameters)parameters.Clone();
            Assert.Equal(parameters.Guid, clone.Guid);
            Assert.Equal(3, clone.CurrentIndex);
            Assert.Equal(7, clone.TotalCount);
            Assert.Equal("gui", clone.ClientName);
            Assert.True(clone.AbortRequested);
            Assert.True(clone.SetAbortHandler(null));
        }

        [Fact]
        public void EventShims_ForwardToTheWrappedHandler()
        {
            var calls = new List<object>();
            // Each Create wraps a delegate of one event type and returns a delegate that passes
            // its arguments through unchanged; the list order shows that each handler ran once, in
            // call order.
            EventShim.Create((sender, outputs) => calls.Add(outputs))(this, "complete");
            PhysicsResultShim.Create(new BaseCompleteEventHandler((sender, outputs) => calls.Add(outputs)))(this, "base");
            PhysicsResultShim.Create(new AbortCompleteEventHandler((sender, outputs) => calls.Add(outputs)))(this, "abort");
            PhysicsResultShim.Create(new EventHandler((sender, e) => calls.Add(e)))(this, EventArgs.Empty);
            Assert.Equal(new object[] { "complete", "base", "abort", EventArgs.Empty }, calls);
        }

        [Fact]
        public void DataMarshalling_KeepsClientBuffersByIndex()
        {
            var marshalling = new DataMarshallingObject();
            var first = new ClientSideBuffer(new double[10], 10, 0, 0, 0, 0, Guid.NewGuid());
            var second = new ClientSideBuffer(new float[4], 4, 2, 1, 1, 0, Guid.NewGuid());
            Assert.True(marshalling.AddBuffer(first));
            Assert.True(marshalling.AddBuffer(second));
            // Buffers are held by position, in the order they were added.
            Assert.Same(second, marshalling.GetBuffer(1));
            Assert.True(marshalling.RemoveBuffer(0));
            // Removing index 0 moves the second buffer down to index 0, so every removal shifts
            // the indices after it.
            Assert.Same(second, marshalling.GetBuffer(0));
            // An index past the end throws a plain Exception instead of returning false.
            Assert.Throws<Exception>(() => marshalling.RemoveBuffer(5));
            marshalling.ClearBuffers();
            // After ClearBuffers even index 0 is out of range.
            Assert.Throws<Exception>(() => marshalling.GetBuffer(0));
        }
    }
}
