// Stand-in for the maker's MailSender library, which no package registry serves: only the members Releaser calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using MailSender.Model;

namespace MailSender.Model
{
    /// <summary>The SMTP server a mail is sent through.</summary>
    public class MailSenderServer
    {
        public string Server { get; set; }

        public int Port { get; set; }

        /// <summary>Login at the server; its user name is also the sender address.</summary>
        public NetworkCredential Credentials { get; set; }
    }
}

namespace MailSender
{
    public static class EmailSender
    {
        /// <summary>
        /// Sends a plain-text mail to every receiver through the given server. Returns false with
        /// the reason in error when it could not be sent.
        /// </summary>
        public static bool SendMail(MailSenderServer server, List<string> receivers, string message, string subject, out string error)
        {
            try
            {
                using var mail = new MailMessage { From = new MailAddress(server.Credentials.UserName), Subject = subject, Body = message };
                foreach (var receiver in receivers.Where(x => !string.IsNullOrWhiteSpace(x)))
                    mail.To.Add(receiver.Trim());
                using var client = new SmtpClient(server.Server, server.Port) { Credentials = server.Credentials };
                client.Send(mail);
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
    }
}
