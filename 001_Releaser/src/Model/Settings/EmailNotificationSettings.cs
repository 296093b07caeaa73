using System;
using System.Collections.Generic;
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
        /// Not serialized; derived from EmailAdresses after loading.
        /// </summary>
        [XmlIgnore]
        public List<string> EmailAdressesList { get; set; }

        /// <summary>
        /// Each read builds a new server object.
        /// </summary>
        public MailSenderServer Server => new MailSenderServer(Crypto.SecureStrings.SecureStringManager.SecurePassword(Crypto.AdGpPassword.B));
    }
}
