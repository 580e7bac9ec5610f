using System;
using System.Collections.Generic;

namespace Agilent.SAPhysics.DataMarshalling
{
    /// <summary>
    /// Holds an ordered list of client buffers addressed by index; the DataConsumed event is kept
    /// here but not raised in this class.
    /// </summary>
    public class DataMarshallingObject : IDataMarshallingObject
    {
        /// <summary>
        /// List of Clientside Buffers
        /// </summary>
        private List<ClientSideBuffer> m_ClientBuffers = new List<ClientSideBuffer>();

        private event DataConsumedEventHandler m_DataConsumedEvent;

        /// <summary>
        /// Getter/Setter for buffer list
        /// </summary>
        public List<ClientSideBuffer> ClientBuffers
        {
            // Returns the live list, so callers can change it directly; assignments are ignored.
            get { return m_ClientBuffers; }
            set { }
        }

        /// <summary>
        /// Add one clientside buffer to Clientbuffers of DataMarshallingObject.
        /// </summary>
        /// <param name="clientBuffer">ClientSideBuffer Object</param>
        /// <returns>true/false wether sucessful</returns>
        public bool AddBuffer(ClientSideBuffer clientBuffer)
        {
            bool status = false;
            try
            {
                // Null and duplicate buffers are accepted; any failure is rethrown with the
                // original exception text and returns nothing.
                m_ClientBuffers.Add(clientBuffer);
                status = true;
            }

            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            return status;
        }

        /// <summary>
        /// Remove one clientside buffer form Clientbuffers of DataMarshallingObject.
        /// </summary>
        /// <param name="whichOne">index of the buffer in the list</param>
        /// <returns>true/false wether sucessful</returns>
        public bool RemoveBuffer(int whichOne)
        {
            bool status = false;

            try
            {
                // Indexes above the removed one shift down by one, so callers holding indexes must
                // adjust them.
                m_ClientBuffers.RemoveAt(whichOne);
                status = true;
            }
            catch (Exception e)
            {
                // An out-of-range index ends up here and is rethrown as a plain Exception carrying
                // the original text, never returning false.
                throw new Exception(e.ToString());
            }

            return status;
        }

        /// <summary>
        /// Clears all buffers added to DataMarshallingObject.
        /// </summary>
        public void ClearBuffers()
        {
            // Removes every buffer; GetBuffer after this throws for any index.
            m_ClientBuffers.Clear();
        }

        /// <summary>
        /// Returns a single clientSideBuffer from the DataMarshallingObject buffers
        /// </summary>
        /// <param name="whichOne">index into list. zero initial</param>
        /// <returns>a ClientSideBuffer Object or null</returns>
        public ClientSideBuffer GetBuffer(int whichOne)
        {
            ClientSideBuffer clientSideBuffer = null;

            try
            {
                // An out-of-range index throws rather than returning null; null comes back only if
                // a null buffer was added.
                clientSideBuffer = m_ClientBuffers[whichOne];
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return clientSideBuffer;
        }

        // =====================
        // Events follow
        // =====================
        public event DataConsumedEventHandler DataConsumed
        {
            add
            {
                // Add and remove lock on this so subscribers can attach from different threads.
                lock (this)
                {
                    m_DataConsumedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_DataConsumedEvent -= value;
                }
            }
        }

    };
}
