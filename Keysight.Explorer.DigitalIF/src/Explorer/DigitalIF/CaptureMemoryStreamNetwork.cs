namespace Keysight.Explorer.DigitalIF
{
    /// <summary>
    /// Capture memory stream that reads the radio module's capture memory through the network
    /// port's data connection.
    /// </summary>
    internal class CaptureMemoryStreamNetwork : CaptureMemoryStream
    {
        private PortNetwork m_Port;

        public CaptureMemoryStreamNetwork(PortNetwork port) : base(port)
        {
            m_Port = port;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead = m_Port.ReadFromCaptureMemoryStream((int)Position, buffer, offset, count);
            Position += bytesRead;
            return bytesRead;
        }
    }
}
