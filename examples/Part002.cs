using System;
using Keysight.Explorer.DigitalIF;

namespace Examples
{
    /// <summary>
    /// Part 002: a local port on the simulated receiver FPGA; applies a sample rate, feeds a few
    /// I/Q pairs through the simulated I/Q stream, captures them and prints them.
    /// </summary>
    static class Part002
    {
        public static int Run(string[] args)
        {
            // With a "host:port" argument the same capture runs over a running I/O server stand-in.
            using (PortLocal local = args.Length > 0 ? null : new PortLocal())
            {
                IPort port = local != null ? local : (IPort)new PortNetwork();
                port.Connect(args.Length > 0 ? args[0] : "DIF1:");
                Receiver receiver = new Receiver(port);
                receiver.Channel.InputAdcSampleRate = 45e6;
                receiver.Channel.SampleRate = 4.5e6;
                receiver.Channel.BlockSize = 4;
                receiver.Channel.InputDataSource = InputDataSources.SimulatedIqData;
                receiver.Apply();

                int[] pairs = { 100, -100, 200, -200, 300, -300, 400, -400 };
                receiver.SimulatedIQStream.Position = 0; // the first pair triggers the capture
                receiver.SimulatedIQStream.WriteBinary(pairs);

                receiver.ClearEvents(ReceiverEvents.MeasDone);
                receiver.Start();
                receiver.WaitForEvent(ReceiverEvents.MeasDone, 5000, null);
                int[] captured = new int[pairs.Length];
                receiver.GetRawData(captured, 5000, null);

                Console.WriteLine("FPGA {0}, sample rate {1} Hz, decimation octaves {2}", receiver.RxFpga.VersionString,
                    receiver.Channel.SampleRate, receiver.RxFpga.Decimator.OctavesOfDecimation);
                for (int i = 0; i < captured.Length; i += 2)
                    Console.WriteLine("I {0,6}  Q {1,6}", captured[i], captured[i + 1]);
                port.Disconnect();
            }
            return 0;
        }
    }
}
