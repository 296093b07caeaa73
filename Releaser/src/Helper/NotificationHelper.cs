/*
 * Emails a build result to the configured addresses, with a subject naming the workstation. When
 * no settings are passed, it loads them itself. A load exception or a null settings object ends
 * the call without sending. Load and send failures are written to logHelper only when it is not
 * null, so with no helper they pass silently.
 */
using System;
using System.Linq;
using EAS.DevExpressGenericDialogs.Helper;
using Releaser.Model.Settings;
using SystemInformations.SessionManager;
using EasDataTransfer.DTO.Common;
using MailSender;

namespace Releaser.Helper
{
    public static class NotificationHelper
    {
        #region Methods

        public static void NotifyWithEmail(Settings settings, OperationResult result, LogHelper logHelper)
        {
            if (settings == null)
            {
                try
                {
                    settings = SettingsHelper.LoadSettings();
                }
                catch (Exception e)
                {
                    if (logHelper != null)
                        logHelper.AddLog("could not load settings. notification not send", LogType.Error);
                    return;
                }
            }

            if(settings == null)return;
            
            // Receivers are separated by ','. A send failure comes back through the error output
            // and is logged, not thrown.
            if (!EmailSender.SendMail(settings.EmailNotificationSettings.Server,
                    settings.EmailNotificationSettings.EmailAdressesList,
                    result.ToEmailMessage(), $"Releaser result on machine: {SessionVariables.Instance.WorkstationName}", out string error))
            {
                if (logHelper != null)
                    logHelper.AddLog($"failed sending notifcation message due to {error}", LogType.Error);
            }
        }

        #endregion
    }
}
