/*
 * Runs work items through the common thread pool and watches their Ended event. A delegate that
 * returns ends as SUCCESS on a thread other than the test's, and one that throws ends as FAILURE
 * carrying the exception. Work cancelled while still queued never runs.
 */
using System;
using System.Threading;
using Xunit;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.Tests
{
    public class ThreadPoolTests
    {
        private static WorkEventArgs RunToEnd(Work work)
        {
            WorkEventArgs ended = null;
            using (var done = new ManualResetEventSlim())
            {
                // The handler is attached before queueing so an early end is not missed; the
                // 10-second wait keeps a hung pool from blocking the run.
                work.Ended += (s, a) => { ended = a; done.Set(); };
                ThreadPoolUtils.AddToCommon(work);
                Assert.True(done.Wait(10000));
            }
            return ended;
        }

        [Fact]
        public void QueuedWorkEndsWithItsStatusAndAThrowEndsAsFailure()
        {
            int ranOn = -1;
            var args = RunToEnd(new DelegateWork(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            Assert.Equal(WorkStatus.SUCCESS, args.Status);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, ranOn);

            args = RunToEnd(new DelegateWork(() => { throw new InvalidOperationException("broken"); }));
            Assert.Equal(WorkStatus.FAILURE, args.Status);
            Assert.Equal("broken", args.Exception.Message);
        }

        [Fact]
        public void WorkCancelledWhileQueuedDoesNotRun()
        {
            using (var release = new ManualResetEventSlim())
            {
                // The test relies on the three blockers keeping the pool busy until release is
                // set, so cancelled is still queued when Cancel is called.
                var blockers = new Work[3];
                for (int i = 0; i < blockers.Length; i++)
                {
                    blockers[i] = new DelegateWork(() => release.Wait(10000));
                }
                bool ran = false;
                var cancelled = new DelegateWork(() => ran = true);
                // Last is queued behind cancelled, and its Ended is taken as the point by which
                // cancelled would already have run.
                var last = new DelegateWork(() => { });
                using (var lastDone = new ManualResetEventSlim())
                {
                    last.Ended += (s, a) => lastDone.Set();
                    ThreadPoolUtils.AddToCommon(blockers);
                    ThreadPoolUtils.AddToCommon(cancelled, last);
                    cancelled.Cancel();
                    release.Set();
                    Assert.True(lastDone.Wait(10000));
                }
                Assert.False(ran);
            }
        }
    }
}
