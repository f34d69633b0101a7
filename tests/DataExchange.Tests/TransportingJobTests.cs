/*
 * Drives TransportingJob and the admission manager through a job whose work blocks on an event, so
 * each test decides when the work ends. The tests release that event, make the work fail, let an
 * operation timeout run out, or hold the only admission slot so another job waits or is refused.
 * Limits and timeouts come from app settings that TestSettings writes for one using block and then
 * restores.
 */
using System;
using System.Threading;
using DataExchange.Interfaces;
using DataExchange.Types;
using Xunit;

namespace DataExchange.Tests
{
    public class TransportingJobTests
    {
        /// <summary>
        /// A caller's job: takes its admission, then waits for the gate before it finishes.
        /// </summary>
        private class GatedJob : TransportingJob
        {
            /// <summary>
            /// Gate holds the work back until the test sets it; Admitted shows the job got past
            /// admission; CalledBack shows the base class ran the callback.
            /// </summary>
            public readonly ManualResetEvent Gate = new ManualResetEvent(false);
            public readonly ManualResetEvent Admitted = new ManualResetEvent(false);
            public readonly ManualResetEvent CalledBack = new ManualResetEvent(false);
            public bool Result = true;

            public GatedJob() : base(null, null)
            {
                // The parameterless anonymous delegate fits the callback's signature whatever its
                // parameters, and only signals CalledBack.
                callback = delegate { CalledBack.Set(); };
            }

            protected override bool TransportingProccess()
            {
                ReportAboutProgress();
                Admitted.Set();
                // Blocks the worker thread until Gate is set; Result then decides success or
                // failure.
                Gate.WaitOne();
                return Result;
            }

            public bool Wait(int milliseconds)
            {
                // Returns true once the run ends within the given time, whether or not it ends
                // with an exception.
                return ((IAsyncResult)asyncResult).AsyncWaitHandle.WaitOne(milliseconds);
            }
        }

        [Fact]
        public void JobCompletesAndCallsBack()
        {
            GatedJob job = new GatedJob();
            job.Gate.Set();
            IAsyncResult result = job.Execute();

            Assert.True(job.CalledBack.WaitOne(10000));
            Assert.True(result.IsCompleted);
            Assert.Null(job.Exception);
            Assert.True(job.Processed);
        }

        [Fact]
        public void FailedProcessEndsWithItsException()
        {
            GatedJob job = new GatedJob();
            job.Result = false;
            job.Gate.Set();
            job.Execute();

            Assert.True(job.Wait(10000));
            // A false result from the work ends the job with this exception.
            Assert.Equal("Transporting process could not be established.", job.Exception.Message);
        }

        [Fact]
        public void JobPastOperationTimeoutEndsWithTimeoutException()
        {
            GatedJob job;
            // The timeouts are in force only while the job is built, so the job has to read them
            // in its constructor; Gate is never set, so the work outlasts them.
            using (TestSettings.Set("DEOperationTimeout", "1"))
            using (TestSettings.Set("DEAbortTimeout", "1"))
                job = new GatedJob();
            job.Execute();

            Assert.True(job.Wait(10000));
            Assert.IsType<TimeoutException>(job.Exception);
            // Frees the worker thread, which is still blocked after the timeout ended the job.
            job.Gate.Set();
        }

        [Fact]
        public void SecondJobWaitsForAdmissionAndIsRefusedAfterTimeout()
        {
            using (TestSettings.Set("DEMaxTransportingJobAdmissions", "1"))
            {
                GatedJob first = new GatedJob();
                GatedJob second = new GatedJob();
                second.Gate.Set();
                first.Execute();
                Assert.True(first.Admitted.WaitOne(10000));
                second.Execute();

                // first holds the only slot, so second does not end within a second even though
                // its gate is open.
                Assert.False(second.Wait(1000));
                first.Gate.Set();
                Assert.True(second.Wait(10000));
                Assert.Null(first.Exception);
                Assert.Null(second.Exception);

                // With the wait for a slot limited, refused gives up while holder keeps the slot
                // and never reaches its work.
                using (TestSettings.Set("DEProcessAdmissionsTimeout", "1"))
                {
                    GatedJob holder = new GatedJob();
                    GatedJob refused = new GatedJob();
                    holder.Execute();
                    Assert.True(holder.Admitted.WaitOne(10000));
                    refused.Execute();

                    Assert.True(refused.Wait(10000));
                    Assert.False(refused.Admitted.WaitOne(0));
                    Assert.StartsWith("The transporting job cannot be continued", refused.Exception.Message);
                    holder.Gate.Set();
                    Assert.True(holder.Wait(10000));
                }
            }
        }

        [Fact]
        public void AdmissionRenewsForItsHolderAndLapsesWithItsPeriod()
        {
            IAdmissionManager manager = DataExchangeServiceProvider.GlobalDataExchangeService.AdmissionManager;
            object first = new object();
            object second = new object();
            TimeSpan period = TimeSpan.FromHours(1);
            using (TestSettings.Set("DEMaxRuleTestAdmissions", "1"))
            using (TestSettings.Set("DEProcessAdmissionsTimeout", "1"))
            {
                // The same holder is admitted twice, while a second holder is refused because the
                // one slot is taken.
                Assert.True(manager.RequestAdmission("RuleTest", first, delegate { return period; }));
                Assert.True(manager.RequestAdmission("RuleTest", first, delegate { return period; }));
                Assert.False(manager.RequestAdmission("RuleTest", second, delegate { return period; }));

                // first's period delegates read this captured variable, so zero lets first's
                // admission lapse and second gets the slot.
                period = TimeSpan.Zero;
                Assert.True(manager.RequestAdmission("RuleTest", second, delegate { return TimeSpan.FromHours(1); }));
                manager.StopAdmission("RuleTest", second);
                Assert.True(manager.RequestAdmission("RuleTest", first, delegate { return TimeSpan.FromHours(1); }));
                // Stopping each admission frees the RuleTest slot again.
                manager.StopAdmission("RuleTest", first);
            }
        }
    }
}
