/*
 * Names six event types with default values 0 to 5, covering position, EOS, running direction and
 * three setting changes.
 */
namespace BusLink2.Logic
{
    public enum EventType
    {
        POSITION,
        EOS,
        RUNNING_DIRECTION,
        AUTO_LOG_SETTING_CHANGED,
        MAGIC_FRAME_CHECKSUM_TYPE_CHANGED,
        PREVENT_POWER_MANAGEMENT_CHANGED
    }
}
