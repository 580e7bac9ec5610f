namespace Keysight.Explorer.DigitalIF
{
    /// <summary>
    /// The event delegate function for receiving events
    /// </summary>
    /// <param name="sender">The  object sending the event</param>
    /// <param name="eventFlags">The flags describing the event type</param>
    public delegate void PortEventDelegate(object sender, PortEventArgs eventFlags);
}
