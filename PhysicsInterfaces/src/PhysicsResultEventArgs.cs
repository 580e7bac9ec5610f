/*
 * Event arguments carrying an array of PhysicsInformation results and a request ID, filled through
 * setter methods after construction. They start as an empty array and Guid.Empty; setInformation
 * accepts null and stores the caller's own array.
 */
using System;
using Agilent.Physics;

public class PhysicsResultEventArgs : EventArgs
{
    private PhysicsInformation[] m_resultInformation;
    private Guid m_RequestID;

    public PhysicsResultEventArgs()
    {
        m_resultInformation = new PhysicsInformation[0];
        m_RequestID = Guid.Empty;
    }


    public PhysicsInformation[] ResultInformation
    {
        get
        {
            return m_resultInformation;
        }
    }

    public void setInformation(PhysicsInformation[] info)
    {
        m_resultInformation = info;
    }

    public Guid RequestID
    {
        get
        {
            return m_RequestID;
        }
    }

    public void SetRequestID(Guid arg)
    {
        m_RequestID = arg;
    }
}
