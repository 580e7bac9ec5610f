// Stand-in for the "DIF1:" device driver and the receiver FPGA behind it (the driver wrapper
// PortLocal opens): a simulated FPGA holding a register file over the RxAddr space and the
// capture memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Keysight.Explorer.DigitalIF
{
    public class DriverWrapper : IDisposable
    {
        private readonly object m_Lock = new object();
        private readonly Dictionary<uint, int> m_Registers = new Dictionary<uint, int>();
        private IntPtr m_CaptureMemory = IntPtr.Zero;
        private uint m_CaptureMemorySize;
        private bool m_Open;

        public DriverWrapper()
        {
        }

        public bool Open(string deviceName)
        {
            lock (m_Lock)
            {
                m_Open = deviceName != null && deviceName.EndsWith(":");
                return m_Open;
            }
        }

        public void Close()
        {
            lock (m_Lock)
            {
                m_Open = false;
            }
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                m_Open = false;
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

        public void EnableAdcPath(bool enable)
        {
        }

        public void InitMainsailBus()
        {
        }

        public int ReadRegister(uint address)
        {
            lock (m_Lock)
            {
                int value;
                m_Registers.TryGetValue(address, out value);
                return value;
            }
        }

        public void WriteRegister(uint address, int data)
        {
            lock (m_Lock)
            {
                m_Registers[address] = data;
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
    }
}
