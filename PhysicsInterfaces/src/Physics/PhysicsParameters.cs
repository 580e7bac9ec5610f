/*
 * Base parameter set for a physics request. Each instance gets a fresh Guid and guards its abort
 * flag with a lock on itself, and it hands that Guid to an abort handler. Recall reloads
 * properties from a name=value text file by passing each line to the overridable
 * ParsePropertyFromString.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Agilent.Physics
{

    public class PhysicsParameters : IPhysicsParameters
    {
        private Guid m_Guid;
        private IPhysicsAbortHandler m_AbortHandler;
        private Version m_ClientVersion;

        public PhysicsParameters()
        {
            // RequestID starts as Guid.Empty and ClientName as an empty string.
            m_Guid = Guid.NewGuid();
            m_ClientVersion = null;
            m_RequestID = Guid.Empty;
            m_ClientName = String.Empty;
        }

        public IVersion ClientVersion
        {
            // Always returns null.
            get { return null; }
        }

        public Guid Guid
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }

        private bool m_AbortRequested;
        public bool AbortRequested
        {
            get
            {
                bool aborted;
                // Reads and writes lock on this instance, the same lock SetAbortHandler takes, so
                // the flag it checks cannot change partway through that call.
                lock (this)
                    aborted = m_AbortRequested;
                return aborted;
            }
            set
            {
                lock (this)
                    m_AbortRequested = value;
            }
        }

        private int m_CurrentIndex;
        public int CurrentIndex
        {
            get { return m_CurrentIndex; }
            set { m_CurrentIndex = value; }
        }

        private int m_TotalCount;
        public int TotalCount
        {
            get { return m_TotalCount; }
            set { m_TotalCount = value; }
        }

        private Guid m_RequestID;
        public Guid RequestID
        {
            get { return m_RequestID; }
            set { m_RequestID = value; }
        }

        private string m_ClientName;
        public string ClientName
        {
            get { return m_ClientName; }
            set { m_ClientName = value; }
        }

        public virtual object Clone()
        {
            // This is a shallow copy: the clone keeps the same Guid and the same abort handler
            // reference.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Does nothing here, so Recall applies values only in subclasses that override it.
        /// </summary>
        public virtual void ParsePropertyFromString(string name, string val)
        {
        }

        public bool SetAbortHandler(IPhysicsAbortHandler newHandler)
        {
            bool returnVal = false;
            lock (this)
            {
                if (newHandler != null)
                {
                    m_AbortHandler = newHandler;
                    // The result is true if the handler accepts this Guid or an abort was already
                    // requested. Passing null detaches the handler, and then only the abort flag
                    // decides.
                    returnVal = newHandler.setExecutingGuid(m_Guid);
                }
                else
                {
                    m_AbortHandler = null;
                }
                returnVal = returnVal || m_AbortRequested;
            }
            return returnVal;
        }

        public void Recall(string filename)
        {
            if (!File.Exists(filename))
            {
                throw new Exception(string.Format("{0} does not exist", filename));
            }
            using StreamReader sr = File.OpenText(filename);
            String line;

            while ((line = sr.ReadLine()) != null)
            {
                // The greedy name group splits at the last '=', so "a=b=c" gives name "a=b" and
                // value "c". Lines with no '=' or with nothing on either side are skipped.
                Regex r = new Regex(@"(?<name>.+)=(?<value>.+)", RegexOptions.IgnoreCase);
                Match m = r.Match(line);
                if (m.Success == true)
                {
                    String name = m.Result("${name}");
                    String val = m.Result("${value}");
                    ParsePropertyFromString(name, val);
                }
            }
            // If ParsePropertyFromString throws, the using declaration still closes the reader.
            sr.Close();
        }
    };
}
