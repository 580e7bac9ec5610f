/*
 * Describes one destination for acquired data: an untyped client buffer plus a length, offsets, a
 * channel, a detector and a capture id. Values are stored as given with no range checks, and every
 * property can be reassigned after construction.
 */
using System;

namespace Agilent.SAPhysics.DataMarshalling
{
    /// <summary>
    /// Represents a buffer into which
    /// tabular data acquired from an Agilent signal analyzer or other device is to be placed
    /// when requested by the client.
    /// </summary>
    public class ClientSideBuffer
    {
        /// <summary>
        /// Typed as object, so any array or container fits; ToString reports its runtime type.
        /// </summary>
        private object m_ClientBuffer;
        private long m_DataLength;
        private long m_DataOffset;
        private long m_ClientBufferOffset;
        /// <summary>
        /// These zero initializers are always overwritten, because the only constructor assigns
        /// both fields.
        /// </summary>
        private int m_Channel = 0;
        private int m_Detector = 0;
        private Guid m_CaptureID;

        #region Constructors
        /// <summary>
        /// Negative or overlapping offsets are accepted unchanged.
        /// </summary>
        public ClientSideBuffer(object clientBuffer, long dataLength, long dataOffset,
            long clientBufferOffset, int channel,
            int detector, Guid captureID)
        {
            m_ClientBuffer = clientBuffer;
            m_DataLength = dataLength;
            m_DataOffset = dataOffset;
            m_ClientBufferOffset = clientBufferOffset;
            m_Channel = channel;
            m_Detector = detector;
            m_CaptureID = captureID;
        }
        #endregion

        public object ClientBuffer
        {
            get { return m_ClientBuffer; }
            set { m_ClientBuffer = value; }
        }

        public long DataLength
        {
            get { return m_DataLength; }
            set { m_DataLength = value; }
        }

        public long DataOffset
        {
            get { return m_DataOffset; }
            set { m_DataOffset = value; }
        }

        public long ClientBufferOffset
        {
            get { return m_ClientBufferOffset; }
            set { m_ClientBufferOffset = value; }
        }

        public int Channel
        {
            get { return m_Channel; }
            set { m_Channel = value; }
        }

        public int Detector
        {
            get { return m_Detector; }
            set { m_Detector = value; }
        }

        public Guid CaptureID
        {
            get { return m_CaptureID; }
            set { m_CaptureID = value; }
        }

        public virtual object Clone()
        {
            // Copies the fields into a new instance, but both copies share the same client buffer
            // object, so writes through either one land in a single buffer.
            return new ClientSideBuffer(m_ClientBuffer, m_DataLength, m_DataOffset,
                m_ClientBufferOffset, m_Channel, m_Detector, m_CaptureID);
        }

        /// <summary>
        /// Summary description for ToString.
        /// </summary>
        public override string ToString()
        {
            // With no client buffer the result is an empty string. Otherwise Channel and Detector
            // are printed under the labels FeldsparChannel and SweptDetector.
            if (m_ClientBuffer != null)
                return "ClientSideBuffer: DataFormat = " + m_ClientBuffer.GetType() +
                    ", DataLength = " + m_DataLength +
                    ", DataOffset = " + m_DataOffset +
                    ", ClientBufferOffset = " + m_ClientBufferOffset +
                    ", FeldsparChannel = " + m_Channel +
                    ", SweptDetector = " + m_Detector +
                    ", CaptureID = " + m_CaptureID;
            else
                return "";
        }
    };
}
