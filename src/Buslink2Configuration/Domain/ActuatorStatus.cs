/*
 * Mirrors an Actuator's position, stroke length and position-lost flag as properties and re-raises
 * each change as a parameterless event, so listeners can re-read the matching property. Each
 * handler is attached before the starting value is read.
 */
using System;
using BusLink2.Logic;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class ActuatorStatus
    {
        public int Position { get; private set; }
        public int StrokeLength { get; private set; }
        public bool PositionLost { get; private set; }

        public event Action PositionUpdatedHandler;
        public event Action StrokeLengthUpdatedHandler;
        public event Action PositionLostUpdatedHandler;

        public ActuatorStatus(Actuator actuator)
        {
            // Only the position from PositionUpdated is kept; its second argument is ignored.
            actuator.PositionUpdated += (position, _) =>
            {
                Position = position;
                PositionUpdatedHandler?.Invoke();
            };
            Position = actuator.getPosition();

            actuator.StrokeLengthUpdated += () =>
                {
                    // StrokeLengthUpdated carries no value, so the new length is fetched from the
                    // actuator.
                    StrokeLength = actuator.getStrokeLength();
                    StrokeLengthUpdatedHandler?.Invoke();
                };
            StrokeLength = actuator.getStrokeLength();

            actuator.PositionLostUpdated += positionLost =>
            {
                PositionLost = positionLost;
                PositionLostUpdatedHandler?.Invoke();
            };
        }
    }
}
