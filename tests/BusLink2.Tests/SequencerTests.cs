/*
 * Tests the Sequencer. Steps saved to a file load back in order and replace any steps already
 * held. Loading an empty file drops the state from IDLE to NO_STEPS. A file that fails to load is
 * left closed. Removing the running step ends the run. State changes arrive through
 * SequencerStateChanged and are awaited by spinning for up to five seconds. Each test that calls
 * Init calls Deinit in finally.
 */
using System;
using System.IO;
using System.Threading;
using BusLink2.Logic;
using Xunit;

namespace BusLink2.Tests
{
    public class SequencerTests
    {
        [Fact]
        public void SavedStepsLoadBackInOrder()
        {
            string fileName = Path.GetTempFileName();
            var saved = new Sequencer(null);
            saved.AddStep(new Step(StepType.RunOut, 1500, 80, 0.0));
            saved.AddStep(new Step(StepType.Pause, 2000, 100, 0.0));
            saved.AddStep(new Step(StepType.RunToPosition, 0, 50, 12.5));
            saved.SaveSteps(fileName);
            // A file this process still holds open cannot be opened for exclusive use.
            using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }

            var loaded = new Sequencer(null);
            // A step is added before loading, and the count of 3 afterwards shows that LoadSteps
            // replaces the held steps instead of appending to them.
            loaded.AddStep(new Step(StepType.RunIn, 0, 100, 0.0));
            loaded.LoadSteps(fileName);
            File.Delete(fileName);

            Assert.Equal(3, loaded.Steps.Count);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(saved.Steps[i].Type, loaded.Steps[i].Type);
                Assert.Equal(saved.Steps[i].Time, loaded.Steps[i].Time);
                Assert.Equal(saved.Steps[i].Speed, loaded.Steps[i].Speed);
                Assert.Equal(saved.Steps[i].TargetPosition, loaded.Steps[i].TargetPosition);
            }
        }

        [Fact]
        public void AStepFileWithNoStepsLeavesNothingToStart()
        {
            string fileName = Path.GetTempFileName();
            // Saving a sequencer that has no steps gives a file that holds no steps.
            new Sequencer(null).SaveSteps(fileName);
            var sequencer = new Sequencer(null);
            var state = SequencerState.NO_STEPS;
            sequencer.SequencerStateChanged += newState => state = newState;
            sequencer.SequencerInformationChanged += (cycles, text) => { };
            sequencer.AddStep(new Step(StepType.RunOut, 1500, 80, 0.0));
            sequencer.Init();
            try
            {
                // With one step, Init reaches IDLE; loading the empty file then leaves nothing to
                // run, so the state turns to NO_STEPS.
                Assert.True(SpinWait.SpinUntil(() => state == SequencerState.IDLE, 5000));
                sequencer.LoadSteps(fileName);
                Assert.True(SpinWait.SpinUntil(() => state == SequencerState.NO_STEPS, 5000));
            }
            finally
            {
                sequencer.Deinit();
                File.Delete(fileName);
            }
        }

        [Fact]
        public void AStepFileThatFailsToLoadIsClosed()
        {
            string fileName = Path.GetTempFileName();
            // Text that is not a step file makes LoadSteps throw InvalidOperationException. The
            // exclusive open below then throws IOException, failing the test, unless LoadSteps
            // closed the file.
            File.WriteAllText(fileName, "no steps here");
            Assert.Throws<InvalidOperationException>(() => new Sequencer(null).LoadSteps(fileName));
            using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            File.Delete(fileName);
        }

        [Fact]
        public void RemovingTheRunningStepEndsTheRun()
        {
            var sequencer = new Sequencer(null);
            var state = SequencerState.NO_STEPS;
            sequencer.SequencerStateChanged += newState => state = newState;
            sequencer.SequencerInformationChanged += (cycles, text) => { };
            // The long pause keeps this step running while RemoveStep acts on it; removing the
            // only step leaves NO_STEPS.
            var step = new Step(StepType.Pause, 60000, 100, 0.0);
            sequencer.AddStep(step);
            sequencer.Init();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => state == SequencerState.IDLE, 5000));
                sequencer.Start();
                Assert.True(SpinWait.SpinUntil(() => state == SequencerState.RUNNING, 5000));
                sequencer.RemoveStep(step);
                Assert.True(SpinWait.SpinUntil(() => state == SequencerState.NO_STEPS, 5000));
            }
            finally
            {
                sequencer.Deinit();
            }
        }
    }
}
