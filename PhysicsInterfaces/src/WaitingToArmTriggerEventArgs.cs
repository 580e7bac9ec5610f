/*
 * Event arguments with one read-write flag, WaitingToArmTriggerState. The parameterless
 * constructor leaves it false, the other sets it from its argument, and it can change after
 * construction.
 */
using System;

/// <summary>
/// Summary description for WaitingToArmTriggerEventArgs.
/// </summary>
public class WaitingToArmTriggerEventArgs : System.EventArgs
{
	private bool m_WaitingToArmTriggerState;

	public WaitingToArmTriggerEventArgs()
	{
		m_WaitingToArmTriggerState = false;
	}
	public WaitingToArmTriggerEventArgs(bool waitingToArmTriggerState)
	{
		m_WaitingToArmTriggerState = waitingToArmTriggerState;
	}

	public bool WaitingToArmTriggerState
	{
		get { return m_WaitingToArmTriggerState; }
		set { m_WaitingToArmTriggerState = value; }
	}
}
