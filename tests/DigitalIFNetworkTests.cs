using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Keysight.Explorer.DigitalIF;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PortNetwork against the I/O server stand-in, started in-process on a free port.
    /// </summary>
    public class DigitalIFNetworkTests
    {
        private const int Timeout = 10000;
        private const int MeasDone = (int)ReceiverEvents.MeasDone;

        /// <summary>
        /// A server on a free port of the given parity (an even port speaks big-endian words).
        /// </summary>
        private static IoServer StartServer(bool evenPort)
        {
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // Linux gives out odd ports for port 0; the other parity is its neighbour.
                if ((port % 2 == 0) != evenPort)
                    port ^= 1;
                try
                {
                    return new IoServer(port);
                }
                catch (SocketException) when (attempt < 100)
                {
                }
            }
        }

        /// <summary>
        /// Runs the test on a thread of its own, leaving the thread pool free for the ports' event
        /// handlers (a test of the local port waits only a second for one).
        /// </summary>
        private static Task RunConnected(bool evenPort, Action<IoServer, PortNetwork> test)
        {
            return Task.Factory.StartNew(() =>
            {
                using (IoServer server = StartServer(evenPort))
                {
                    var port = new PortNetwork();
                    try
                    {
                        port.Connect("127.0.0.1:" + server.Port);
                        test(server, port);
                    }
                    finally
                    {
                        port.Disconnect();
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        private static void StartRawCapture(IPort port, int samples, InputDataSources source)
        {
            port.WriteRegister(RxAddr.BlockSize, samples);
            port.WriteRegister(RxAddr.BlocksPerCapture, 1);
            port.WriteRegister(RxAddr.Mux, (int)source);
            port.WriteRegister(RxAddr.Command, (int)RxFpga.CommandRegister.Bits.Start);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public Task NetworkPort_RegistersEventsWaitsAndDisconnect(bool evenPort)
        {
            return RunConnected(evenPort, (server, port) =>
            {
                // The version only the server knows shows both ends agree on the byte order.
                Assert.Equal("A.01.02.00", new RxFpga(port).VersionString);
                port.WriteRegister(RxAddr.TrigHoldOff, 0x12345678);
                Assert.Equal(0x12345678, port.ReadRegister(RxAddr.TrigHoldOff));
                port.Write(RxAddr.ColorMapRamAddr, 3, new[] { 7, -8, 0x01020304 });
                int[] block = new int[4];
                port.Read(RxAddr.ColorMapRamAddr, 3, block, 1);
                Assert.Equal(new[] { 0, 7, -8, 0x01020304 }, block);
                // Reads from two threads at once each get their own words.
                Task other = Task.Factory.StartNew(() =>
                {
                    for (int i = 0; i < 2000; i++)
                        Assert.Equal(0x12345678, port.ReadRegister(RxAddr.TrigHoldOff));
                }, TaskCreationOptions.LongRunning);
                for (int i = 0; i < 2000; i++)
                {
                    port.Read(RxAddr.ColorMapRamAddr, 3, block, 1);
                    Assert.Equal(new[] { 0, 7, -8, 0x01020304 }, block);
                }
                other.Wait();

                var received = new TaskCompletionSource<PortEventArgs>();
                PortEventDelegate handler = (sender, args) => received.TrySetResult(args);
                port.EventSubscribe(handler, MeasDone, true, null);
                StartRawCapture(port, 4, InputDataSources.AdcData);
                Assert.True(received.Task.Wait(Timeout));
                Assert.Equal(MeasDone, received.Task.Result.EventFlags);
                Assert.Equal(0u, received.Task.Result.Device);

                // The wait returns the latched bits and clears them.
                Assert.Equal(MeasDone, port.WaitForEvent(MeasDone | (int)ReceiverEvents.SamplesReady, Timeout, null));
                Assert.Equal(0, port.ReadRegister(RxAddr.Event) & MeasDone);
                StartRawCapture(port, 4, InputDataSources.AdcData);
                port.ClearEvents(MeasDone);
                Assert.Throws<TimeoutException>(() => port.WaitForEvent(MeasDone, 100, null));

                var monitor = (Thread)typeof(PortNetwork).GetField("m_EventThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(port);
                Assert.Equal(3, server.ClientSockets);
                port.Disconnect();
                Assert.True(monitor.Join(Timeout));
                Assert.True(SpinWait.SpinUntil(() => server.ClientSockets == 0, Timeout));
            });
        }

        [Fact]
        public Task NetworkPort_CallsFailingOnADroppedConnection_LeaveItsLockFree()
        {
            return RunConnected(false, (server, port) =>
            {
                // A call failing on the dropped connection leaves the port's lock free for other threads.
                Func<bool> lockFree = () => Task.Run(() => { if (!port.Mutex.WaitOne(0)) return false; port.Mutex.ReleaseMutex(); return true; }).Result;
                server.Dispose();
                Assert.ThrowsAny<Exception>(() => port.WaitForEvent(MeasDone, Timeout, null));
                Assert.True(lockFree());
                Assert.ThrowsAny<Exception>(new Action(() => { while (true) port.ClearEvents(MeasDone); }));
                Assert.True(lockFree());
            });
        }

        [Fact]
        public Task Receiver_OverTheNetwork_CapturesTheSimulatedIqSamples()
        {
            return RunConnected(true, (server, port) =>
            {
                var rx = new Receiver(port);
                rx.Channel.BlockSize = 8;
                rx.Channel.InputDataSource = InputDataSources.SimulatedIqData;
                rx.Channel.SampleRate = 4.5e6;
                rx.Apply();
                int[] iq = Enumerable.Range(0, 16).Select(i => i % 2 == 0 ? 1000 + i : -2000 - i).ToArray();
                rx.SimulatedIQStream.Position = 0; // the first pair triggers
                rx.SimulatedIQStream.WriteBinary(iq);
                rx.ClearEvents(ReceiverEvents.MeasDone);
                rx.Start();
                Assert.Equal(ReceiverEvents.MeasDone, rx.WaitForEvent(ReceiverEvents.MeasDone, Timeout, null));

                int[] data = new int[16];
                rx.GetRawData(data, Timeout, null);
                Assert.Equal(iq, data);
                Array.Clear(data);
                Marshal.Copy(rx.GetRawData(), data, 0, 16);
                Assert.Equal(iq, data);

                // A read from inside the capture gives what is left of it.
                byte[] bytes = new byte[100];
                rx.CaptureMemoryStream.Position = 8;
                Assert.Equal(56, rx.CaptureMemoryStream.Read(bytes, 0, bytes.Length));
                Assert.Equal(iq.Skip(2), Enumerable.Range(0, 14).Select(i => BitConverter.ToInt32(bytes, 4 * i)));
                Assert.Equal(64, rx.CaptureMemoryStream.Position);
            });
        }

        [Fact]
        public Task ZynqEvalBoardMeasurePower_ReturnsTheServersReading()
        {
            return RunConnected(false, (server, port) =>
            {
                port.WriteStream(SimulatedStreamType.Iq, true, new[] { 3, 4, 6, 8 });
                StartRawCapture(port, 2, InputDataSources.SimulatedIqData);
                // Mean and peak of I*I+Q*Q over the capture: (25 + 100) / 2 and 100.
                Assert.Equal(new[] { 62.5, 100.0 }, port.ZynqEvalBoardMeasurePower());
            });
        }
    }
}
