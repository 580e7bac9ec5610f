using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Agilent.Physics
{
	public abstract class PhysicsRequest
		: IPhysicsRequest
	{
		protected IPhysicsParameters m_Parameters;
		protected Version m_serverVersion;
		protected Version m_clientVersion;

		/// <summary>
		/// The lock is static, so it is shared by every PhysicsRequest instance of every subclass,
		/// and abort and process work is serialised across all requests.
		/// </summary>
		protected static readonly object m_ProcessLock = new object();

		/// <summary>
		/// The accessors are empty, so subscribing does nothing and the event is never raised from
		/// this class.
		/// </summary>
		public event BaseCompleteEventHandler BaseComplete
		{
			add{}
			remove{}
		}

		public event AbortCompleteEventHandler AbortComplete
		{
			add {}
			remove{}
		}
		public PhysicsRequest()
		{
		
		}

		#region IPhysicsRequest Members

		public IPhysicsParameters PhysicsParameters
		{
			get
			{
				return m_Parameters;
			}
		}

		public Version ClientVersion
		{
			get
			{
				return m_clientVersion;
			}
		}

		public Version ServerVersion
		{
			get
			{
				return m_serverVersion;
			}
		}

		/// <summary>
		/// With no parameters object, the getter returns Guid.Empty and the setter drops the value.
		/// </summary>
		public System.Guid RequestID
		{
			get
			{
				Guid id = Guid.Empty;
				if(m_Parameters != null && m_Parameters != null)
				{
					id = m_Parameters.RequestID;
				}
				return id;

			}
			set
			{

				if(m_Parameters != null && m_Parameters != null)
				{
					m_Parameters.RequestID = value;
				}
			}
		}

		/// <summary>
		/// The parameterless overload is the same as Process(false).
		/// </summary>
		public virtual void Process()
		{
			Process(false);
		}

        public virtual void Process(bool ASAP)
        {
            
        }

		public virtual void Abort()
		{
			lock(m_ProcessLock)
			{
			}
		}

        public virtual object GetRequestInterface(Type interfaceType)
		{
		    return null;
		}

		public virtual void ParsePropertyFromString(string name, string val)
		{

		}

		public virtual void ChangeParameters()
		{

		}

		public virtual EventArgs PreviewSettings()
		{
			return null;
		}

		/// <summary>
		/// A null filename is ignored. FileMode.Create truncates an existing file. The content is
		/// ToString(), so a subclass must override ToString to emit name=value lines that Recall
		/// can read back.
		/// </summary>
		public void Save(string filename)
		{
			if(filename != null)
			{
				// If WriteLine throws, the using declaration still closes the writer and the file.
				using TextWriter tw = new StreamWriter(new FileStream(filename,FileMode.Create));
				tw.WriteLine(this.ToString());
				tw.Close();
			}
		}

		public void Recall(string filename)
		{
			// A missing file throws before any property is changed.
			if(File.Exists(filename) == false)
				throw new System.Exception(string.Format("{0} does not exist",filename));

			using StreamReader reader = File.OpenText(filename);
			string line;
			while((line = reader.ReadLine()) != null)
			{
				// Match Expression for Name=value (regardless of case).
				Regex propExp = new Regex("(?<name>.+)=(?<value>.*)",RegexOptions.IgnoreCase);
				Match propMatch = propExp.Match(line);

				if(propMatch.Success == true)
				{
					string name = propMatch.Result("${name}");
					string val = propMatch.Result("${value}");
					// Names and values are passed through exactly as read, with no trimming, so
					// spaces around '=' stay in both.
					ParsePropertyFromString(name,val);
				}			
				
			}
			// If parsing throws, the using declaration still closes the reader.
			reader.Close();


		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			
		}

		#endregion


        /// the reason this signature is different from the rest is
        /// that it is easier to match the same signature as the one in the 
        /// DataRead class and hooking it up to a VB style C++ wrapper
        public double[] DataRead(int channel, int offset, int length, Guid resourceHandle)
        {
            return null;
        }
        public float[] DataReadFloat(int channel, int offset, int length, Guid resourceHandle)
        {
            return null;
        }

        public int DataReadLength()
        {
            return 0;
        }
	}
}
