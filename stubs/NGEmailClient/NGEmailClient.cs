// Stands in for the desktop mail client that the application hands its messages to. Each message is
// written into the outbox folder named by the setting /appconfig/settings/email/outbox-folder: one new
// folder per message holding message.txt (recipients, subject, attachment names and body) and a copy of
// each attachment. A message that cannot be written raises an exception.
using System;
using System.Collections;
using System.IO;
using System.Text;
using DorriLia;

namespace NGEmailClient
{
    /// <summary>
    /// Hands messages with attachments to the mail client (here: writes them into the outbox folder).
    /// </summary>
    public class EmailClient
    {
        /// <summary>
        /// A mail client.
        /// </summary>
        public EmailClient()
        {
        }

        /// <summary>
        /// Writes the message and its attachments into a new folder of the outbox.
        /// </summary>
        public void SendEmail(ArrayList recipients, string subject, ArrayList attachmentPaths, string body)
        {
            string outbox = Environment.ExpandEnvironmentVariables(ApplicationResource.GetManager().GetSettingNode("/appconfig/settings/email/outbox-folder"));
            if (outbox == "")
            {
                throw new InvalidOperationException("No outbox folder is set.");
            }
            string folder = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            StringBuilder message = new StringBuilder();
            message.AppendLine("To: " + string.Join("; ", recipients.ToArray()));
            message.AppendLine("Subject: " + subject);
            foreach (string attachment in attachmentPaths)
            {
                File.Copy(attachment, Path.Combine(folder, Path.GetFileName(attachment)));
                message.AppendLine("Attachment: " + Path.GetFileName(attachment));
            }
            message.AppendLine();
            message.Append(body);
            File.WriteAllText(Path.Combine(folder, "message.txt"), message.ToString());
        }
    }
}
