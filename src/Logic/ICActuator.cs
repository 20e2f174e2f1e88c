/*
 * Adds unit conversions to IcLeftCommon, scaling raw readings by factors held in inherited fields.
 * A zero factor returns NaN after a one-time warning, and each conversion works in both directions
 * through toNative. ActivateCfg queues a request and reduces its error code to true or false.
 */
using BusLink2.Logic.Requests;
using BusLink2.View;
using System;

namespace BusLink2.Logic
{
    public class ICActuator : IcLeftCommon
    {
        public ICActuator(ConnectedDeviceInfo info) : base(info)
        {
            // From memory layout version 3, the connect sequence also reads
            // DEFAULT_CONTROL_INPUT_FUNCTION_SELECTOR. Its setter does nothing, so the value is
            // kept only in the initialization values.
            if (MemoryLayoutVersion >= 3)
            {
                configurationParameters.Add("DEFAULT_CONTROL_INPUT_FUNCTION_SELECTOR", (value) => { });
            }
        }

        public override double ConvertTemperature(double value, bool toNative = false)
        {
            // A zero offset counts as unconfigured, just like a zero scale factor.
            if (_temperatureScaleFactor == 0 || _temperatureOffset == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            if (toNative)
            {
                value = UnitManager.getNativeTemperature(value);
                return ((value * 100.0) - _temperatureOffset) * 1023.0 / _temperatureScaleFactor;
            }
            else
            {
                // Example with scale 10230 and offset 1000: raw 512 gives 512*10230/1023 = 5120,
                // plus 1000 is 6120, divided by 100 is 61.2. That result then goes through
                // UnitManager.getTemperature.
                value = ((value * _temperatureScaleFactor / 1023.0) + _temperatureOffset) / 100.0;
                return UnitManager.getTemperature(value);
            }
        }

        public override double ConvertVoltage(double value, bool toNative = false)
        {
            if (_voltageScaleFactor == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            if (toNative)
            {
                return (UInt32)(value * 102300.0 / _voltageScaleFactor);
            }
            else
            {
                return (value * _voltageScaleFactor / 102300.0);
            }
        }

        public override double ConvertCurrent(double value, bool toNative = false)
        {
            if (_currentScaleFactor == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            if (toNative)
            {
                // Adding 0.5 before the UInt32 cast rounds to the nearest integer; ConvertVoltage
                // truncates instead.
                return (UInt32)((value * 102300.0 / _currentScaleFactor) + 0.5);
            }
            else
            {
                return value * _currentScaleFactor / 102300.0;
            }
        }

        public override ActuatorType getType()
        {
            return ActuatorType.IC;
        }

        public double ConvertControlInputCurrent(double value, bool toNative = false)
        {
            if (toNative)
            {
                // No scale factor is needed. Example: 20 gives (20 - 4) * 62.5 = 1000, and 1000
                // gives back 20.
                return (value - 4.0) * 62.5;
            }
            else
            {
                return (value / 62.5) + 4.0;
            }
        }

        public override double ConvertUsingScaleFactor(Int32 value, Int32 scaleFactor, string scaleFactorName)
        {
            if (scaleFactor == 0)
            {
                scaleFactorNotConfigured();
                return double.NaN;
            }

            // TEMP_SCALE_FACTOR and CURRENT_SCALE_FACTOR use the instance conversions, which read
            // the stored fields rather than the scaleFactor argument. Any other name scales by
            // scaleFactor / 102300 and rounds to one decimal.
            if (scaleFactorName.Equals("TEMP_SCALE_FACTOR"))
            {
                return Math.Round(ConvertTemperature(value), 1);
            }
            else if (scaleFactorName.Equals("CURRENT_SCALE_FACTOR"))
            {
                return Math.Round(ConvertCurrent(value), 1);
            }
            return Math.Round((double)value * scaleFactor / 102300.0, 1);
        }

        public override void ActivateCfg(Action<bool?> callback)
        {
            RequestQueue.enqueue(new ActivateCfgRequest((response) =>
            {
                // Only NO_ERROR gives true; every other code gives false, so this callback never
                // receives null.
                callback(response.getErrorCode() == Response.ErrorCode.NO_ERROR);
            }, this));
        }
    }
}
