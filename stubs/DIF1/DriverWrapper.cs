// Stand-in for the "DIF1:" device driver and the receiver FPGA behind it (the driver wrapper
// PortLocal opens): a simulated receiver FPGA with a register file over the RxAddr space, the
// event status, mask and clear registers signalling the named events "<device>_EVENT<bit>"
// through the coredll stand-in, and captures into the capture memory from the simulated inputs.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Keysight.Explorer.DigitalIF
{
    public class DriverWrapper : IDisposable
    {
        /// <summary>Version register contents (RxFpga.VersionString gives "A.01.02.00").</summary>
        public const int VersionValue = 0x00010200;
        /// <summary>HardwareId of a ZC702 board.</summary>
        public const int HardwareIdValue = 0x100;
        /// <summary>ADC data-delay taps inside this window latch the ADC's data lines cleanly.</summary>
        public const int GoodTapFirst = 9, GoodTapLast = 19;
        private const int SimulationFifoSize = 65536;

        private const int CommandStart = 1, CommandForceIdle = 8, CommandReset = 16;
        private const int MuxSimIq = 1, MuxAdc = 2, MuxSimAdc = 3, MuxRtsa = 4;

        private readonly object m_Lock = new object();
        private readonly Dictionary<uint, int> m_Registers = new Dictionary<uint, int>();
        private readonly IntPtr[] m_Events = new IntPtr[32];
        private IntPtr m_CaptureMemory = IntPtr.Zero;
        private uint m_CaptureMemorySize;
        private bool m_Open;
        private bool m_AdcPathEnabled;
        private int m_Status;

        // Simulated inputs not yet taken by a capture: I/Q pairs (two entries each) and ADC words.
        private readonly Queue<int> m_IqFifo = new Queue<int>();
        private readonly Queue<int> m_AdcFifo = new Queue<int>();

        // The capture in progress
        private bool m_Capturing;
        private int m_CaptureSource;
        private long m_CaptureSamples, m_CapturedWords;
        private long m_CaptureOffset;
        private long m_ThresholdTotal, m_SamplesToReady;
        private bool m_ThresholdArmed;
        private bool m_FilterLoadPending;

        public DriverWrapper()
        {
        }

        /// <summary>Opens a device named like "DIF1:"; its events are named "DIF1_EVENT0".."DIF1_EVENT31".</summary>
        public bool Open(string deviceName)
        {
            if (deviceName == null || !deviceName.EndsWith(":"))
                return false;
            lock (m_Lock)
            {
                string prefix = deviceName.TrimEnd(':') + "_EVENT";
                for (int bit = 0; bit < m_Events.Length; bit++)
                    m_Events[bit] = Core.CreateEvent(false, false, prefix + bit);
                m_Open = true;
                return true;
            }
        }

        public void Close()
        {
            lock (m_Lock)
            {
                m_Open = false;
                m_Capturing = false;
            }
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                Close();
                if (m_CaptureMemory != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(m_CaptureMemory);
                    m_CaptureMemory = IntPtr.Zero;
                    m_CaptureMemorySize = 0;
                }
            }
        }

        public void EnableLanes(uint downlinkLanes, uint uplinkLanes)
        {
        }

        /// <summary>The ADC input (Mux 2) delivers data only while its path is enabled.</summary>
        public void EnableAdcPath(bool enable)
        {
            lock (m_Lock)
            {
                m_AdcPathEnabled = enable;
                if (enable && m_Capturing && m_CaptureSource == MuxAdc)
                    CaptureAdcSignal();
            }
        }

        public void InitMainsailBus()
        {
        }

        public bool AllocateCaptureMemory(uint sizeInBytes, out IntPtr captureMemory)
        {
            lock (m_Lock)
            {
                if (m_CaptureMemory != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_CaptureMemory);
                m_CaptureMemory = Marshal.AllocHGlobal((IntPtr)(long)sizeInBytes);
                m_CaptureMemorySize = sizeInBytes;
                captureMemory = m_CaptureMemory;
                return true;
            }
        }

        public int ReadRegister(uint address)
        {
            lock (m_Lock)
            {
                switch (address)
                {
                    case RxAddr.Event: return m_Status;
                    case RxAddr.SamplesReadyCount: return (int)(m_CapturedWords / 2 - m_ThresholdTotal);
                    case RxAddr.RtsaSimulationFifoCount: return SimulationFifoSize - m_IqFifo.Count / 2;
                    case RxAddr.ProgrammableFilterDebugFlagsAddr: return m_FilterLoadPending ? 0x00010000 : 0;
                    case RxAddr.Version: return VersionValue;
                    case RxAddr.HardwareId: return HardwareIdValue;
                }
                return Get(address);
            }
        }

        public void WriteRegister(uint address, int data)
        {
            lock (m_Lock)
            {
                switch (address)
                {
                    case RxAddr.Command:
                        if ((data & CommandReset) != 0)
                            ResetFpga();
                        m_Registers[address] = data;
                        if ((data & CommandForceIdle) != 0)
                            m_Capturing = false;
                        if ((data & CommandStart) != 0)
                            StartCapture();
                        return;
                    case RxAddr.Event:
                    case RxAddr.SamplesReadyCount:
                    case RxAddr.RtsaSimulationFifoCount:
                    case RxAddr.ProgrammableFilterDebugFlagsAddr:
                    case RxAddr.Version:
                    case RxAddr.HardwareId:
                        return; // read-only
                    case RxAddr.EventClear:
                        m_Status &= ~data;
                        break;
                    case RxAddr.InterruptMask:
                        // Enabling a bit already latched signals it at once.
                        SignalEvents(m_Status & data & ~Get(address));
                        break;
                    case RxAddr.SimDataStrobe:
                        PushInput(m_IqFifo, (data & 1) != 0, Get(RxAddr.SimIData), Get(RxAddr.SimQData));
                        break;
                    case RxAddr.SimAdcData:
                        PushInput(m_AdcFifo, (data & 1) != 0, data & ~1);
                        break;
                    case RxAddr.SamplesReadyThreshold:
                        m_ThresholdTotal += data;
                        m_SamplesToReady = data;
                        m_ThresholdArmed = true;
                        break;
                    case RxAddr.ProgrammableFilterLoadCoefficientAddr:
                        // A filter load is complete once its coefficient marked last arrives (bit 28).
                        m_FilterLoadPending = ((data >> 28) & 1) == 0;
                        break;
                }
                m_Registers[address] = data;
                CheckSamplesReady();
            }
        }

        public void Read(uint address, uint length, int[] data)
        {
            for (uint i = 0; i < length; i++)
                data[i] = ReadRegister(address + 4 * i);
        }

        /// <summary>Reads length bytes of consecutive registers, in the machine's byte order.</summary>
        public void Read(uint address, uint length, byte[] data)
        {
            for (uint i = 0; i < length; i += 4)
            {
                byte[] word = BitConverter.GetBytes(ReadRegister(address + i));
                Array.Copy(word, 0, data, i, Math.Min(4, length - i));
            }
        }

        public void Write(uint address, uint length, int[] data, int offset)
        {
            for (uint i = 0; i < length; i++)
                WriteRegister(address + 4 * i, data[offset + i]);
        }

        /// <summary>Writes length bytes to consecutive registers, in the machine's byte order.</summary>
        public void Write(uint address, uint length, byte[] data)
        {
            for (uint i = 0; i < length; i += 4)
            {
                byte[] word = new byte[4];
                Array.Copy(data, i, word, 0, Math.Min(4, length - i));
                WriteRegister(address + i, BitConverter.ToInt32(word, 0));
            }
        }

        private int Get(uint address)
        {
            int value;
            m_Registers.TryGetValue(address, out value);
            return value;
        }

        private void ResetFpga()
        {
            m_Registers.Clear();
            m_Status = 0;
            m_Capturing = false;
            m_IqFifo.Clear();
            m_AdcFifo.Clear();
            m_CapturedWords = 0;
            m_ThresholdArmed = false;
            m_FilterLoadPending = false;
        }

        private void SignalEvents(int bits)
        {
            for (int bit = 0; bit < m_Events.Length; bit++)
            {
                if ((bits & (1 << bit)) != 0 && m_Events[bit] != IntPtr.Zero)
                    Core.SetEvent(m_Events[bit]);
            }
        }

        private void SetStatus(ReceiverEvents events)
        {
            m_Status |= (int)events;
            SignalEvents((int)events & Get(RxAddr.InterruptMask));
        }

        // One capture of BlockSize x BlocksPerCapture samples of 8 bytes, written from
        // TrigAddrOffset on (a negative TrigDelay steps that back by 8 bytes a sample, wrapping
        // in the capture memory, as a pre-trigger capture lies), from the source Mux selects.
        // The samples-ready count is the samples captured less every threshold written since open
        // (a reset keeps that total, as the reader's running total is kept); a threshold t arms
        // SamplesReady for when t more samples have been captured after it is written.
        private void StartCapture()
        {
            m_Capturing = true;
            m_CaptureSource = Get(RxAddr.Mux) & 0xf;
            m_CaptureSamples = Math.Max(0L, (long)Get(RxAddr.BlockSize) * Get(RxAddr.BlocksPerCapture));
            m_CaptureOffset = Get(RxAddr.TrigAddrOffset) + 8L * Math.Min(0, Get(RxAddr.TrigDelay));
            if (m_CaptureOffset < 0)
                m_CaptureOffset += m_CaptureMemorySize;
            m_CapturedWords = 0;
            m_ThresholdArmed = false;
            if (m_CaptureSamples == 0)
                CompleteCapture();
            else if (m_CaptureSource == MuxAdc)
                CaptureAdcSignal();
            else
                DrainInput();
        }

        // A trigger starts the input over at this entry: earlier entries are dropped, and a
        // capture in progress starts again from here.
        private void PushInput(Queue<int> fifo, bool trigger, params int[] entry)
        {
            if (trigger)
            {
                fifo.Clear();
                if (m_Capturing && fifo == SourceFifo())
                    m_CapturedWords = 0;
            }
            if (fifo == m_IqFifo && fifo.Count / 2 >= SimulationFifoSize)
            {
                fifo.Dequeue();
                fifo.Dequeue();
            }
            foreach (int word in entry)
                fifo.Enqueue(word);
            DrainInput();
        }

        private Queue<int> SourceFifo()
        {
            switch (m_CaptureSource)
            {
                case MuxSimIq:
                case MuxRtsa:
                    return m_IqFifo;
                case MuxSimAdc:
                    return m_AdcFifo;
            }
            return null;
        }

        private void DrainInput()
        {
            Queue<int> fifo = SourceFifo();
            while (m_Capturing && fifo != null && fifo.Count > 0)
                CaptureWord(fifo.Dequeue());
        }

        // The ADC's data lines k = 0..6 sit in bits 18+2k of each word. Inside the good tap window
        // each line toggles cleanly between 0 and 3 (in phase); elsewhere the lines read 0.
        private void CaptureAdcSignal()
        {
            if (!m_AdcPathEnabled)
                return;
            int tap = Get(RxAddr.AdcDataDelayTaps);
            bool clean = tap >= GoodTapFirst && tap <= GoodTapLast;
            for (long word = 0; m_Capturing; word++)
                CaptureWord(clean && word % 2 == 1 ? unchecked((int)0xFFFC0000) : 0);
        }

        private void CaptureWord(int value)
        {
            long offset = m_CaptureOffset + 4 * m_CapturedWords;
            if (offset + 4 > m_CaptureMemorySize)
            {
                m_Capturing = false;
                return;
            }
            Marshal.WriteInt32(m_CaptureMemory, (int)offset, value);
            if (++m_CapturedWords % 2 == 0)
                m_SamplesToReady--;
            CheckSamplesReady();
            if (m_CapturedWords == 2 * m_CaptureSamples)
                CompleteCapture();
        }

        private void CheckSamplesReady()
        {
            if (m_ThresholdArmed && m_SamplesToReady <= 0)
            {
                m_ThresholdArmed = false;
                SetStatus(ReceiverEvents.SamplesReady);
            }
        }

        // The RTSA plotter path puts what it captured into the detector RAM too, which holds
        // 0x1000 bytes for each of the five detectors.
        private void CompleteCapture()
        {
            m_Capturing = false;
            if (m_CaptureSource == MuxRtsa)
            {
                for (long word = 0; word < m_CapturedWords && word < 5 * 1024; word++)
                    m_Registers[RxAddr.DetectorRamAddr + (uint)(4 * word)] = Marshal.ReadInt32(m_CaptureMemory, (int)(m_CaptureOffset + 4 * word));
            }
            SetStatus(ReceiverEvents.MeasDone);
        }
    }
}
