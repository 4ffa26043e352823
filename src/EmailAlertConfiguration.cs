/*
 * Holds the email alert settings as a .NET configuration element and splits the recipient string
 * into addresses. The section class exposes one EmailAlertConfiguration element, and each of that
 * element's properties reads and writes through the base indexer by name. One constructor fills in
 * defaults and the other copies every setting from another instance. getSendToList is the static
 * parser that EmailAlert uses to turn SendTo into separate recipients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;

namespace TView
{
    public class EmailAlertConfigurationSection : ConfigurationSection
    {
        public EmailAlertConfigurationSection()
        {
        }
	
	[ConfigurationProperty("EmailAlertConfiguration")]
	public EmailAlertConfiguration EmailAlertConfiguration
	{
	    get => (EmailAlertConfiguration)this["EmailAlertConfiguration"];
	    set => this["EmailAlertConfiguration"] = value;
	}
    }

    public class	EmailAlertConfiguration : ConfigurationElement
    {
        /// <summary>
        /// The defaults are: alerts off, direct delivery rather than a configured server, port 25,
        /// default credentials on, SSL off and every text setting empty. The password text is set
        /// raw here, not through EncryptString.
        /// </summary>
        public EmailAlertConfiguration()
        {
            AlertsEnabled = false;
            SmtpServer = "";
            SmtpPort = 25;
            UseSmtpServer	= false;
            SmtpUseDefaultCredentials = true;
            SmtpUsername = "";
            _SmtpPassword = "";
            SmtpUseSSL = false;
            ReplyToAddress = "";
            Subject = "";
            Body = "";
	    SendTo = "";
        }

	public EmailAlertConfiguration(EmailAlertConfiguration source)
	{
            AlertsEnabled		= source.AlertsEnabled;
            SmtpServer			= source.SmtpServer;
            SmtpPort			= source.SmtpPort;
            UseSmtpServer		= source.UseSmtpServer;
            SmtpUseDefaultCredentials	= source.SmtpUseDefaultCredentials;
            SmtpUsername	 	= source.SmtpUsername;
            // The password is copied in its stored form, without decrypting it.
            _SmtpPassword		= source._SmtpPassword;
            SmtpUseSSL			= source.SmtpUseSSL;
            ReplyToAddress		= source.ReplyToAddress;
            Subject			= source.Subject;
            Body			= source.Body;
            SendTo			= source.SendTo;
	}

        [ConfigurationProperty("AlertsEnabled", IsRequired = false)]
        public bool AlertsEnabled
        {
            get => (bool)this["AlertsEnabled"];
            set
            {
                // When Properties has no entry of this name yet, a new property is added with the
                // value as its default instead of being set through the indexer. Once the entry
                // exists, values go through the indexer, and every setter in this class follows
                // the same pattern.
                if (!Properties.Contains("AlertsEnabled"))
                    Properties.Add(new ConfigurationProperty("AlertsEnabled", typeof(bool), value));
                else
                    this["AlertsEnabled"] = value;
            }
        }

        [ConfigurationProperty("UseSmtpServer", IsRequired = false)]
        public bool UseSmtpServer
        {
            get => (bool)this["UseSmtpServer"];
            set
            {
                if (!Properties.Contains("UseSmtpServer"))
                    Properties.Add(new ConfigurationProperty("UseSmtpServer", typeof(bool), value));
                else
                    this["UseSmtpServer"] = value;
            }
        }

        [ConfigurationProperty("SmtpServer", IsRequired = false)]
        public string SmtpServer
        {
            get => (string)this["SmtpServer"];
            set
            {
                if (!Properties.Contains("SmtpServer"))
                    Properties.Add(new ConfigurationProperty("SmtpServer", typeof(string), value));
                else
                    this["SmtpServer"] = value;
            }
        }

        [ConfigurationProperty("SmtpPort", IsRequired = false)]
        public int	SmtpPort
        {
            get => (int)this["SmtpPort"];
            set
            {
                if (!Properties.Contains("SmtpPort"))
                    Properties.Add(new ConfigurationProperty("SmtpPort", typeof(int), value));
                else
                    this["SmtpPort"] = value;
            }
        }

        [ConfigurationProperty("SmtpUseDefaultCredentials", IsRequired = false)]
        public bool SmtpUseDefaultCredentials
        {
            get => (bool)this["SmtpUseDefaultCredentials"];
            set
            {
                if (!Properties.Contains("SmtpUseDefaultCredentials"))
                    Properties.Add(new ConfigurationProperty("SmtpUseDefaultCredentials", typeof(bool), value));
                else
                    this["SmtpUseDefaultCredentials"] = value;
            }
        }

        [ConfigurationProperty("SmtpUsername", IsRequired = false)]
        public string SmtpUsername
        {
            get => (string)this["SmtpUsername"];
            set
            {
                if (!Properties.Contains("SmtpUsername"))
                    Properties.Add(new ConfigurationProperty("SmtpUsername", typeof(string), value));
                else
                    this["SmtpUsername"] = value;
            }
        }

	[ConfigurationProperty("_SmtpPassword", IsRequired = false)]
	protected string _SmtpPassword
        {
            // Protected, so only this element and its subclasses read the stored text; EmailAlert
            // exposes it as a SecureString.
            get => (string)this["_SmtpPassword"];
            set
            {
                if (!Properties.Contains("_SmtpPassword"))
                    Properties.Add(new ConfigurationProperty("_SmtpPassword", typeof(string), value));
                else
                    this["_SmtpPassword"] = value;
            }
	}

        [ConfigurationProperty("SmtpUseSSL", IsRequired = false)]
        public bool SmtpUseSSL
        {
            get => (bool)this["SmtpUseSSL"];
            set
            {
                if (!Properties.Contains("SmtpUseSSL"))
                    Properties.Add(new ConfigurationProperty("SmtpUseSSL", typeof(bool), value));
                else
                    this["SmtpUseSSL"] = value;
            }
        }

        /// <summary>
        /// ReplyToAddress, Subject, Body and SendTo are marked required, unlike the other settings.
        /// </summary>
        [ConfigurationProperty("ReplyToAddress", IsRequired = true)]
        public string ReplyToAddress
        {
            get => (string)this["ReplyToAddress"];
            set
            {
                if (!Properties.Contains("ReplyToAddress"))
                    Properties.Add(new ConfigurationProperty("ReplyToAddress", typeof(string), value));
                else
                    this["ReplyToAddress"] = value;
            }
        }

        [ConfigurationProperty("Subject", IsRequired = true)]
        public string Subject
        {
            get => (string)this["Subject"];
            set
            {
                if (!Properties.Contains("Subject"))
                    Properties.Add(new ConfigurationProperty("Subject", typeof(string), value));
                else
                    this["Subject"] = value;
            }
        }

        [ConfigurationProperty("Body", IsRequired = true)]
        public string Body
        {
            get => (string)this["Body"];
            set
            {
                if (!Properties.Contains("Body"))
                    Properties.Add(new ConfigurationProperty("Body", typeof(string), value));
                else
                    this["Body"] = value;
            }
        }

	// The sendTo item can be a comma separated list of addresses.  Putting a quote around the address will allow
	// you to have a name before the email address to make some mail systems happy.  For example:
	// "Administrator <address>"
        [ConfigurationProperty("SendTo", IsRequired = true)]
        public string SendTo
        {
            get => (string)this["SendTo"];
            set
            {
                if (!Properties.Contains("SendTo"))
                    Properties.Add(new ConfigurationProperty("SendTo", typeof(string), value));
                else
                    this["SendTo"] = value;
            }
        }

	/// <summary>
	/// Splits on commas outside double quotes, trims each piece and drops empty ones; quotes and
	/// backslashes stay in the pieces. For example, a@x, "Ops, Admin" &lt;b@y&gt;, gives a@x and
	/// "Ops, Admin" &lt;b@y&gt;: the quoted comma is kept and the trailing empty piece is dropped.
	/// An empty string gives an empty list.
	/// </summary>
	public static List<string> getSendToList(string SendTo)
	{
	    List<string> SendToAddressList = new	List<string>();

	    int first = 0;
	    bool quote = false;
	    bool backslash = false;
	    for (int index = 0; index < SendTo.Length; index++)
	    {
		char c = SendTo[index];
		if (c == '\\')  // escape char allows escaping commas and quotes
	        {
		    // Backslashes count only inside quotes, where each one flips the flag, so two in a row
		    // cancel out; outside quotes they are ordinary characters.
		    if (quote)
	    		backslash = !backslash;
		}
		else if (c == '"')
		{
		    // A quote while the flag is set counts as escaped: it clears the flag and leaves the
		    // quote state unchanged. The flag stays set across other characters until a quote or
		    // another backslash clears it.
		    if (backslash)
			backslash = !backslash;
		    else
    			quote = !quote;
		}
		else if (c == ',' && !quote)
		{
		    // The piece runs from first up to but not including the comma; first then moves just
		    // past the comma.
		    string sendto = SendTo.Substring(first,index-first).Trim();
		    if (sendto.Length > 0)
		        SendToAddressList.Add(sendto);
		    first = index+1;
		    backslash = false;
		}
	    }

	    // Whatever follows the last separating comma, or the whole string when there is none,
	    // becomes the final entry. A quote that is never closed keeps the rest of the string as
	    // one entry.
	    string last = SendTo.Substring(first,SendTo.Length-first).Trim();
	    if (last.Length > 0)
		SendToAddressList.Add(last);

	    return SendToAddressList;
	}
    }
}
