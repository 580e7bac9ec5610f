/*
 * xUnit tests that drive a receiver stack against simulated devices. Each hardware test opens its
 * own LoggingPort on a distinct device name ("DIF2:" to "DIF8:"), so one test's register writes
 * and latched events are kept apart from the others. A test builds RxFpga or Receiver objects over
 * the port and applies settings. It then checks what was programmed through the write log, through
 * direct register reads, or through a fresh RxFpga that reads the hardware back. Captures follow a
 * fixed order: apply, clear MeasDone, start, feed simulated words with a seek to 0 that triggers,
 * then wait for MeasDone and read raw data. The FFT window test needs no device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Keysight.Explorer.DigitalIF;
using Keysight.IxbeTro.DigitalIF.FftWindows;
using Xunit;

namespace Tests
{
    public class DigitalIFTests
    {
        /// <summary>
        /// Milliseconds allowed for any event wait, raw-data read or helper task here; the shorter
        /// 200 and 300 ms waits are used where no event should arrive.
        /// </summary>
        private const int Timeout = 10000;
        /// <summary>
        /// The MeasDone bit as a plain int mask, for the port-level calls that take raw event flags
        /// instead of ReceiverEvents.
        /// </summary>
        private const int MeasDone = (int)ReceiverEvents.MeasDone;

        /// <summary>
        /// A local port on its own simulated device ("DIFn:" with events "DIFn_EVENT0".."31"),
        /// noting every single-register write.
        /// </summary>
        private class LoggingPort : PortLocal
        {
            /// <summary>
            /// Every single-register write in call order as (address, data). It is locked because
            /// handlers and feed tasks may run on other threads, and tests take the same lock when
            /// they clear it.
            /// </summary>
            public readonly List<KeyValuePair<uint, int>> Writes = new List<KeyValuePair<uint, int>>();

            /// <summary>
            /// The event prefix is the device name without its trailing colon plus "_EVENT", so
            /// "DIF2:" gives "DIF2_EVENT". The constructor then connects to the device itself.
            /// </summary>
            public LoggingPort(string device) : base(device.TrimEnd(':') + "_EVENT")
            {
                Connect(device);
            }

            /// <summary>
            /// The write is logged before it is passed to the base, so a write the base throws on
            /// still appears in the log.
            /// </summary>
            public override void WriteRegister(uint address, int data)
            {
                lock (Writes)
                    Writes.Add(new KeyValuePair<uint, int>(address, data));
                base.WriteRegister(address, data);
            }

            /// <summary>
            /// Values written to one address in write order, such as the stream of
            /// programmable-filter load words.
            /// </summary>
            public int[] WritesTo(uint address)
            {
                lock (Writes)
                    return Writes.Where(w => w.Key == address).Select(w => w.Value).ToArray();
            }
        }

        /// <summary>
        /// Programs a one-block capture of the given sample count from the chosen source, writing
        /// Start last so the block and mux settings are already in place.
        /// </summary>
        private static void StartRawCapture(IPort port, int samples, InputDataSources source)
        {
            port.WriteRegister(RxAddr.BlockSize, samples);
            port.WriteRegister(RxAddr.BlocksPerCapture, 1);
            port.WriteRegister(RxAddr.Mux, (int)source);
            port.WriteRegister(RxAddr.Command, (int)RxFpga.CommandRegister.Bits.Start);
        }

        /// <summary>
        /// Copies the words into bytes in the machine's byte order. With trigger set it seeks to 0
        /// first, because the word at position 0 triggers. Later parts of one capture pass false
        /// and are appended without triggering again.
        /// </summary>
        private static void Feed(System.IO.Stream stream, int[] words, bool trigger = true)
        {
            byte[] bytes = new byte[words.Length * 4];
            Buffer.BlockCopy(words, 0, bytes, 0, bytes.Length);
            if (trigger)
                stream.Position = 0; // the first word triggers
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>
        /// Fails the test unless MeasDone arrives within Timeout, then reads the given number of
        /// raw ints; for I/Q data that is two per pair.
        /// </summary>
        private static int[] Capture(Receiver rx, int words)
        {
            Assert.Equal(ReceiverEvents.MeasDone, rx.WaitForEvent(ReceiverEvents.MeasDone, Timeout, null));
            int[] data = new int[words];
            rx.GetRawData(data, Timeout, null);
            return data;
        }

        /// <summary>
        /// Asks for a 1024-tap window of 4 bins RBW and checks the cached gain and area against
        /// their compute methods, the Gaussian formulas and the shape of the response.
        /// </summary>
        [Fact]
        public void FftWindow_GaussianFor4Bins_GivesItsFigures()
        {
            double actualRbw;
            IFftWindow window = FftWindows.GetWindow(1024, 4.0, out actualRbw);

            Assert.Equal(1024, window.Taps.Length);
            Assert.Equal(4.0, actualRbw, 2);
            Assert.Equal(window.ComputeGain(), window.Gain);
            Assert.Equal(window.ComputeWindowArea(), window.WindowArea);
            // A Gaussian of sigma 67.85 samples: gain sigma*sqrt(2 pi)/N, noise bandwidth N/(2 sigma sqrt(pi)).
            Assert.Equal(0.1661, window.Gain, 3);
            // 1024 / (2 * 67.85 * 1.7725) is about 4.257 bins of noise bandwidth.
            Assert.Equal(4.257, window.WindowArea, 2);
            // The response is 0 dB at the centre and -10*log10(2), about -3.01 dB, at half the
            // returned RBW, so that RBW is the 3 dB width.
            Assert.Equal(0.0, window.ComputeFreqResponse_dB(0.0), 9);
            Assert.Equal(-10 * Math.Log10(2), window.ComputeFreqResponse_dB(actualRbw / 2), 6);
            Assert.True(window.ComputeFreqResponse_dB(3.0) < window.ComputeFreqResponse_dB(2.0));
            // Scalloping loss is the response half a bin from the centre, about -0.188 dB for this
            // window.
            Assert.Equal(-0.188, window.ComputeScallopingLoss_dB(), 2);
            // Half the window's area lies within +-0.674 sigma, a pulse of about 91.5 samples.
            Assert.Equal(91.5, window.ComputeRtsaMinDetectablePulseWidth_samples(1, -6.0206), 1);
            // The static dB helper must equal 20*log10 of the linear gain for the same RBW and
            // size.
            Assert.Equal(20 * Math.Log10(window.Gain), FftWindows.CalcFftWindowGain_dB(4.0, 1024), 9);
        }

        [Fact]
        public void LocalPort_RegistersEventsWaitsAndDispose()
        {
            // The default local device, not a LoggingPort, so this test exercises PortLocal
            // directly.
            PortLocal port = new PortLocal();
            try
            {
                port.Connect();
                port.WriteRegister(RxAddr.TrigHoldOff, 1234);
                Assert.Equal(1234, port.ReadRegister(RxAddr.TrigHoldOff));
                // Three words go into the colour map RAM. Reading three back into offset 2 of a
                // five-word buffer leaves the first two elements at zero.
                port.Write(RxAddr.ColorMapRamAddr, 3, new[] { 7, -8, 9 });
                int[] block = new int[5];
                port.Read(RxAddr.ColorMapRamAddr, 3, block, 2);
                Assert.Equal(new[] { 0, 0, 7, -8, 9 }, block);

                // The handler may run on another thread, so its flags are handed over through a
                // TaskCompletionSource and awaited with the timeout.
                var received = new TaskCompletionSource<int>();
                PortEventDelegate handler = (sender, args) => received.TrySetResult(args.EventFlags);
                port.EventSubscribe(handler, MeasDone, true, null);
                StartRawCapture(port, 4, InputDataSources.AdcData);
                Assert.True(received.Task.Wait(Timeout));
                Assert.Equal(MeasDone, received.Task.Result);
                port.EventUnsubscribe(handler, null);

                // MeasDone is still latched, so the wait ends as soon as it enables the bit.
                Assert.Equal(MeasDone, port.WaitForEvent(MeasDone, Timeout, null));
                // Once the latch is cleared, the same wait must time out, which shows the wait
                // above was served by the latched bit.
                port.ClearEvents(MeasDone);
                Assert.Throws<TimeoutException>(() => port.WaitForEvent(MeasDone, 200, null));
            }
            finally
            {
                // Dispose runs on a task so that a hang fails the test after Timeout instead of
                // blocking the run.
                Assert.True(Task.Run(() => port.Dispose()).Wait(Timeout));
            }
        }

        [Fact]
        public void RxFpga_AppliesDirtyFieldsAndReadsThemBack()
        {
            using (var port = new LoggingPort("DIF2:"))
            {
                var fpga = new RxFpga(port);
                // The first Apply writes the starting values. The log is then cleared so that only
                // the writes caused by the changes below remain.
                fpga.Apply(false);
                lock (port.Writes)
                    port.Writes.Clear();
                fpga.TrigHoldOff.Value = 77;
                fpga.Decimator.OctavesOfDecimation = 3;
                fpga.Decimator.EnableResampler = 1;
                // Only the two changed registers are written, in this order. The decimator word
                // packs the octaves in the low bits and the resampler enable at bit 8: 3 | 1 << 8
                // = 0x103.
                fpga.Apply(false);
                Assert.Equal(new[] { new KeyValuePair<uint, int>(RxAddr.TrigHoldOff, 77), new KeyValuePair<uint, int>(RxAddr.Decimator, 3 | 1 << 8) }, port.Writes);

                // A second RxFpga over the same port fills its fields from the registers, proving
                // the values reached the device.
                var readBack = new RxFpga(port);
                readBack.UpdateFromHardware();
                Assert.Equal(77, readBack.TrigHoldOff.Value);
                Assert.Equal(3, readBack.Decimator.OctavesOfDecimation);
                Assert.Equal(1, readBack.Decimator.EnableResampler);
                Assert.Equal("A.01.02.00", fpga.VersionString);
                Assert.Equal(HardwareTypes.ZC702, fpga.HardwareType);

                // 256 entries of i*257 span 0 to 65535 (255 * 257 = 65535); each entry lands as
                // one int in the colour map RAM.
                ushort[] colorMap = Enumerable.Range(0, 256).Select(i => (ushort)(i * 257)).ToArray();
                fpga.ApplyColorMap(colorMap);
                int[] ram = new int[256];
                port.Read(RxAddr.ColorMapRamAddr, 256, ram);
                Assert.Equal(colorMap.Select(c => (int)c), ram);
                // Loading three taps leaves the fourth FFT-window RAM word at zero.
                fpga.ApplyFftWindow(new[] { 5, 6, 7 });
                port.Read(RxAddr.FftWindowRamAddr, 4, ram);
                Assert.Equal(new[] { 5, 6, 7, 0 }, ram.Take(4));
            }
        }

        [Fact]
        public void Receiver_Apply_ProgramsRatesAndPeriodicTrigger_AndRefusesWhatItCannotProgram()
        {
            using (var port = new LoggingPort("DIF3:"))
            {
                // The channel is configured through rx.Channel, and Apply validates it and writes
                // the registers.
                var rx = new Receiver(port);
                rx.Channel.InputAdcSampleRate = 45e6;
                rx.Channel.SampleRate = 4.5e6;
                rx.Channel.TriggerSource = TriggerSources.Periodic;
                rx.Channel.PeriodicTriggerPeriod_s = 1e-3;
                // The 45 MHz to 4.5 MHz ratio of 10 and the 1 ms periodic trigger are checked by
                // reading the registers back through a fresh RxFpga.
                rx.Apply();

                var fpga = new RxFpga(port);
                fpga.UpdateFromHardware();
                // Ratio 10: three octaves, then resampling by 1.25.
                Assert.Equal(3, fpga.Decimator.OctavesOfDecimation);
                Assert.Equal(1, fpga.Decimator.EnableResampler);
                Assert.Equal(1048576, fpga.CoarseTimeStep.Value);
                // 45 ADC clocks per microsecond of 10000 ticks: 222 ticks each, 10 left over.
                Assert.Equal(222, fpga.PeriodicTrigCoarseTimeStep.Value);
                Assert.Equal(10, fpga.PeriodicTrigFineTimeStep.Value);
                Assert.Equal(44, fpga.PeriodicTrigFineModulus.Value);
                Assert.Equal(9999999, fpga.PeriodicTrigCoarseModulus.Value);

                // A clone's traces are its own: changing them leaves the applied channel as it was.
                var clone = (ReceiverChannel)rx.Channel.Clone();
                // Only the clone's detector is changed; the applied channel still reports
                // PositivePeak and the receiver stays validated.
                clone.TraceDetectors[0] = DetectorTypes.Sample;
                Assert.Equal(DetectorTypes.PositivePeak, rx.Channel.TraceDetectors[0]);
                Assert.True(rx.Validated);

                // Settings of their own, applied to this receiver, are what its registers get.
                var setup = new ReceiverSettings();
                // The separate settings carry a block size of 16, and after Apply that is the
                // value found in the BlockSize register.
                setup.Channel.BlockSize = 16;
                rx.Apply(setup, false);
                Assert.Equal(16, port.ReadRegister(RxAddr.BlockSize));

                // Each case must make Apply throw: a 50 MHz sample rate, an ADC rate of 0.4 MHz
                // with 0.2 MHz output, and a 0.5 s trigger period.
                var refused = new Action<ReceiverChannel>[] {
                    c => c.SampleRate = 50e6,
                    c => { c.InputAdcSampleRate = 0.4e6; c.SampleRate = 0.2e6; },
                    c => c.PeriodicTriggerPeriod_s = 0.5,
                };
                foreach (var setting in refused)
                {
                    // Each case gets a new receiver with a periodic trigger, so that the period
                    // case is actually checked.
                    var bad = new Receiver(port);
                    bad.Channel.TriggerSource = TriggerSources.Periodic;
                    setting(bad.Channel);
                    lock (port.Writes)
                        port.Writes.Clear();
                    // The refusal must carry a message, must come before any register is written,
                    // and must leave the receiver not validated.
                    var error = Assert.Throws<ApplicationException>(() => bad.Apply());
                    Assert.False(string.IsNullOrEmpty(error.Message));
                    Assert.Empty(port.Writes);
                    Assert.False(bad.Validated);
                }
            }
        }

        [Fact]
        public void Receiver_CapturesSimulatedIqAdcAndRtsaStreams()
        {
            using (var port = new LoggingPort("DIF4:"))
            {
                var rx = new Receiver(port);
                // BlockSize counts I/Q pairs, so 8 pairs are 16 ints, or 64 bytes, in the capture
                // memory stream.
                rx.Channel.BlockSize = 8;
                rx.Channel.InputDataSource = InputDataSources.SimulatedIqData;
                rx.Apply();
                int[] iq = Enumerable.Range(0, 16).Select(i => i % 2 == 0 ? 1000 + i : -2000 - i).ToArray();
                rx.SimulatedIQStream.Write(new byte[8], 0, 8); // a pair still buffered at the seek to 0 precedes its trigger
                Feed(rx.SimulatedIQStream, iq);
                // MeasDone is cleared before Start so that Capture's wait ends only on this
                // capture.
                rx.ClearEvents(ReceiverEvents.MeasDone);
                rx.Start();
                Assert.Equal(iq, Capture(rx, 16));
                byte[] bytes = new byte[64];
                // The same capture is also kept in CaptureMemoryStream as 16 ints in feed order.
                rx.CaptureMemoryStream.Position = 0;
                Assert.Equal(64, rx.CaptureMemoryStream.Length);
                Assert.Equal(64, rx.CaptureMemoryStream.Read(bytes, 0, 64));
                Assert.Equal(iq, Enumerable.Range(0, 16).Select(i => BitConverter.ToInt32(bytes, 4 * i)));

                // Captures read while they are fed after Start, each reading its own pairs: one
                // arrives in two parts 200 ms apart (no trigger on the second), the last follows a reset.
                var captures = new[] { new[] { new[] { 60, 61, 62, 63 }, new[] { 64, 65, 66, 67 } },
                    new[] { new[] { 50, 51 } }, new[] { new[] { 80, 81, 82, 83 } } };
                foreach (int[][] parts in captures)
                {
                    if (parts == captures.Last())
                        rx.ResetFpga();
                    int[] fed = parts.SelectMany(part => part).ToArray();
                    // BlockSize counts pairs, so the 8 fed words of the first capture make 4 pairs
                    // and the 2 words of the second make 1.
                    rx.Channel.BlockSize = fed.Length / 2;
                    rx.Apply();
                    rx.Start();
                    // Feeding runs on a task with a 200 ms pause before each part, so GetRawData
                    // is already waiting when the data arrives.
                    Task feed = Task.Run(() =>
                    {
                        foreach (int[] part in parts)
                        {
                            System.Threading.Thread.Sleep(200);
                            // Only the first part seeks to 0 and triggers; the second part of the
                            // first capture is appended to it.
                            Feed(rx.SimulatedIQStream, part, part == parts[0]);
                        }
                    });
                    int[] read = new int[fed.Length];
                    rx.GetRawData(read, Timeout, null);
                    feed.Wait();
                    Assert.Equal(fed, read);
                }

                // A negative trigger delay reads the capture from before the trigger address.
                rx.Channel.BlockSize = 8;
                rx.Channel.CaptureDataType = CaptureDataTypes.ComplexIq;
                rx.Channel.TriggerDelay = -100e-6;
                rx.Apply();
                // The negative delay reaches the TrigDelay register as a negative value.
                Assert.True(port.ReadRegister(RxAddr.TrigDelay) < 0);
                Feed(rx.SimulatedIQStream, iq);
                rx.ClearEvents(ReceiverEvents.MeasDone);
                rx.Start();
                Assert.Equal(iq, Capture(rx, 16));
                // The delay is set back to 0 so the later captures are not offset.
                rx.Channel.TriggerDelay = 0;

                // Raw ADC capture: started first, then fed; two ADC words make one sample.
                rx.Channel.BlockSize = 4;
                rx.Channel.InputDataSource = InputDataSources.SimulatedAdcData;
                rx.Channel.CaptureDataType = CaptureDataTypes.RawAdc;
                rx.Apply();
                rx.ClearEvents(ReceiverEvents.MeasDone);
                rx.Start();
                // The words are i << 18 | i << 1 for i = 1 to 8; for example, i = 1 gives 0x40002.
                // Eight words form the 4 samples of the block.
                int[] adc = Enumerable.Range(1, 8).Select(i => i << 18 | i << 1).ToArray();
                Feed(rx.SimulatedADCStream, adc);
                Assert.Equal(adc, Capture(rx, 8));

                // A 2^3 = 8-point FFT on the RTSA plotter path; 16 video words come back raw, and
                // the positive-peak detector trace is their first 8.
                rx.Channel.BlockSize = 8;
                rx.Channel.FftSizeLog2 = 3;
                rx.Channel.InputDataSource = InputDataSources.RtsaPlotterPathData;
                rx.Channel.CaptureDataType = CaptureDataTypes.DetectorData;
                rx.Apply();
                int[] video = Enumerable.Range(0, 16).Select(i => i * 100 - 700).ToArray();
                Feed(rx.SimulatedRTSAStream, video);
                rx.ClearEvents(ReceiverEvents.MeasDone);
                rx.Start();
                Assert.Equal(video, Capture(rx, 16));
                int[] detector = new int[8];
                rx.GetDetectorData(DetectorTypes.PositivePeak, detector);
                Assert.Equal(video.Take(8), detector);
                // Off has no detector trace, so asking for it is out of range.
                Assert.Throws<ArgumentOutOfRangeException>(() => rx.GetDetectorData(DetectorTypes.Off, detector));
            }
        }

        [Fact]
        public void Receiver_Commands_WriteAndReadTheirBits()
        {
            using (var port = new LoggingPort("DIF5:"))
            {
                var rx = new Receiver(port);
                var commands = new Dictionary<Action, RxFpga.CommandRegister.Bits> {
                    { rx.Start, RxFpga.CommandRegister.Bits.Start },
                    { rx.TriggerArm, RxFpga.CommandRegister.Bits.MeasTrigArm },
                    { rx.Trigger, RxFpga.CommandRegister.Bits.SoftwareTrigger },
                    { rx.RestartTraces, RxFpga.CommandRegister.Bits.RestartTraces },
                    { rx.Stop, RxFpga.CommandRegister.Bits.ForceIdle },
                };
                // Each command leaves exactly its own bit in the command register, which is read
                // back after every call.
                foreach (var command in commands)
                {
                    command.Key();
                    Assert.Equal((int)command.Value, rx.RxFpga.Command.Read());
                }

                // Bit 5 of RtsaDspControl holds the pause state of the FFT engine.
                const int pauseBit = 1 << 5;
                rx.PauseFftEngine();
                Assert.Equal(pauseBit, port.ReadRegister(RxAddr.RtsaDspControl) & pauseBit);
                rx.Stop(); // stopping also unpauses
                Assert.Equal(0, port.ReadRegister(RxAddr.RtsaDspControl) & pauseBit);

                rx.Channel.BlockSize = 4;
                rx.Channel.InputDataSource = InputDataSources.SimulatedIqData;
                rx.Apply();
                rx.Start();
                // The event is armed before the feed task starts, so SamplesReady can be waited on
                // while the 8 words, or 4 pairs, arrive.
                rx.ArmSamplesReadyEvent(3);
                Task feed = Task.Run(() => Feed(rx.SimulatedIQStream, new[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
                Assert.Equal(ReceiverEvents.SamplesReady, rx.WaitForEvent(ReceiverEvents.SamplesReady, Timeout, null));
                feed.Wait();
                Assert.Equal(1, rx.GetNumSamplesReady());

                // These two values are written before the reset to show that the reset keeps them
                // while it clears settings such as BlockSize.
                port.WriteRegister(RxAddr.CaptureMem, 0x1234);
                port.WriteRegister(RxAddr.PageMap, 5);
                rx.ResetFpga();
                Assert.Equal((int)RxFpga.CommandRegister.Bits.Reset, rx.RxFpga.Command.Read());
                Assert.Equal(0, port.ReadRegister(RxAddr.BlockSize));
                Assert.Equal(0x1234, port.ReadRegister(RxAddr.CaptureMem));
                Assert.Equal(5, port.ReadRegister(RxAddr.PageMap));
                rx.Apply(); // a reset leaves every setting to be applied again
                Assert.Equal(4, port.ReadRegister(RxAddr.BlockSize));
            }
        }

        [Fact]
        public void Receiver_ProgrammableFilter_LoadsScaledTaps()
        {
            using (var port = new LoggingPort("DIF6:"))
            {
                var rx = new Receiver(port);
                // The real taps rise to 0.8 and the imaginary taps alternate in sign up to 0.6,
                // both reached at i = 64.
                double[] real = Enumerable.Range(1, 64).Select(i => 0.8 * i / 64).ToArray();
                double[] imag = Enumerable.Range(1, 64).Select(i => (i % 2 == 0 ? 0.6 : -0.6) * i / 64).ToArray();
                double scaling = rx.SetProgrammableFilterCoefficients(real, imag);
                // The third filter is real + imag, whose largest tap is 0.8 + 0.6 = 1.4 at i = 64;
                // the expected scaling 0.999/1.4 keeps it just under 1.
                Assert.Equal(0.999 / 1.4, scaling, 12);

                int[] loads = port.WritesTo(RxAddr.ProgrammableFilterLoadCoefficientAddr);
                // Three filters of 66 load words each: 64 taps padded to 11 groups of six.
                Assert.Equal(3 * 66, loads.Length);
                double[][] expected = { real, imag, real.Zip(imag, (r, i) => r + i).ToArray() };
                for (int filter = 0; filter < 3; filter++)
                {
                    int[] taps = new int[64];
                    for (int k = 0; k < 66; k++)
                    {
                        int load = loads[filter * 66 + k];
                        // Bit 28 marks only the last load word of each filter.
                        Assert.Equal(k == 65 ? 1 : 0, load >> 28 & 1);
                        // For example, k = 0 to 5 give taps 60 to 65, where 64 and 65 are padding,
                        // and k = 60 to 65 give taps 0 to 5.
                        int tap = 60 - 6 * (k / 6) + k % 6; // loaded six at a time, last six first
                        // Shifting left by 15 and back sign-extends the low 17 bits into the tap
                        // value; padding words must have those bits at zero.
                        if (tap < 64)
                            taps[tap] = load << 15 >> 15;
                        else
                            Assert.Equal(0, load & 0x1ffff);
                    }
                    // Each loaded tap is round(x * 65536 * scaling) of its own filter.
                    Assert.Equal(expected[filter].Select(x => (int)Math.Round(x * 65536 * scaling)), taps);
                }
                // Bits 4 and 5 of each control write form a filter select; the writes carry 0, 0,
                // 0, then 1, then 2.
                int[] selects = port.WritesTo(RxAddr.ProgrammableFilterControlAddr).Select(v => v >> 4 & 3).ToArray();
                Assert.Equal(new[] { 0, 0, 0, 1, 2 }, selects);

                int[] ok = new int[64];
                int[] tooLarge = new int[64];
                // A tap of 65536 is beyond a 17-bit signed value, whose largest is 65535, so the
                // raw load throws.
                tooLarge[10] = 65536;
                Assert.Throws<Exception>(() => rx.SetRawProgrammableFilterCoefficients(ok, ok, tooLarge));
            }
        }

        [Fact]
        public void AdcDelayAlignment_FindsTheMiddleOfTheGoodTapWindow()
        {
            using (var port = new LoggingPort("DIF7:"))
            {
                var rx = new Receiver(port);
                bool outOfPhase;
                int tapIndex;
                // On the simulated device, alignment must report in phase and pick the midpoint of
                // the good tap range that DriverWrapper defines.
                AdcDelayAlignment.AlignADCDelay(rx, out outOfPhase, out tapIndex);
                Assert.False(outOfPhase);
                Assert.Equal((DriverWrapper.GoodTapFirst + DriverWrapper.GoodTapLast) / 2, tapIndex);
            }
        }

        [Fact]
        public void HwEventSubscription_SetsTheHandleUntilDisposed()
        {
            using (var port = new LoggingPort("DIF8:"))
            using (var handle = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.AutoReset))
            {
                // The subscription links MeasDone to the auto-reset handle. A finished capture
                // sets the handle, and OutMask then reports the bit.
                HwEventSubscription subscription = port.GetHwEventSubscription(MeasDone, handle);
                StartRawCapture(port, 4, InputDataSources.AdcData);
                Assert.True(handle.WaitOne(Timeout));
                Assert.Equal(MeasDone, subscription.OutMask);

                // After Dispose and a cleared latch, a new capture must not set the handle within
                // 300 ms.
                subscription.Dispose();
                port.ClearEvents(MeasDone);
                StartRawCapture(port, 4, InputDataSources.AdcData);
                Assert.False(handle.WaitOne(300));
            }
        }
    }
}
