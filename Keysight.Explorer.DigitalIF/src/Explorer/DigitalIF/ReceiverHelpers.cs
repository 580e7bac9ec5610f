/*
 * Provides receiver helpers: a stream extension that writes an int array as raw binary, an
 * event-argument type carrying receiver event flags, and a logger that records register reads and
 * writes to a text file. The logger collapses runs of simulation-data writes into one count
 * summary instead of logging each write.
 */
using System;
using System.IO;

namespace Keysight.Explorer.DigitalIF
{
    public static class StreamExtensions
    {
        public static void WriteBinary(this Stream stream, int[] data)
        {
            // Disposing the BinaryWriter also closes the stream passed in, so the caller cannot
            // use it afterwards; each int is written as four little-endian bytes.
            using (var writer = new BinaryWriter(stream))
            {
                foreach (var val in data)
                {
                    writer.Write(val);
                }
                writer.Flush();
            }
        }
    }

    /// <summary>
    /// Event arguments for the Receiver
    /// </summary>
    public class ReceiverEventArgs : EventArgs
    {
        public ReceiverEvents EventFlags;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventFlags">a bit mask for event triggers</param>
        public ReceiverEventArgs(ReceiverEvents eventFlags)
        {
            EventFlags = eventFlags;
        }
    }

    class RegisterAccessLogger
    {
        private bool m_InWriteToSimData;
        private bool m_IsEnabled;
        private int m_IDataCount, m_QDataCount, m_IQStrobesCount, m_AdcDataCount;
        /// <summary>
        /// Created on first use by the LogStream property.
        /// </summary>
        private StreamWriter m_LogStream;

        private StreamWriter LogStream
        {
            get
            {
                if (m_LogStream == null)
                {
                    m_LogStream = File.CreateText(@"\My Documents\reg_access_log.txt");
                    // AutoFlush makes each entry reach the file as soon as it is written.
                    m_LogStream.AutoFlush = true;
                }
                return m_LogStream;
            }
        }

        public RegisterAccessLogger(bool enabled)
        {
            m_IsEnabled = enabled;
            m_InWriteToSimData = false;
        }

        public void LogRegisterWrite(uint address, int data)
        {
            if (!m_IsEnabled)
            {
                return;
            }

            // Writes to the four simulation-data addresses are only counted; a write to any other
            // address is logged individually.
            var isSimData = true;
            switch (address)
            {
                case RxAddr.SimIData: ++m_IDataCount; break;
                case RxAddr.SimQData: ++m_QDataCount; break;
                case RxAddr.SimDataStrobe: ++m_IQStrobesCount; break;
                case RxAddr.SimAdcData: ++m_AdcDataCount; break;
                default:
                    isSimData = false;
                    break;
            }

            // A summary is written when a normal write ends a run of simulation writes, or when
            // the ADC or strobe count reaches 4096, and the current write is already included in
            // the counts. For example, two SimIData writes followed by a normal write log "I: 2"
            // and then the normal write.
            if ((m_InWriteToSimData && !isSimData) || (Math.Max(m_AdcDataCount, m_IQStrobesCount) >= 4096))
            {
                LogStream.Write(String.Format("Sim data: I: {0}, Q: {1}, I/Q strobes: {2}, ADC: {3}\n", 
                    new object[] { m_IDataCount, m_QDataCount, m_IQStrobesCount, m_AdcDataCount }));
                m_IDataCount = 0;
                m_QDataCount = 0;
                m_IQStrobesCount = 0;
                m_AdcDataCount = 0;
                m_InWriteToSimData = false;
            }
            // After a summary forced by the 4096 limit, the flag is set again, so counting
            // continues as a new run.
            if (!m_InWriteToSimData)
            {
                if (isSimData)
                {
                    m_InWriteToSimData = true;
                }
            }
            if (!isSimData)
            {
                LogStream.Write(String.Format("Write: 0x{0:X8} <- 0x{1:X8}\n", address, data));
            }
        }

        public void LogRegisterRead(uint address, int data)
        {
            // Reads are logged individually even during a run of simulation writes, and they do
            // not end the run.
            if (m_IsEnabled)
            {
                LogStream.Write(String.Format("Read: 0x{0:X8} -> 0x{1:X8}\n", address, data));
            }
        }
    }
}
