/*
 * Sends real mail through SystemFunction.SendMail to a local SMTP sink and reads the stored
 * messages back. It also checks WritetoEventLog against the Windows Application log and reads a
 * few appSettings switches. Each test tags its subjects or messages with a new GUID, so Received
 * and the event-log query find only this run's output. Received picks the one file in the
 * mailbox's new folder whose Subject header matches, and Header pulls a single header's value out
 * of it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    public class MailAndEventLogTests
    {
        /// <summary>The message aiosmtpd stored with this subject, as text.</summary>
        private static string Received(string subject)
        {
            string box = Path.Combine(Environment.GetEnvironmentVariable("MAIL_DIR"), "new");
            // Single fails if no message, or more than one, carries the subject, so the message
            // must already be stored when SendMail returns.
            return Directory.GetFiles(box).Select(File.ReadAllText).Single(m => m.Contains("Subject: " + subject + "\n"));
        }

        private static string Header(string message, string name)
        {
            // Only single-line headers match, and SingleOrDefault gives null for a header that is
            // absent.
            return message.Split('\n').Where(l => l.StartsWith(name + ": ")).Select(l => l.Substring(name.Length + 2)).SingleOrDefault();
        }

        [Fact]
        public void SendMailDeliversToCcAndBccWithAnHtmlBody()
        {
            string subject = "Report " + Guid.NewGuid().ToString("N");
            // The To list is expected to be trimmed and split on semicolons, with the empty
            // trailing entry dropped.
            SystemFunction.SendMail("web@example.test", " a@example.test;b@example.test;", "c@example.test", "hidden@example.test",
                subject, "<b>Total</b>");
            string message = Received(subject);
            Assert.Equal("a@example.test, b@example.test", Header(message, "To"));
            Assert.Equal("c@example.test", Header(message, "Cc"));
            // The Bcc recipient must not appear as a header, but must be among the envelope
            // recipients that the sink records in X-RcptTo.
            Assert.Null(Header(message, "Bcc"));
            Assert.Contains("hidden@example.test", Header(message, "X-RcptTo"));
            Assert.StartsWith("text/html", Header(message, "Content-Type"));
            string body = message.Substring(message.IndexOf("\n\n") + 2).Trim();
            // The HTML body is sent as Base64-encoded UTF-8.
            Assert.Equal("<b>Total</b>", Encoding.UTF8.GetString(Convert.FromBase64String(body)));
        }

        [Fact]
        public void EverySendMailOverloadSendsThroughTheConfiguredServer()
        {
            string id = Guid.NewGuid().ToString("N");
            string attachment = Path.Combine(Path.GetTempPath(), id + ".txt");
            File.WriteAllText(attachment, "attached text");
            SystemFunction.SendMail("web@example.test", "a@example.test", "c@example.test", "One " + id, "1");
            SystemFunction.SendMail("web@example.test", "a@example.test", null, "Two " + id, "2", "user", "pw", "domain");
            // The blank second attachment path is expected to be skipped rather than fail the
            // send.
            SystemFunction.SendMail("web@example.test", "a@example.test", null, null, "Three " + id, "3", new[] { attachment, " " });
            SystemFunction.SendMail("web@example.test", "a@example.test", null, null, "Four " + id, "4", null, "user", "pw", "domain");
            // Naming the loopback server explicitly with empty credentials must reach the same
            // sink.
            SystemFunction.SendMail("web@example.test", "a@example.test", null, null, "Five " + id, "5", null, "127.0.0.1", "", "", "");
            foreach (string name in new[] { "One", "Two", "Four", "Five" })
                Assert.Equal("a@example.test", Header(Received(name + " " + id), "To"));
            string three = Received("Three " + id);
            // The attachment arrives under its file name, Base64-encoded.
            Assert.Contains("filename=" + id + ".txt", three);
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("attached text")), three);
        }

        [Fact]
        public void SendMailToAnAbsentServerRaisesSendMailError()
        {
            // Nothing listens at this loopback address, so the send fails, and the error must
            // surface as a plain Exception whose message starts with "Send Mail Error".
            Exception e = Assert.Throws<Exception>(() => SystemFunction.SendMail("web@example.test", "a@example.test", null, null,
                "Lost", "x", null, "127.0.0.2", "", "", ""));
            Assert.StartsWith("Send Mail Error", e.Message);
        }

        [Fact]
        public void WritetoEventLogWritesErrorsAndTheGivenType()
        {
            string id = Guid.NewGuid().ToString("N");
            SystemFunction.WritetoEventLog("failed " + id);
            SystemFunction.WritetoEventLog("careful " + id, EventLogEntryType.Warning);
            // Entries are matched by the GUID at the end of their message, so entries from other
            // runs are ignored.
            EventLogEntry[] entries = new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Message.EndsWith(id)).ToArray();
            Assert.Equal(2, entries.Length);
            Assert.Equal(".Net Runtime", entries[0].Source);
            // The overload without a type writes an Error entry.
            Assert.Equal(EventLogEntryType.Error, entries.Single(e => e.Message.StartsWith("failed")).EntryType);
            Assert.Equal(EventLogEntryType.Warning, entries.Single(e => e.Message.StartsWith("careful")).EntryType);
        }

        [Fact]
        public void ConfigurationSwitchesComeFromAppSettings()
        {
            // These values come from the test host's appSettings.
            Assert.True(SystemFunction.IsGlobalWeb());
            Assert.False(SystemFunction.isGlobalLinePlan());
            Assert.Equal("{0:0.0%}", SystemFunction.PercentFomat);
        }
    }
}
