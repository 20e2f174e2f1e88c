/*
 * Wraps a RequestRepeater so callers can query whether its repeating request is active and stop
 * it, without holding the repeater.
 */
namespace BusLink2.Logic
{
    public class Monitor
    {
        private RequestRepeater m_repeater;

        public Monitor(RequestRepeater repeater)
        {
            m_repeater = repeater;
        }

        public bool isRunning()
        {
            return m_repeater.isRunning();
        }

        public void stop()
        {
            m_repeater.stop();
        }
    }
}
