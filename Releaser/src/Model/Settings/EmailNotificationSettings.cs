/*
 * Holds whether email notification is on and which addresses to notify. The addresses are stored
 * as one comma-separated string with a list view over it, and a mail server definition is built
 * from fixed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using MailSender.Model;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class EmailNotificationSettings
    {
        
        public bool EmailNotificationEnabled { get; set; }
        public bool NotifyEmail { get; set; }

        public string EmailAdresses { get; set; }

        /// <summary>
        /// Not serialized. Reading splits EmailAdresses on commas without trimming or dropping
        /// empty parts, so "a, b" yields "a" and " b", and null yields null. Writing joins with
        /// commas; assigning null throws ArgumentNullException.
        /// </summary>
        [XmlIgnore]
        public List<string> EmailAdressesList
        {
            get => EmailAdresses?.Split(',').ToList();
            set => EmailAdresses = string.Join(",", value);
        }

        /// <summary>
        /// Builds a new server object with fixed host, credentials and port on every read; with no
        /// setter, XmlSerializer does not write it.
        /// </summary>
        public MailSenderServer Server
        {
            get
            {
                return new MailSenderServer
                {
                    Server = @"smtp.1und1.de",
                    Credentials = new NetworkCredential("releaser@mail.example", "<smtp-password>"),
                    Port = 25
                };
            }
        }
    }
}
