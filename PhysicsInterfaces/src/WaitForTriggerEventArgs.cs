/*
 * Event arguments carrying one settable flag, WaitForTriggerState. The parameterless constructor
 * sets it to false, and the other constructor takes it directly.
 */
using System;

/// <summary>
/// Summary description for WaitForTriggerEventArgs.
/// </summary>
public class WaitForTriggerEventArgs : System.EventArgs
{
	private bool m_WaitForTriggerState;

	public WaitForTriggerEventArgs()
	{
		m_WaitForTriggerState = false;
	}
	public WaitForTriggerEventArgs(bool waitForTriggerState)
	{
		m_WaitForTriggerState = waitForTriggerState;
	}

	public bool WaitForTriggerState
	{
		get { return m_WaitForTriggerState; }
		set { m_WaitForTriggerState = value; }
	}
}
