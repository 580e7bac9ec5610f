/*
 * Wraps event-handler delegates in MarshalByRefObject instances so that a handler travels as a
 * reference. PhysicsResultShim picks PhysicsResultShim1 or PhysicsResultShim2 by delegate type.
 * Each Create in PhysicsResultShim1 stores the target in a new instance and returns a delegate
 * bound to that instance's forwarding method, which calls the target with the same arguments. The
 * protected helpers keep per-index output arrays in a caller-owned dictionary and reallocate an
 * array when the requested length no longer fits.
 */
using System;

namespace Agilent.Physics  
{
	/// <summary>
	/// Shims for events. We can't directly marshal events because events aren't inheritable through
	/// proxies. Instead we auto-generate classes for each type of event we need to marshal.
	/// </summary>
	public class PhysicsResultShim : MarshalByRefObject
	{
		/// <summary>
		/// The overload is chosen at compile time from the argument's delegate type; the returned
		/// delegate points at a shim rather than at target.
		/// </summary>
		public static BaseCompleteEventHandler Create(BaseCompleteEventHandler target)
		{
			return PhysicsResultShim1.Create(target);
		}
		
		public static WaitForTriggerEventHandler Create(WaitForTriggerEventHandler target)
		{
			return PhysicsResultShim1.Create(target);
		}

		public static EventHandler Create(EventHandler target)
		{
			return PhysicsResultShim1.Create(target);
		}

		public static WaitingToArmTriggerEventHandler Create(WaitingToArmTriggerEventHandler target)
		{
			return PhysicsResultShim2.Create(target);
		}

		public static AbortCompleteEventHandler Create(AbortCompleteEventHandler target)
		{
			return PhysicsResultShim2.Create(target);
		}
	}

	/// <summary>
	/// Interface implementation instance 1.
	/// </summary>
	public class PhysicsResultShim1 : MarshalByRefObject
	{
		private BaseCompleteEventHandler m_CompleteBaseEventHandler;
		private WaitForTriggerEventHandler m_WaitForTriggerEvent;
		private EventHandler m_EventHandler;

		protected PhysicsResultShim1()
		{
		}

		/// <summary>
		/// Each private constructor fills only the field for its own delegate type and leaves the
		/// other two null, so one instance serves exactly one handler.
		/// </summary>
		private PhysicsResultShim1(EventHandler eventHandler)
		{
			m_EventHandler += eventHandler;
		}

		private PhysicsResultShim1(BaseCompleteEventHandler eventHandler)
		{
			m_CompleteBaseEventHandler	+= eventHandler;
		}

		private PhysicsResultShim1(WaitForTriggerEventHandler handler)
		{
			m_WaitForTriggerEvent		+= handler;
		}

		/// <summary>
		/// The returned delegate's target is the new shim, so invoking it runs EventHandlerShim,
		/// which then calls the stored handler.
		/// </summary>
		public static EventHandler Create(EventHandler target)
		{
			return new EventHandler(new PhysicsResultShim1(target).EventHandlerShim);
		}

		public static BaseCompleteEventHandler Create(BaseCompleteEventHandler target)
		{
			return new BaseCompleteEventHandler(new PhysicsResultShim1(target).EventHandlerShim);
		}

		public static WaitForTriggerEventHandler Create(WaitForTriggerEventHandler target)
		{
			return new WaitForTriggerEventHandler(new PhysicsResultShim1(target).WaitForTriggerEventShim);
		}

		/// <summary>
		/// There are two EventHandlerShim overloads; the delegate construction in Create binds
		/// whichever one best fits the delegate's signature.
		/// </summary>
		public void EventHandlerShim(Object sender, Object args)
		{			
			m_CompleteBaseEventHandler(sender, args);
		}

		public void EventHandlerShim(Object sender, EventArgs args)
		{			
			m_EventHandler(sender, args);
		}

		public void WaitForTriggerEventShim(Object sender, Object outputs)
		{			
			m_WaitForTriggerEvent(sender, outputs);
		}

		/// <summary>
		/// The buffer only grows: a new zeroed array replaces the entry when the index is missing
		/// or its array is shorter than length, and the old contents are not copied. With 1024
		/// stored, asking for 512 keeps the 1024 array, while asking for 2048 replaces it.
		/// </summary>
		protected void AllocateOutputBufferDoubleIfNeeded(System.Collections.Generic.Dictionary<int, Double[]> outputBuffers, int length, int index)
		{
			lock(m_lockBuffer)
			{
				if (outputBuffers.ContainsKey(index) == false)
				{
					outputBuffers.Add(index, new double[length]);
				}
				else if (outputBuffers[index].Length < length)
				{
					outputBuffers.Remove(index);
					outputBuffers.Add(index, new double[length]);
				}
			}
		}

		protected void AllocateOutputBufferFloatIfNeeded(System.Collections.Generic.Dictionary<int, Single[]> outputBuffers, int length, int index)
		{
			lock(m_lockBuffer)
			{
				if (outputBuffers.ContainsKey(index) == false)
				{
					outputBuffers.Add(index, new Single[length]);
				}
				else if (outputBuffers[index].Length < length)
				{
					outputBuffers.Remove(index);
					outputBuffers.Add(index, new Single[length]);
				}
			}
		}

		/// <summary>
		/// Here any length mismatch reallocates, so the entry always ends exactly length long: with
		/// 1024 stored, asking for 512 gives a new 512-element array.
		/// </summary>
		protected void AllocateSweptOutputBufferDoubleIfNeeded(System.Collections.Generic.Dictionary<int, Double[]> outputBuffers, int length, int index)
		{
			// Swept measurements may not change lengths. This can result in incorrect data in subsequent sweeps.
			if (outputBuffers.ContainsKey(index) == false)
			{
				outputBuffers.Add(index, new double[length]);
			}
			else if (outputBuffers[index].Length != length)
			{
				outputBuffers.Remove(index);
				outputBuffers.Add(index, new double[length]);
			}
		}

		protected void AllocateSweptOutputBufferFloatIfNeeded(System.Collections.Generic.Dictionary<int, Single[]> outputBuffers, int length, int index)
		{
			// Swept measurements may not change lengths. This can result in incorrect data in subsequent sweeps.
			if (outputBuffers.ContainsKey(index) == false)
			{
				outputBuffers.Add(index, new Single[length]);
			}
			else if (outputBuffers[index].Length != length)
			{
				outputBuffers.Remove(index);
				outputBuffers.Add(index, new Single[length]);
			}
		}

		/// <summary>
		/// The lock is static, so the two non-swept helpers serialize across every instance rather
		/// than per object.
		/// </summary>
		protected static object m_lockBuffer = new object();
	}
}
