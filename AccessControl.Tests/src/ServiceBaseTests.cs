/*
 * Proves that GSServiceBase restarts a worker whose ServiceMain throws. FailingOnceService throws
 * on its first main run only, and the restart calls ServiceStart again, which adds another
 * counting task. The test thread polls the counters that the service threads raise, every 100 ms
 * for up to 30 seconds. It then checks for two starts and, after Stop, two ends.
 */
using System;
using System.Threading;
using Meldaren.Common.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    [TestClass]
    public class ServiceBaseTests
    {
        // The hardware service rests on this: when its work throws, the control thread starts a new
        // worker (after the back-off), which starts the service and its tasks again.
        [TestMethod]
        public void GSServiceBase_ControlThreadRestartsFailedWorker()
        {
            var service = new FailingOnceService();
            service.Start();
            try
            {
                Assert.IsTrue(service.IsRunning);
                var deadline = DateTime.Now.AddSeconds(30);
                // If the restart never comes, the loop gives up at the deadline and the asserts
                // below fail rather than hang.
                while (service.TaskRuns < 2 && DateTime.Now < deadline)
                    Thread.Sleep(100);

                Assert.AreEqual(2, service.Starts);
                Assert.IsTrue(service.MainRuns >= 2);
                Assert.IsTrue(service.TaskRuns >= 2);
                Assert.IsTrue(service.IsStarted);
            }
            finally
            {
                service.Stop();
            }
            Assert.IsFalse(service.IsRunning);
            Assert.AreEqual(2, service.Ends);
        }

        private class FailingOnceService : GSServiceBase
        {
            public int Starts, Ends, MainRuns, TaskRuns;

            public FailingOnceService() : base("TestService")
            {
                // A 50 ms interval makes the main and task runs come quickly enough for the test's
                // wait.
                ServiceMainInterval = 50;
            }

            public void Start() { OnStart(new string[0]); }

            protected override void ServiceStart()
            {
                Starts++;
                AddTask(new CountingTask(this));
            }

            protected override void ServiceEnd() { Ends++; }

            protected override void ServiceMain()
            {
                // Only the first call throws, so the restarted worker keeps running; Interlocked
                // keeps the count exact across threads.
                if (Interlocked.Increment(ref MainRuns) == 1)
                    throw new InvalidOperationException("board not answering");
            }

            private class CountingTask : GSServiceTask
            {
                private readonly FailingOnceService owner;

                public CountingTask(FailingOnceService owner) : base("count") { this.owner = owner; }

                public override void Run() { owner.TaskRuns++; }
            }
        }
    }
}
