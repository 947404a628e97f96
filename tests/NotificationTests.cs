/*
 * Drives NotificationManager.Notification as the editor does, with the test itself listening at
 * the subscriber address and receiving the SOAP envelopes. Deliver runs the notify calls, takes
 * exactly one request, answers it with 202, and fails if a second request arrives within a second.
 * It then parses the envelope and returns its event info for the tests to check. The tracing test
 * instead captures Trace output around a call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml;
using MinoTia.EVS.CTSEdit;
using MinoTia.EVS.CTSEventing;
using Xunit;

namespace MinoTia.EVS.Tests
{
    /// <summary>
    /// The jobs as the editor calls them, through NotificationManager.Notification; the test stands
    /// as the subscriber that App.config names.
    /// </summary>
    public class NotificationTests
    {
        /// <summary>
        /// Must equal the address in App.config's Subscribers setting, or nothing is sent here.
        /// </summary>
        private const string Subscriber = "http://127.0.0.1:8732/subscriber/";

        [Fact]
        public void NotifyCodeSystemSendsOneEnvelopeAndNoneForAnEmptyID()
        {
            DateTime time = DateTime.UtcNow;

            // The empty-ID call comes first, so if it sent an envelope Deliver would read that one
            // and then fail on the second.
            NotificationInfo info = Deliver(delegate
            {
                NotificationManager.Notification.NotifyCodeSystem("", time, OperationType.create);
                NotificationManager.Notification.NotifyCodeSystem("2.16.840.1.113883.6.96", time, OperationType.create);
            }, time);

            CodeSystemEventInfo codeSystem = Assert.IsType<CodeSystemEventInfo>(info);
            Assert.Equal(OperationType.create, codeSystem.Operation);
            Assert.Equal("2.16.840.1.113883.6.96", codeSystem.CodeSystemID);
        }

        [Fact]
        public void NotifyValueSetSendsOneEnvelopeAndNoneForAnEmptyID()
        {
            DateTime time = DateTime.UtcNow;

            NotificationInfo info = Deliver(delegate
            {
                // A null ID is tested here as an empty one is for code systems; it must send
                // nothing.
                NotificationManager.Notification.NotifyValueSet(null, time, OperationType.delete);
                NotificationManager.Notification.NotifyValueSet("2.16.840.1.113883.1.11.1", time, OperationType.delete);
            }, time);

            ValueSetIEventInfo valueSet = Assert.IsType<ValueSetIEventInfo>(info);
            Assert.Equal(OperationType.delete, valueSet.Operation);
            Assert.Equal("2.16.840.1.113883.1.11.1", valueSet.ValueSetID);
        }

        [Fact]
        public void NotifyTracesItsEntryAndExit()
        {
            StringWriter text = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(text);

            // Removing the listener in finally keeps later tests from writing into this one's
            // StringWriter.
            Trace.Listeners.Add(listener);
            try
            {
                NotificationManager.Notification.NotifyValueSet("", DateTime.UtcNow, OperationType.update);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // Passes only if TraceEntry and TraceExit are "true" in the settings, since IWTrace
            // writes nothing otherwise; the text follows its "Entry {type}.{method}" format.
            Assert.Contains("Entry MinoTia.EVS.CTSEdit.NotificationProxy.NotifyValueSet", text.ToString());
            Assert.Contains("Exit MinoTia.EVS.CTSEdit.NotificationProxy.NotifyValueSet", text.ToString());
        }

        /// <summary>
        /// Listens while notify runs, answers the one envelope expected with 202, checks that no
        /// second one follows and that the first carries the action, address and time.
        /// </summary>
        private static NotificationInfo Deliver(Action notify, DateTime time)
        {
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(Subscriber);
                // The listener starts before notify runs, so the envelope is queued rather than
                // refused.
                listener.Start();
                notify();

                Task<HttpListenerContext> received = listener.GetContextAsync();
                Assert.True(received.Wait(TimeSpan.FromSeconds(30)), "no envelope arrived");
                MemoryStream body = new MemoryStream();
                received.Result.Request.InputStream.CopyTo(body);
                // Answering 202 and closing completes the sender's request, as the subscriber stub
                // does.
                received.Result.Response.StatusCode = (int)HttpStatusCode.Accepted;
                received.Result.Response.Close();
                // Any request within the next second counts as a second envelope.
                Assert.False(listener.GetContextAsync().Wait(TimeSpan.FromSeconds(1)), "a second envelope arrived");

                // The copy left the position at the end, so it is rewound before parsing.
                body.Position = 0;
                // Parsed with the SOAP 1.2 and WS-Addressing 1.0 version that
                // NotificationManagerService sends.
                Message message = Message.CreateMessage(XmlReader.Create(body), int.MaxValue, MessageVersion.Soap12WSAddressing10);
                Assert.Equal("http://cts.notify.changes", message.Headers.Action);
                Assert.Equal(new Uri(Subscriber), message.Headers.To);
                NotificaInfoRequest request = message.GetBody<NotificaInfoRequest>();
                // The time must come back exactly as passed, which checks that it survives
                // serialization.
                Assert.Equal(time, request.occuringTime);
                return request.Info;
            }
        }
    }
}
