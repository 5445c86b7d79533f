using System;

namespace dalveRa.ZKSDK
{
    /// <summary>
    /// Event data for ZKAttLogEventHandler. Nothing raises the event yet, so it carries no fields.
    /// </summary>
    public class AttLogEventArgs : EventArgs
    {
    }
}
