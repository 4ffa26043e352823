/*
 * Emails an alert message using the inherited configuration element for its settings and its
 * stored password. Each Send overload appends the configured Body to the message and then takes
 * one of two paths. Without a configured SMTP server, each recipient gets its own send, either
 * straight to a bracketed server literal or through EmailSender. With a configured server, one
 * message goes through SmtpClient while a certificate callback is installed process-wide. Failures
 * are gathered as text and thrown together as one Exception once every attempt is done.
 */
using System;
using System.Linq;
using System.Security;
using System.Net;
using System.Net.Mail;
using QiHe.CodeLib.Net;
using System.Security.Authentication;
using System.Xml.Schema;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Net.Security;

namespace TView
{
    public class EmailAlert : EmailAlertConfiguration
    {
        /// <summary>
        /// The password is kept only as the text in _SmtpPassword: a get returns DecryptString of
        /// that text, and a set stores EncryptString of the given value.
        /// </summary>
        public SecureString SmtpPassword
        {
            get => StringEncrypt.DecryptString(_SmtpPassword);
            set => _SmtpPassword = StringEncrypt.EncryptString(value);
        }

	// delegate to get user's decision as to whether to accept certificate exception
	public delegate bool StoreX509CertificateExceptionDelegate(object sender, X509Certificate certificate, X509Chain chain);

	// this is the callback that is invoked if the certificate has a exception
	// to allow the user to store it
	public event StoreX509CertificateExceptionDelegate StoreX509CertificateException;

	/// <summary>
	/// Storing the empty password through the setter replaces the raw empty text left by the base
	/// constructor with its encrypted form.
	/// </summary>
	public EmailAlert()
        {
            SmtpPassword = StringEncrypt.ToSecureString("");
	    StoreX509CertificateException = null;
        }

        public EmailAlert(EmailAlertConfiguration email_alert_configuration) : base(email_alert_configuration)
        {
            // The base constructor copies the stored text as it is; decrypting it and assigning
            // through the setter passes it through encryption once more before it is kept.
            SmtpPassword = StringEncrypt.DecryptString(_SmtpPassword);
        }

	public void Send(string message)
        {
            string exception = "";

            // The body is the message, three line breaks, then the configured Body; for example
            // "Disk low" with Body "footer" gives "Disk low", three breaks, "footer".
            string body = message + Environment.NewLine + Environment.NewLine + Environment.NewLine + Body;

	    if (!UseSmtpServer)
	    {
            	foreach (string sendto in EmailAlertConfiguration.getSendToList(SendTo))
            	{
               	    bool email_sent = false;
               	    try
               	    {
                        string domain = EmailSender.GetDomainName(sendto);

			if (domain.Length > 2 && domain[0] == '[' && domain[domain.Length - 1] == ']')
			{
			    string server = domain.Substring(1,domain.Length-2);
			    using (SmtpClient client = new SmtpClient(server, EmailSender.SmtpPort))
			        client.Send(ReplyToAddress, sendto, Subject, body);
			    email_sent = true;
			}
                    }
               	    catch (System.Threading.ThreadAbortException)
               	    {
               	        // Rethrown first so the general handler below does not fold an abort of
               	        // the sending thread into the error text.
               	        throw;
               	    }
               	    catch (Exception e1)
               	    {
               	        exception += "Unable to send email to " + sendto + ": " + e1.ToString() + Environment.NewLine + e1.StackTrace + Environment.NewLine;
                        // Marked as sent so that a recipient whose direct send threw is not tried
                        // again through EmailSender; the failure is only recorded.
                        email_sent = true;
               	    }

                    if (!email_sent)
               	    {
                            // A false return is recorded as a failure. An exception from this call
                            // is not caught here, so it leaves Send at once and drops the errors
                            // gathered for earlier recipients.
                            if (!EmailSender.Send(ReplyToAddress, sendto, Subject, body))
                                exception += "Send of email to address " + sendto + " failed." + Environment.NewLine;
               	    }
            	}
	    }
	    else
	    {
                // ServicePointManager's callback is static and process-wide, so while it is set it
                // validates every TLS connection in the process; the outer finally sets it back to
                // null even when sending fails.
                ServicePointManager.ServerCertificateValidationCallback = MyCertValidationCb;

		try
		{
               	    // All recipients are joined into one string; for example a@x and "Ops" <b@y>
               	    // become a@x, "Ops" <b@y>, and one message goes to everyone.
               	    string mailTo = "";
               	    foreach (string sendto in EmailAlertConfiguration.getSendToList(SendTo))
               	    {
               	        if (mailTo.Length > 0)
               	            mailTo += ", ";
               	        mailTo += sendto;
               	    }
               	    SmtpClient smtp = new SmtpClient(SmtpServer, SmtpPort);
               	    smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
               	    smtp.UseDefaultCredentials = SmtpUseDefaultCredentials;
               	    smtp.EnableSsl = SmtpUseSSL;
               	    // Explicit credentials are set only when default credentials are off and a
               	    // username or password is present; otherwise the client keeps its
               	    // default-credential setting and gets no NetworkCredential.
               	    if (!SmtpUseDefaultCredentials &&
               	        (SmtpUsername.Length > 0 || SmtpPassword.Length > 0))
               	    {
               	        smtp.Credentials = new NetworkCredential(SmtpUsername, SmtpPassword);
               	    }

               	    MailMessage mail = null;

		    try
		    {
               	        mail = new MailMessage(ReplyToAddress, mailTo, Subject, body);
               	        smtp.Send(mail);
		    }
               	    catch (System.Threading.ThreadAbortException)
               	    {
               	        throw;
               	    }
               	    catch (AuthenticationException e5)
               	    {
               	        // An AuthenticationException is reported with a fixed note about the
               	        // server certificate in place of a stack trace.
               	        exception += "Unable to send email: " + e5.ToString() + Environment.NewLine + "The SMTP server's certificate is invalid";
               	    }
               	    catch (Exception e5)
               	    {
               	        exception += "Unable to send email: " + e5.ToString() + Environment.NewLine + e5.StackTrace + Environment.NewLine;
               	    }
		    finally
		    {
                        if (mail != null) mail.Dispose();
			// An error while disposing the client is swallowed, so the gathered error text still
			// reaches the throw at the end.
			try
			{
                            smtp.Dispose();
			}
			catch {}
		    }
		}
		finally
		{
                    ServicePointManager.ServerCertificateValidationCallback = null;
		}
	    }

            if (exception.Length > 0)
                throw new Exception(exception);
        }

