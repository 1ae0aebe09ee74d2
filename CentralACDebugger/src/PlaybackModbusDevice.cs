/*
 * Overrides GetFrame only to return the inherited result, which is null.
 */
namespace CentralACDebugger
{
    public class PlaybackModbusDevice : PlaybackDeviceBase
    {
        public override byte[] GetFrame()
        {
            return base.GetFrame();
        }
    }
}
