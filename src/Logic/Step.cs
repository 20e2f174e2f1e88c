/*
 * Holds one sequencer step (run in, run out, run to a position, or pause) and its serialized
 * settings. Start issues the actuator commands and resets the countdown, Tick is called repeatedly
 * with elapsed time to update InfoString and decide when the step is done, and Stop halts motion.
 * Type, Time, Speed and TargetPosition are written to XML and raise PropertyChanged when set.
 * Every type except Pause uses Actuator, which has to be assigned before those run.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace BusLink2.Logic
{    
    public class Step : INotifyPropertyChanged
    {
        [XmlIgnore]
        public Actuator Actuator { get; set; }

        protected StepType type;
        protected bool isDone;
        /// <summary>
        /// 100 is the speed kept by a step built through the parameterless constructor, as XML
        /// deserialization does, when the file has no speed element.
        /// </summary>
        protected int speed = 100;
        /// <summary>
        /// time is in milliseconds; for RunIn and RunOut a value of 0 means run until the end state
        /// is reported, and remainingTime counts time down while the step runs.
        /// </summary>
        protected int time;
        protected int remainingTime;
        protected double targetPosition;

        public Step() { }

        public Step(StepType type, int time, int speed, double targetPosition)
        {
            this.type = type;
            this.time = time;
            this.speed = speed;
            this.targetPosition = targetPosition;
        }

        [XmlElement("type")]
        public StepType Type
        {
            get { return type; }
            set { type = value; onPropertyChanged("Type"); }
        }

        [XmlElement("time")]
        public Int32 Time
        {
            get { return time; }
            set { time = value; onPropertyChanged("Time"); }
        }

        [XmlElement("speed")]
        public Int32 Speed
        {
            get { return speed; }
            set { speed = value; onPropertyChanged("Speed"); }
        }

        [XmlElement("targetPosition")]
        public Double TargetPosition
        {
            get { return targetPosition; }
            set { targetPosition = value; onPropertyChanged("TargetPosition"); }
        }

        [XmlIgnore]
        public string InfoString { get; set; }

        public void Start()
        {
            switch (type)
            {
                case StepType.RunIn:
                    // Speed is sent as MAX_SPEED before the motion command; both callbacks are
                    // empty, so the step never sees whether the write or the command succeeded.
                    Actuator.SetParameterValue((b) => { }, "MAX_SPEED", speed, -1);
                    Actuator.RunIn((b) => { });
                    break;
                case StepType.RunOut:
                    Actuator.SetParameterValue((b) => { }, "MAX_SPEED", speed, -1);
                    Actuator.RunOut((b) => { });
                    break;
                case StepType.RunToPosition:
                    Actuator.SetParameterValue((b) => { }, "MAX_SPEED", speed, -1);
                    Actuator.RunToPosition((b) => { }, targetPosition);
                    break;
                case StepType.Pause:
                default:
                    break;
            }

            // Resetting here means a step started again after a stop runs its full time once more.
            remainingTime = time;
            isDone = false;
        }

        public void Stop()
        {
            switch (type)
            {
                case StepType.RunIn:
                case StepType.RunOut:
                case StepType.RunToPosition:
                    Actuator.StopRun();
                    break;
                case StepType.Pause:
                default:
                    break;
            }
        }

        public bool IsDone()
        {
            return isDone;
        }

        public void Tick(int elapsedTimeMs)
        {
            switch (type)
            {
                case StepType.RunIn:
                    if (time == 0)
                    {
                        InfoString = "Running in";
                        // Untimed runs finish only once the actuator reports EosState.IN; the run
                        // is not stopped here.
                        if (Actuator.HasEos(EosState.IN))
                            isDone = true;
                    }
                    else
                    {
                        // The text shows the time left before this tick is subtracted; with time
                        // 1000 and 25 ms ticks it reads 1.0, 1.0, 0.9 and so on, and after about
                        // 40 ticks the step stops the actuator and finishes.
                        InfoString = String.Format("Running in - remainingTime: {0:0.0}", remainingTime / 1000.0);
                        remainingTime -= elapsedTimeMs;
                        if (remainingTime <= 0)
                        {
                            Actuator.StopRun();
                            isDone = true;
                        }
                    }
                    break;
                case StepType.RunOut:
                    if (time == 0)
                    {
                        InfoString = "Running out";
                        if (Actuator.HasEos(EosState.OUT))
                            isDone = true;
                    }
                    else
                    {
                        InfoString = String.Format("Running out - remainingTime: {0:0.0}", remainingTime / 1000.0);
                        remainingTime -= elapsedTimeMs;
                        if (remainingTime <= 0)
                        {
                            Actuator.StopRun();
                            isDone = true;
                        }
                    }
                    break;
                case StepType.RunToPosition:
                    InfoString = String.Format("Running to position {0:#.#}", targetPosition);
                    // Finishes when AtTargetPosition reports true; this type has no time limit.
                    if (Actuator.AtTargetPosition())
                        isDone = true;
                    break;
                case StepType.Pause:
                    // A pause with time 0 or less finishes on its first tick.
                    InfoString = String.Format("Pause - remainingTime: {0:0.0}", remainingTime / 1000.0);
                    remainingTime -= elapsedTimeMs;
                    if (remainingTime <= 0)
                        isDone = true;
                    break;
                default:
                    break;
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string propertyName)
        {
            // Raised only by the setters of the four serialized properties.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
