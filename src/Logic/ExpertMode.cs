/*
 * Tracks whether expert mode is on and lets it be unlocked with a challenge and response. The
 * constructor turns it on in one of two ways: a command-line flag, which also resets the saved
 * login count to zero, or by using up one saved login, which is decremented and saved.
 * ActivateByKey issues a challenge that a later CheckKey call compares against. A matching key
 * stores a new login count taken from its upper bits, enables the mode and raises
 * ExpertModeUpdated.
 */
using System;

namespace BusLink2.Logic
{
    public class ExpertMode
    {
        /// <summary>
        /// Month times year at construction, so the expected response differs from month to month.
        /// </summary>
        private readonly int XOR_VALUE;
        private readonly int KEY_PART_MASK;
        private readonly int ENABLE_COUNT_SHIFT;
        private bool _isEnabled;
        private Random r;
        private int _randomValue;
        /// <summary>
        /// Set only by a matching key, so GetLogins returns 0 until then.
        /// </summary>
        private int _numberOfTimesExpertIsEnabled;

        public event Action ExpertModeUpdated;

        public ExpertMode()
        {
            XOR_VALUE = DateTime.Now.Month * DateTime.Now.Year;
            KEY_PART_MASK = 0x0fff;
            ENABLE_COUNT_SHIFT = 12;
            r = new Random();

            if (CommandLineArgs.ExpertEnabled)
            {
                Properties.Settings.Default.Logins = 0;
                Properties.Settings.Default.Save();

                _isEnabled = true; ;
            }
            else
            {
                var logins = Properties.Settings.Default.Logins;

                if (logins > 0)
                {
                    logins--;
                    Properties.Settings.Default.Logins = logins;
                    Properties.Settings.Default.Save();

                    _isEnabled = true;
                }
            }
        }

        public bool IsEnabled()
        {
            return _isEnabled;
        }

        public int GetLogins()
        {
            return _numberOfTimesExpertIsEnabled;
        }

        public int ActivateByKey()
        {
            // Challenge is 1000 to 9999 and stays 0 until this is called.
            _randomValue = r.Next(1000, 10000);
            return _randomValue;
        }

        public void CheckKey(int keyValue)
        {
            // Only the low 12 bits are compared. For example, key 0x5ABC gives response 0xABC and,
            // if it matches, 5 logins.
            var keyPart = keyValue & KEY_PART_MASK;

            if (((_randomValue ^ XOR_VALUE) & KEY_PART_MASK) == keyPart)
            {
                setNumberOfTimesExpertIsEnabled(keyValue);
                raiseExpertModeUpdated();
            }
        }

        private void setNumberOfTimesExpertIsEnabled(int keyValue)
        {
            // 0x5ABC >> 12 = 5. Saved so that the next five starts each use one in the
            // constructor.
            _numberOfTimesExpertIsEnabled = keyValue >> ENABLE_COUNT_SHIFT;
            Properties.Settings.Default.Logins = _numberOfTimesExpertIsEnabled;
            Properties.Settings.Default.Save();
            _isEnabled = true;
        }

        private void raiseExpertModeUpdated()
        {
            if (ExpertModeUpdated != null)
            {
                ExpertModeUpdated();
            }
        }
    }
}
