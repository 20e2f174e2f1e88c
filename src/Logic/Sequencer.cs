/*
 * Runs a list of motion steps on one actuator in a loop on a background thread. Start, Stop,
 * Reset, AddStep and RemoveStep only queue an event; the thread dequeues at most one per pass,
 * roughly every 25 ms, and hands it to the handler for the current state. A running step is ticked
 * with the time measured since the previous pass; when it reports done the sequencer waits
 * INTERSTEP_PAUSE milliseconds, moves to the next step, and after the last one wraps to the first
 * and counts a cycle. Progress and state changes are reported through the two events, raised on
 * that thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace BusLink2.Logic
{
    public class Sequencer
    {
        /// <summary>
        /// NONE is the enum's default, which TryDequeue leaves in its out argument when the queue
        /// is empty, so an empty pass counts as no event.
        /// </summary>
        private enum SequencerEvent { NONE, STEPS_CHANGED, START, STOP, RESET };

        /// <summary>
        /// Loop sleep and gap between steps, both in milliseconds; with 25 ms passes a 500 ms
        /// interstep pause lasts about 20 passes.
        /// </summary>
        private readonly int SLEEP_TIME_MS = 25;
        private readonly int INTERSTEP_PAUSE = 500;

        private Actuator actuator;

        /// <summary>
        /// Filled from the caller's thread and drained only by the worker thread, hence the
        /// concurrent queue.
        /// </summary>
        private ConcurrentQueue<SequencerEvent> sequencerEvents = new ConcurrentQueue<SequencerEvent>();
        private List<Step> steps = new List<Step>();
        private Thread thread;
        private bool keepRunning;

        /// <summary>
        /// timer accumulates milliseconds during the interstep pause; elapsedMilliseconds is the
        /// length of the last pass, taken from oldTime and newTime.
        /// </summary>
        private int timer;
        private DateTime newTime;
        private DateTime oldTime;
        private int elapsedMilliseconds;
        private int stepIndex;
        private int cycleCounter;

        private SequencerState sequencerState;

        /// <summary>
        /// Both events are raised without a null check, so handlers have to be attached before
        /// Init.
        /// </summary>
        public event Action<Int32, string> SequencerInformationChanged;
        public event Action<SequencerState> SequencerStateChanged;

        public ObservableCollection<Step> Steps { get; set; }

        public Sequencer(Actuator actuator)
        {
            this.actuator = actuator;
            Steps = new ObservableCollection<Step>();
        }

        public void Init()
        {
            // Listeners see the starting state before any pass runs.
            SequencerStateChanged(sequencerState);

            keepRunning = true;
            // Without this, the first pass would measure its elapsed time from DateTime.MinValue.
            oldTime = DateTime.Now;
            thread = new Thread(new ThreadStart(threadFunction));
            thread.Start();
        }

        public void Deinit()
        {
            // Only clears the flag; the thread finishes its current pass, including the sleep,
            // before it exits, and this call does not wait for it.
            keepRunning = false;
        }

        public void AddStep(Step step)
        {
            // Actuator is not serialized on Step, so every added step, including loaded ones, is
            // bound to this sequencer's actuator here.
            step.Actuator = actuator;
            Steps.Add(step);
            sequencerEvents.Enqueue(SequencerEvent.STEPS_CHANGED);
        }

        public void RemoveStep(Step step)
        {
            Steps.Remove(step);
            sequencerEvents.Enqueue(SequencerEvent.STEPS_CHANGED);
        }

        /// <summary>
        /// index must be at least 1. No STEPS_CHANGED is queued because the count is unchanged, and
        /// stepIndex is not adjusted, so after a move it refers to whichever step now sits at that
        /// position.
        /// </summary>
        public void MoveStepUp(int index)
        {
            Step step = Steps[index];
            Steps.RemoveAt(index);
            Steps.Insert(index - 1, step);
        }

        /// <summary>
        /// index must be at most Steps.Count - 2 for the insert at index + 1 to succeed.
        /// </summary>
        public void MoveStepDown(int index)
        {
            Step step = Steps[index];
            Steps.RemoveAt(index);
            Steps.Insert(index + 1, step);
        }

        public void Start()
        {
            sequencerEvents.Enqueue(SequencerEvent.START);
        }

        public void Stop()
        {
            sequencerEvents.Enqueue(SequencerEvent.STOP);
        }

        public void Reset()
        {
            sequencerEvents.Enqueue(SequencerEvent.RESET);
        }

        private void threadFunction()
        {
            while (keepRunning)
            {
                calculateElapsedMilliseconds();

                SequencerEvent sequencerEvent = SequencerEvent.NONE;
                // Events that the current state doesn't handle are consumed here and dropped, e.g.
                // RESET while IDLE has no effect.
                sequencerEvents.TryDequeue(out sequencerEvent);

                // The running and paused states drop STEPS_CHANGED, so a run whose current step
                // was removed ends here, back at the first step.
                if (sequencerEvent == SequencerEvent.STEPS_CHANGED && stepIndex >= Steps.Count && sequencerState != SequencerState.NO_STEPS)
                {
                    stepIndex = 0;
                    sequencerState = Steps.Count > 0 ? SequencerState.IDLE : SequencerState.NO_STEPS;
                    SequencerStateChanged(sequencerState);
                }

                switch (sequencerState)
                {
                    case SequencerState.NO_STEPS:
                        noStepsState(sequencerEvent);
                        break;
                    case SequencerState.IDLE:
                        idleState(sequencerEvent);
                        break;
                    case SequencerState.RUNNING:
                        runningState(sequencerEvent);
                        break;
                    case SequencerState.PAUSED:
                        pausedState(sequencerEvent);
                        break;
                    case SequencerState.INTERSTEP_PAUSE:
                        interstepPauseState(sequencerEvent);
                        break;
                    default:
                        break;
                }

                Thread.Sleep(SLEEP_TIME_MS);
            }
        }

        private void noStepsState(SequencerEvent sequencerEvent)
        {
            SequencerInformationChanged(cycleCounter, "No steps");

            if (sequencerEvent == SequencerEvent.STEPS_CHANGED)
            {
                if (Steps.Count > 0)
                {
                    sequencerState = SequencerState.IDLE;
                    SequencerStateChanged(sequencerState);
                }
            }
        }

        private void idleState(SequencerEvent sequencerEvent)
        {
            // STEPS_CHANGED only matters here when the list becomes empty, and START launches the
            // step at stepIndex.
            SequencerInformationChanged(cycleCounter, "Ready");

            if (sequencerEvent == SequencerEvent.STEPS_CHANGED)
            {
                if (Steps.Count == 0)
                {
                    sequencerState = SequencerState.NO_STEPS;
                    SequencerStateChanged(sequencerState);
                }
            }
            else if (sequencerEvent == SequencerEvent.START)
            {
                Steps[stepIndex].Start();
                sequencerState = SequencerState.RUNNING;
                SequencerStateChanged(sequencerState);
            }
        }

        private void runningState(SequencerEvent sequencerEvent)
        {
            // Stopping halts the actuator and keeps stepIndex, so a later START restarts the same
            // step from its beginning, since Step.Start resets its remaining time.
            if (sequencerEvent == SequencerEvent.STOP)
            {
                Steps[stepIndex].Stop();
                sequencerState = SequencerState.PAUSED;
                SequencerStateChanged(sequencerState);
            }
            else
            {
                // The step gets the wall-clock length of the last pass, typically a little over 25
                // ms.
                Steps[stepIndex].Tick(elapsedMilliseconds);
                SequencerInformationChanged(cycleCounter, 
                    String.Format("Step: {0} - {1}", stepIndex + 1, Steps[stepIndex].InfoString));

                if (Steps[stepIndex].IsDone())
                {
                    // Clears the info text and zeroes timer so the pause is measured from this
                    // pass.
                    SequencerInformationChanged(cycleCounter, "");
                    timer = 0;
                    sequencerState = SequencerState.INTERSTEP_PAUSE;
                    SequencerStateChanged(sequencerState);
                }
            }
        }

        private void pausedState(SequencerEvent sequencerEvent)
        {
            SequencerInformationChanged(cycleCounter, "Paused");

            if (sequencerEvent == SequencerEvent.START)
            {
                Steps[stepIndex].Start();
                sequencerState = SequencerState.RUNNING;
                SequencerStateChanged(sequencerState);
            }
            else if (sequencerEvent == SequencerEvent.RESET)
            {
                // RESET takes effect only from PAUSED; it rewinds to the first step and clears the
                // cycle count.
                cycleCounter = 0;
                stepIndex = 0;
                sequencerState = SequencerState.IDLE;
                SequencerStateChanged(sequencerState);
            }
        }

        private void interstepPauseState(SequencerEvent sequencerEvent)
        {
            // A STOP during the pause stops the step that just finished and does not advance, so a
            // later START runs that step again.
            if (sequencerEvent == SequencerEvent.STOP)
            {
                Steps[stepIndex].Stop();
                sequencerState = SequencerState.PAUSED;
                SequencerStateChanged(sequencerState);
            }
            else
            {
                timer += elapsedMilliseconds;
                if (timer >= INTERSTEP_PAUSE)
                {
                    // With three steps, after index 2 finishes and 500 ms pass, stepIndex becomes
                    // 3, wraps to 0 and cycleCounter goes up by one.
                    ++stepIndex;
                    if (stepIndex >= Steps.Count)
                    {
                        ++cycleCounter;
                        stepIndex = 0;
                    }

                    Steps[stepIndex].Start();
                    sequencerState = SequencerState.RUNNING;
                    SequencerStateChanged(sequencerState);
                }
            }
        }

        private void calculateElapsedMilliseconds()
        {
            newTime = DateTime.Now;
            // Wall-clock difference truncated to whole milliseconds; a change of the system clock
            // shows up here as a jump.
            elapsedMilliseconds = (int)(newTime - oldTime).TotalMilliseconds;
            oldTime = newTime;
        }

        public void SaveSteps(string fileName)
        {
            using XmlWriter xmlWriter = XmlWriter.Create(new StreamWriter(fileName), new XmlWriterSettings() { Indent = true, CloseOutput = true });
            // Only Type, Time, Speed and TargetPosition of each step are written; Actuator and
            // InfoString are excluded, and CloseOutput makes the writer close the StreamWriter
            // too.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ObservableCollection<Step>));
            xmlSerializer.Serialize(xmlWriter, Steps);
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();
            xmlWriter.Close();
        }

        public void LoadSteps(string fileName)
        {
            using StreamReader streamReader = new StreamReader(fileName);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ObservableCollection<Step>));
            // Deserialization completes before Steps is touched, so a file that fails to parse
            // leaves the current list as it was.
            var result = (ObservableCollection<Step>)xmlSerializer.Deserialize(streamReader);
            streamReader.Close();
            Steps.Clear();
            // This event covers an empty file, where no AddStep runs; with steps, each AddStep
            // queues one more.
            sequencerEvents.Enqueue(SequencerEvent.STEPS_CHANGED);
            foreach (var step in result)
            {
                AddStep(step);
            }
        }
    }
}
