/*
 * Declares the callback signature for ZKDevice attendance log events.
 */
namespace dalveRa.ZKSDK
{
    public delegate void ZKAttLogEventHandler(ZKDevice sender, AttLogEventArgs e);
}
