/*
 * A PlaybackDeviceBase whose GetFrame returns the base frame unchanged.
 */
namespace CentralACDebugger
{
    public class PlaybackCANDevice : PlaybackDeviceBase
    {
        public override byte[] GetFrame()
        {
            return base.GetFrame();
        }
    }
}
