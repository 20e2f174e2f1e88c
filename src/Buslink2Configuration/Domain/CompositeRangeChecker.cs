/*
 * Switches a group of limit checkers as one IActivatable by passing Activate and Deactivate to
 * each member in list order.
 */
using System.Collections.Generic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class CompositeRangeChecker : IActivatable
    {
        private readonly List<IActivatable> limitCheckers;

        public CompositeRangeChecker(List<IActivatable> limitCheckers)
        {
            // The caller's list is stored by reference, so later changes to that list change which
            // checkers are switched.
            this.limitCheckers = limitCheckers;
        }

        public void Activate()
        {
            foreach (IActivatable limitChecker in limitCheckers)
            {
                limitChecker.Activate();
            }
        }

        public void Deactivate()
        {
            foreach (IActivatable limitChecker in limitCheckers)
            {
                limitChecker.Deactivate();
            }
        }
    }
}
