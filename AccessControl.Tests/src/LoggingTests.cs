/*
 * Covers three parts of the shared logging library. The first is how Log4NetLogger picks a log4net
 * level and appends a hint. The second is how MessageHelper turns an exception into XML detail.
 * The third is how EventMessageManager saves events through its database interface. The first test
 * puts a MemoryAppender on the root logger and polls it, and the last hands the manager
 * FakeEventDb so its calls can be inspected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Meldaren.Common.Logging;
using Meldaren.Common.Logging.Constants;
using Meldaren.Common.Logging.Event;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    [TestClass]
    public class LoggingTests
    {
        // The services log through Log4NetLogger: the hint goes on its own line and the level picks
        // the log4net level; anything that is not Info, Warning or DEBUG is an error.
        [TestMethod]
        public void Log4NetLogger_AddsHintAndMapsLevel()
        {
            // Setting the appender, Level.All and Configured in code lets every level reach the
            // memory appender without a config file.
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
            var memory = new MemoryAppender();
            hierarchy.Root.AddAppender(memory);
            hierarchy.Root.Level = Level.All;
            hierarchy.Configured = true;
            try
            {
                var logger = new Log4NetLogger();
                logger.LogMessage("Save failed", "id 7", ErrorLevel.Warning);
                logger.LogMessage("door 3 opened", ErrorLevel.Info);
                logger.LogMessage("<Control> :: Waiting", ErrorLevel.DEBUG);
                // The cast value is none of Info, Warning or DEBUG, so it is expected at Error.
                logger.LogMessage("reader lost", (ErrorLevel)9);
                // The exception's Message becomes the text and the second argument becomes the
                // hint; the entry is expected at Error.
                logger.LogException(new InvalidOperationException("no port"), "COM3");

                // The writes run on pool threads, in no set order.
                var deadline = DateTime.Now.AddSeconds(10);
                // Polling stops once five events arrive or after ten seconds. If fewer arrive, the
                // lookups below throw KeyNotFoundException rather than hang.
                while (memory.GetEvents().Length < 5 && DateTime.Now < deadline)
                    Thread.Sleep(20);
                // The events are keyed by rendered text, which is distinct for each of the five
                // here; two identical messages would make ToDictionary throw.
                var levels = memory.GetEvents().ToDictionary(e => e.RenderedMessage, e => e.Level);

                Assert.AreEqual(Level.Warn, levels["Save failed\nHint: id 7"]);
                Assert.AreEqual(Level.Info, levels["door 3 opened"]);
                Assert.AreEqual(Level.Debug, levels["<Control> :: Waiting"]);
                Assert.AreEqual(Level.Error, levels["reader lost"]);
                Assert.AreEqual(Level.Error, levels["no port\nHint: COM3"]);
            }
            finally
            {
                // Removing the appender in finally keeps it from collecting events logged later in
                // the same process.
                hierarchy.Root.RemoveAppender(memory);
            }
        }

        // An event built from an exception keeps the whole inner-exception chain in its XML detail.
        [TestMethod]
        public void MessageHelper_EventDetailNestsInnerExceptions()
        {
            var error = new ApplicationException("save failed", new TimeoutException("no answer"));

            // ApplicationId stays 0 here because only the name is set. Turning the name into an id
            // is EventMessageManager's job, as the third test shows.
            EventMessage message = MessageHelper.GetEventMessage("AccessControl", 4, "Door save", "bob", error);

            var detail = XElement.Parse(message.Detail);
            Assert.AreEqual("Data", detail.Name.LocalName);
            Assert.AreEqual("save failed", (string)detail.Element("ExceptionDetail").Element("Message"));
            // The inner exception sits in an InnerException element that wraps its own
            // ExceptionDetail, with its own Type and Message.
            var inner = detail.Element("ExceptionDetail").Element("InnerException").Element("ExceptionDetail");
            Assert.AreEqual(typeof(TimeoutException).FullName, (string)inner.Element("Type"));
            Assert.AreEqual("no answer", (string)inner.Element("Message"));
            Assert.AreEqual("AccessControl", message.ApplicationName);
            Assert.AreEqual(0, message.ApplicationId);

            // GetXml turns each dictionary entry into a child element named by the key and holding
            // the value.
            var data = XElement.Parse(MessageHelper.GetXml(new Dictionary<string, string> { { "Order", "42" } }));
            Assert.AreEqual("42", (string)data.Element("Order"));
        }

        // Saving an event resolves the application id from its name; an event that already has an
        // id is not saved again.
        [TestMethod]
        public void EventMessageManager_ResolvesApplicationAndSavesOnlyNewEvents()
        {
            var db = new FakeEventDb { App = new Application { ID = 12 } };
            var manager = new EventMessageManager(db, new LogInvoker(null, null));

            manager.SaveEventMessage(MessageHelper.GetEventMessage("AccessControl", 4, "Door 3 opened"));
            var saved = new EventMessage { Id = 77, ApplicationName = "AccessControl" };
            // This event already has Id 77. So the manager neither saves it nor resolves its
            // application: Saved ends with one entry, and this event's ApplicationId stays 0.
            manager.SaveEventMessage(saved);

            Assert.AreEqual(1, db.Saved.Count);
            Assert.AreEqual(12, db.Saved[0].ApplicationId);
            Assert.AreEqual("AccessControl", db.AskedName);
            Assert.AreEqual(0, saved.ApplicationId);
        }

        /// <summary>
        /// Records the calls the manager makes: the name passed to GetApplicationByName and every
        /// event passed to SaveEventMessage. Lookups are answered with whatever Application is in
        /// App.
        /// </summary>
        private class FakeEventDb : IEventMessageManagerDB
        {
            public Application App;
            public string AskedName;
            public List<EventMessage> Saved = new List<EventMessage>();

            public void SaveEventMessage(EventMessage eventMessage) { Saved.Add(eventMessage); }

            public Application GetApplicationByName(string applicationName)
            {
                AskedName = applicationName;
                return App;
            }
        }
    }
}
