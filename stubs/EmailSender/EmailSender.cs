// A small replacement for the outside mail library's QiHe.CodeLib.Net.EmailSender, written from its
// callers in src/EmailAlert.cs: direct delivery of one message to the recipient domain's mail
// server, found through its MX records (DnsClient), or the domain's own host when it has none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using DnsClient;

namespace QiHe.CodeLib.Net
{
    public static class EmailSender
    {
        /// <summary>
        /// The port the mail servers are spoken to on.
        /// </summary>
        public static int SmtpPort { get; set; } = 25;

        /// <summary>
        /// The domain of an address, "user@domain" or "Name &lt;user@domain&gt;"; an address literal
        /// keeps its brackets ("[127.0.0.1]").
        /// </summary>
        public static string GetDomainName(string address)
        {
            int open = address.LastIndexOf('<');
            int close = address.LastIndexOf('>');
            if (open >= 0 && close > open)
                address = address.Substring(open + 1, close - open - 1);
            int at = address.LastIndexOf('@');
            return address.Substring(at + 1).Trim();
        }

        /// <summary>
        /// Sends the message to the servers of the recipient's domain in turn, best MX first; true
        /// once one of them has taken it.
        /// </summary>
        public static bool Send(string from, string to, string subject, string body)
        {
            foreach (string server in GetMailServers(GetDomainName(to)))
            {
                try
                {
                    using (SmtpClient client = new SmtpClient(server, SmtpPort))
                    {
                        client.Send(from, to, subject, body);
                    }
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        private static List<string> GetMailServers(string domain)
        {
            if (domain.Length > 2 && domain[0] == '[' && domain[domain.Length - 1] == ']')
                return new List<string> { domain.Substring(1, domain.Length - 2) };

            List<string> servers = new List<string>();
            try
            {
                IDnsQueryResponse response = new LookupClient().Query(domain, QueryType.MX);
                servers = response.Answers.MxRecords()
                    .OrderBy(mx => mx.Preference)
                    .Select(mx => mx.Exchange.Value.TrimEnd('.'))
                    .Where(name => name.Length > 0)
                    .ToList();
            }
            catch (Exception)
            {
            }
            // No mail exchanger: the domain's own host takes the mail.
            if (servers.Count == 0)
                servers.Add(domain);
            return servers;
        }
    }
}
