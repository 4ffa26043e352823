/*
 * Exercises the e-mail alert path from configuration to delivery. Each test saves an EmailAlert
 * configuration through EmailAlertSingleton and queues an alert through EmailAlertQueue or
 * EmailAlertAlarmQueue. It then checks what the local SmtpListener received and the final state
 * that EmailAlertLog records under the alert's summary. Each test instance gets a fresh listener
 * and a saved copy of the retry setting, and Dispose restores that setting and releases the
 * listener. The log is polled because the alert's state is read after AddMessage has returned.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QiHe.CodeLib.Net;
using TView.Properties;
using Xunit;
using State = TView.EmailAlertQueue.Message.MessageState;

namespace TView.Tests
{
    // The settings live in the user's config file beside DeviceDatabase: not alongside its tests.
    [Collection("DeviceDatabase")]
    public class EmailAlertTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own listener, and the relay settings are pointed at its Port.
        /// </summary>
        private readonly SmtpListener _smtp = new SmtpListener();
        /// <summary>
        /// Captured at construction so that Dispose can restore the value the failure test lowers
        /// to 2.
        /// </summary>
        private readonly int _retries = Settings.Default.EmailAlertRetries;

        public void Dispose()
        {
            Settings.Default.EmailAlertRetries = _retries;
            _smtp.Dispose();
        }

        /// <summary>
        /// Builds a relay configuration aimed at the loopback listener on the given port. The
        /// direct test passes 0, then turns the relay off and sets EmailSender.SmtpPort instead.
        /// </summary>
        private static EmailAlert RelaySettings(int port)
        {
            return new EmailAlert
            {
                // Mono's SmtpClient refuses default credentials.
                AlertsEnabled = true, UseSmtpServer = true, SmtpServer = "127.0.0.1", SmtpPort = port, SmtpUseDefaultCredentials = false,
                ReplyToAddress = "tview@localhost", SendTo = "ops@localhost", Subject = "TView alert", Body = "Configured body"
            };
        }

        // The alert of that summary in the log once its sending has ended.
        private static EmailAlertQueue.Message WaitForEnd(string summary)
        {
            // Up to 100 polls, 100 ms apart, which is about 10 s in all, before the
            // TimeoutException names the missing summary.
            for (int i = 0; i < 100; i++)
            {
                EmailAlertQueue.Message message = EmailAlertLog.GetMessages().Find(m => m.Summary == summary);
                // A message found in any other state has not finished yet, so only SENT or
                // SEND_FAILED ends the wait.
                if (message != null && (message.State == State.SENT || message.State == State.SEND_FAILED))
                    return message;
                Thread.Sleep(100);
            }
            throw new TimeoutException(summary);
        }

        [Fact]
        public void RelayAlertArrivesWithTheSettingsReadBackFromTheConfigFile()
        {
            EmailAlert settings = RelaySettings(_smtp.Port);
            settings.SmtpUsername = "alice";
            settings.SmtpPassword = StringEncrypt.ToSecureString("s3cret");
            EmailAlertSingleton.Save(settings);
            // The file is read back to check that the user name is stored as written while the
            // password never appears there in plain text.
            string file = EmailAlertSingleton.OpenConfiguration().FilePath;
            Assert.Contains("alice", File.ReadAllText(file));
            Assert.DoesNotContain("s3cret", File.ReadAllText(file));

            EmailAlertQueue.AddMessage("relay", "Battery low on the test device", "");

            string mail = _smtp.WaitForMessage(10000);
            Assert.Contains("Subject: TView alert", mail);
            // The alert text must be found after the start of the mail, and the configured body
            // must come after it.
            int messageAt = mail.IndexOf("Battery low on the test device");
            Assert.True(messageAt > 0 && mail.IndexOf("Configured body") > messageAt);
            // The listener reports the login as user:password, so this checks that the stored
            // password was recovered and sent as typed.
            Assert.Equal("alice:s3cret", _smtp.Credentials);
            Assert.Equal(State.SENT, WaitForEnd("relay").State);
        }

        [Fact]
        public void DirectAlertToAnAddressLiteralArrives()
        {
            EmailAlert settings = RelaySettings(0);
            settings.UseSmtpServer = false;
            EmailAlertSingleton.Save(settings);
            // With the relay off, the address literal names the host, so the listener's port has
            // to be given to EmailSender directly.
            EmailSender.SmtpPort = _smtp.Port;

            EmailAlertQueue.AddMessage("direct", "Sent straight to the address", "user@[127.0.0.1]");

            Assert.Contains("Sent straight to the address", _smtp.WaitForMessage(10000));
            Assert.Equal(State.SENT, WaitForEnd("direct").State);
        }

        [Fact]
        public void ARelaysCertificateOfAnotherNameIsRefusedNotMistakenForAWebRequest()
        {
            // Calls the private certificate callback with a mail client as sender and a name
            // mismatch, and the callback must return false.
            using (var client = new System.Net.Mail.SmtpClient("127.0.0.1", _smtp.Port))
                Assert.False((bool)Reflect.Call(RelaySettings(_smtp.Port), "MyCertValidationCb", client, null, null,
                    System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch));
        }

        [Fact]
        public void AlertToAPortWhereNothingListensEndsFailedAfterTheRetries()
        {
            // Binding to port 0 lets the system pick a free port. Stopping the listener leaves
            // that port with nobody listening, so connections to it are refused.
            TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            int port = ((IPEndPoint)unused.LocalEndpoint).Port;
            unused.Stop();
            EmailAlertSingleton.Save(RelaySettings(port));
            // Two retries keep the test short, and the failed message must report exactly that
            // count.
            Settings.Default.EmailAlertRetries = 2;

            EmailAlertQueue.AddMessage("refused", "Nobody hears this", "");

            EmailAlertQueue.Message failed = WaitForEnd("refused");
            Assert.Equal(State.SEND_FAILED, failed.State);
            Assert.Equal(2, failed.Retries);
        }

        [Fact]
        public void AlarmAlertTellsTheSensorLimitAndTimes()
        {
            EmailAlertSingleton.Save(RelaySettings(_smtp.Port));
            // A fixed start lets the expected mail text be written out. The end range begins one
            // hour later and closes two hours later.
            DateTime start = new DateTime(2024, 5, 6, 7, 8, 9);

            EmailAlertAlarmQueue.AddMessage("alarm", "New alarm.", 7, 1, 0, AlarmLimit.HIGH,
                EmailAlertAlarmQueue.TimeType.EXACT, start, start, EmailAlertAlarmQueue.TimeType.RANGE, start.AddHours(1), start.AddHours(2));

            string mail = _smtp.WaitForMessage(10000);
            Assert.Contains("Sensor 2, channel 1", mail);
            Assert.Contains("Above the high limit", mail);
            Assert.Contains("Started: 2024-05-06 07:08:09", mail);
            Assert.Contains("Ended: between 2024-05-06 08:08:09 and 2024-05-06 09:08:09", mail);
            Assert.Equal(State.SENT, WaitForEnd("alarm").State);
        }

        [Fact]
        public void DisabledAlertsSendNothing()
        {
            EmailAlert settings = RelaySettings(_smtp.Port);
            settings.AlertsEnabled = false;
            EmailAlertSingleton.Save(settings);

            EmailAlertQueue.AddMessage("disabled", "Not sent", "");
            EmailAlertAlarmQueue.AddMessage("disabled alarm", "Not sent", 1, 0, 0, AlarmLimit.LOW, EmailAlertAlarmQueue.TimeType.UNKNOWN,
                DateTime.Now, DateTime.Now, EmailAlertAlarmQueue.TimeType.UNKNOWN, DateTime.Now, DateTime.Now);

            // With alerts disabled, neither queue records a message, and the listener gets nothing
            // within 300 ms.
            Assert.DoesNotContain(EmailAlertLog.GetMessages(), m => m.Summary.StartsWith("disabled"));
            Assert.Null(_smtp.WaitForMessage(300));
        }
    }
}
