using System;

namespace BusLink2.View {
    /// <summary>
    /// Shows reference positions at or above 65000 as disabled text instead of a number, and
    /// announces reverts to listeners.
    /// </summary>
    public class ReferencePositionTweaker : ParameterTweaker {

        public event Action<ParameterTweaker> Reverting;

        public override void RevertChange() {
            // Listeners run before the reset, so they still see the edited pending value.
            Reverting?.Invoke(this);
            UnappliedValue = Value;
        }

        public override string FormattedValue {
            get {
                // For example, 64999 formats as a number, 65000 through 65534 show "Disabled", and
                // 65535 or more shows "Disabled (default)".
                if (Value < 65000) return base.FormattedValue;
                if (Value < 65535) return "Disabled";
                return "Disabled (default)";
            }
        }

        public override string FormattedUnappliedValue {
            get {
                if (UnappliedValue < 65000) return base.FormattedUnappliedValue;
                if (UnappliedValue < 65535) return "Disabled";
                return "Disabled (default)";
            }
        }



    }
}
