/*
 * Creates request objects by name through reflection. ConstructRequest turns a request-type string
 * into a class name and picks an assembly: the one the static constructor loads once for
 * "IQPairs", or else the assembly running this code. ConstructRequestType then finds the class,
 * and its single public parameterless constructor is invoked. The string constructor splits
 * "host:port" and uses port 3574 when no port is given.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Runtime;

namespace Agilent.Physics
{
	public class PhysicsRequestFactory
	{
		const int	m_defaultPort = 3574;
		private System.Version m_serverVersion;
		private static Assembly m_Assembly;

		public PhysicsRequestFactory(string hostnameAndPort)
		{
			if (hostnameAndPort == null)
			{
				throw new ArgumentNullException();
			}
          
		

			string hostname;
			int    port;
			// Only the first two pieces are read, so "box:5025:9" gives port 5025; text with no
			// colon is taken whole as the host name.
			string[] strInfo = hostnameAndPort.Split(new Char [] {':' });
			hostname = strInfo[0];

			try
			{
				if (strInfo.Length > 1)
				{
					// "abc" raises FormatException and "9999999999" raises OverflowException; both
					// are rethrown as ArgumentException.
					port = Int32.Parse(strInfo[1]);
				}
				else
				{
					// use Default Port 3574 only when ":port" is not specified
					port = m_defaultPort;
				}
			}
			catch (System.FormatException)
			{
				throw new ArgumentException("'hostnameAndPort' parameter 'Port' component not a valid integer numeric");
			}
			catch (System.OverflowException)
			{
				throw new ArgumentException("'hostnameAndPort' parameter 'Port' component overflow");
			}

			BuildPhysicsRequest(hostname, port);
		}

		public PhysicsRequestFactory(string hostName, int port)
		{
			BuildPhysicsRequest(hostName, port);
		}

		public PhysicsRequestFactory(IPhysicsServer server)
		{
		}

		/// <summary>
		/// Runs once, before the type is first used; if the load throws, the type fails to
		/// initialize and every later use of it fails too.
		/// </summary>
		static PhysicsRequestFactory()
		{
			m_Assembly = Assembly.Load("Agilent.IxbeTro.Hardware, Version=1.0.0.1, Culture=neutral, PublicKeyToken=b79ed393817f8696"); 
		}

		public System.Version ServerVersion
		{
			get
			{
				return this.m_serverVersion;
			}
		}

		private void BuildPhysicsRequest(string hostname, int port)	
		{
		}	

		public IPhysicsRequest ConstructRequest(string requestType)
		{
			StringBuilder str = new StringBuilder();
			str.Append("Agilent.SAPhysics.");
			str.Append(requestType);
			str.Append(".");
			str.Append(requestType);
			str.Append("Request");
			String className = str.ToString();
			Assembly assembly;
			if (requestType == "IQPairs")
			{
				assembly = m_Assembly;
			}
			else
			{
				assembly = Assembly.GetExecutingAssembly();
			}

			Type expressionType = ConstructRequestType(assembly, className);
			ConstructorInfo[] constructorInfo = expressionType.GetConstructors();
			// Trace.Assert only reports a failure and does not stop; with no public constructor
			// the next line throws IndexOutOfRangeException.
			System.Diagnostics.Trace.Assert(constructorInfo.Length == 1, "There is only one constructors allowed in the Expression " + expressionType);
			ConstructorInfo expressionConstructor = constructorInfo[0];
			expressionConstructor.GetParameters();

			// The empty argument array means the constructor must take no parameters, and the cast
			// throws if the class does not implement IPhysicsRequest.
			Object[] args = new Object[0];
			return (IPhysicsRequest)expressionConstructor.Invoke(args);
		}

		public IPhysicsRequest ConstructAlignment(string alignmentType)
		{
			return null;
		}

		/// <summary>
		/// Returns the first class whose namespace-qualified ToString equals className; if none
		/// matches it throws a plain Exception carrying the class name.
		/// </summary>
		protected Type ConstructRequestType(Assembly expressionAssembly, String className)
		{
			Type[] types = expressionAssembly.GetTypes();
			bool found = false;
			Type expressionType = null;

			foreach(Type testType in types)
			{
				if(testType.IsClass && testType.ToString().Equals(className))
				{
					found = true;
					expressionType = testType;
					break;
				}
			}
			if(!found)
				throw new Exception(className);
			return expressionType;
		}
	}
}