        /// <summary>
        /// Follows the same two paths as the other overload, but for the one given address, which
        /// is used as it is without getSendToList splitting.
        /// </summary>
        public void Send(string message, string address)
        {
            string exception = "";

            string body = message + Environment.NewLine + Environment.NewLine + Environment.NewLine + Body;

	    if (!UseSmtpServer)
	    {
               	bool email_sent = false;
               	try
               	{
                    string domain = EmailSender.GetDomainName(address);

		    if (domain.Length > 2 && domain[0] == '[' && domain[domain.Length - 1] == ']')
		    {
			string server = domain.Substring(1,domain.Length-2);
			using (SmtpClient client = new SmtpClient(server, EmailSender.SmtpPort))
			    client.Send(ReplyToAddress, address, Subject, body);
			email_sent = true;
		    }
                }
               	catch (System.Threading.ThreadAbortException)
               	{
               	    throw;
               	}
               	catch (Exception e1)
               	{
               	    exception += "Unable to send email to " + address + ": " + e1.ToString() + Environment.NewLine + e1.StackTrace + Environment.NewLine;
                    email_sent = true;
               	}

                if (!email_sent)
               	{
                    if (!EmailSender.Send(ReplyToAddress, address, Subject, body))
                        exception += "Send of email to address " + address + " failed." + Environment.NewLine;
               	}
	    }
	    else
	    {
               	ServicePointManager.ServerCertificateValidationCallback = MyCertValidationCb;

		try
		{
               	    SmtpClient smtp = new SmtpClient(SmtpServer, SmtpPort);
               	    smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
               	    smtp.UseDefaultCredentials = SmtpUseDefaultCredentials;
               	    smtp.EnableSsl = SmtpUseSSL;
               	    if (!SmtpUseDefaultCredentials &&
               	        (SmtpUsername.Length > 0 || SmtpPassword.Length > 0))
               	    {
               	        smtp.Credentials = new NetworkCredential(SmtpUsername, SmtpPassword);
               	    }

               	    MailMessage mail = null;

		    try
		    {
               	        mail = new MailMessage(ReplyToAddress, address, Subject, body);
               	        smtp.Send(mail);
		    }
               	    catch (System.Threading.ThreadAbortException)
               	    {
               	        throw;
               	    }
               	    catch (AuthenticationException e5)
               	    {
               	        exception += "Unable to send email: " + e5.ToString() + Environment.NewLine + "The SMTP server's certificate is invalid";
               	    }
               	    catch (Exception e5)
               	    {
               	        exception += "Unable to send email: " + e5.ToString() + Environment.NewLine + e5.StackTrace + Environment.NewLine;
               	    }
		    finally
		    {
                        if (mail != null) mail.Dispose();
			try
			{
                            smtp.Dispose();
			}
			catch {}
		    }
		}
		finally
		{
               	    ServicePointManager.ServerCertificateValidationCallback = null;
		}
	    }

            if (exception.Length > 0)
                throw new Exception(exception);
        }

        // returns true to trust invalid certificate exception sender else fire event to do so
        private bool MyCertValidationCb(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            //If the certificate is a valid, signed certificate, return true.
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }
            //If there are errors in the certificate chain, look at each error to determine the cause.
            else if (((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors))
            {
   		// A certificate with chain errors is decided here even if its name also mismatches,
   		// because this branch is tested first. It is accepted if it is already in the current
   		// user's personal store. Otherwise the StoreX509CertificateException subscriber decides,
   		// and a yes adds it to that store so later connections to the same server are accepted
   		// without asking. With no subscriber the certificate is refused.
   		X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
		store.Open(OpenFlags.ReadWrite);
		if (store.Certificates.Contains(certificate))
		{
		    return true;
		}

		if (Object.ReferenceEquals(StoreX509CertificateException,null))
		    return false;

		if (StoreX509CertificateException(this, certificate, chain))
		{
		    store.Add(new X509Certificate2(certificate));
		    return true;
		}

		return false;

            }
            //Bypass certificates with RemoteCertificateNameMismatch when run on an intranet.
            else if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) 
            {
                // Only a web request has an address to place in a zone; the mail client's
                // connection is refused.
                HttpWebRequest request = sender as HttpWebRequest;
                if (request == null)
                    return false;
                Zone zone = Zone.CreateFromUrl(request.RequestUri.ToString());
                // A name mismatch is excused only when the request URL falls in the Intranet or
                // MyComputer zone; any other zone refuses it.
                if (zone.SecurityZone == System.Security.SecurityZone.Intranet || zone.SecurityZone == System.Security.SecurityZone.MyComputer)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            //If none of the previous cases are true, return false.
            else
            {
                // Reached only when RemoteCertificateNotAvailable is the sole flag set.
                return false;
            }
        }
    }
}
