/*
 * Lets the user write an e-mail, optionally with a printout attached, and sends it over SMTP using
 * the Mail settings. Create declares the fields that the other methods read and write through the
 * indexer. Open then calls Prepare, which fills in the last recipient and, when a printout was
 * given, the subject, file name and an HTML attachment with every rendered page embedded as a PNG
 * image. Commit builds the SMTP client and message from the settings and field values. Only after
 * a successful send does it save the recipient and mark the editor as committed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Edytor wiadomości e-mail z wydrukiem w załączniku, wysyłanej przez serwer SMTP z ustawień sekcji Mail.
    /// </summary>
    public class SendMail : Editor
    {
        /// <summary>
        /// Null when the parameterless constructor is used, and then Prepare fills in only the
        /// recipient.
        /// </summary>
        private readonly PrintItem printItem;
        /// <summary>
        /// Passed to PrintManager.Render, so it decides the orientation of the rendered page
        /// images.
        /// </summary>
        private readonly bool landscape;

        /// <summary>
        /// Konstruktor wiadomości bez załącznika
        /// </summary>
        public SendMail()
        {
            Title = "wiadomość e-mail";
            ImageFileName = "www.png";
        }

        /// <summary>
        /// Konstruktor wiadomości z wydrukiem w załączniku
        /// </summary>
        /// <param name="printItem">Wydruk</param>
        /// <param name="landscape">Orientacja pozioma stron wydruku</param>
        public SendMail(PrintItem printItem, bool landscape)
            : this()
        {
            this.printItem = printItem;
            this.landscape = landscape;
        }

        protected override void Create()
        {
            // Field keys declared here (RECIPIENT, CC, SUBJECT, CONTENT, FILENAME) are the names
            // Prepare and Commit use through the indexer.
            AddSection("Wiadomość");
            AddDataField("Do", "RECIPIENT", EditorFieldType.EMail, true);
            AddDataField("DW", "CC", EditorFieldType.EMail);
            AddDataField("Temat", "SUBJECT", EditorFieldType.String, true);
            AddDataField("Treść", "CONTENT", EditorFieldType.LongText);
            AddDataField("Załącznik", "FILENAME", EditorFieldType.String);
        }

        public override void Open()
        {
            base.Open();
            // Prepare runs on every Open, so the recipient is read again from the settings and the
            // attachment is rebuilt each time.
            Prepare();
            // The attachment name is derived from the print title in Prepare, so it is shown but
            // not editable.
            this["FILENAME"].Enabled = false;
        }

        /// <summary>
        /// Przygotuj wiadomość: ostatniego odbiorcę, temat i wydruk jako załącznik (strony wydruku w pliku HTML).
        /// </summary>
        public void Prepare()
        {
            // Commit stores this value only after a successful send, so the form starts with the
            // last recipient that worked.
            this["RECIPIENT"].Value = Settings.ReadString("Mail", "Recipient", "");
            if (printItem == null)
            {
                return;
            }

            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>");
            // Each page is encoded to PNG in memory and then disposed, so only one page image is
            // held at a time.
            foreach (Image page in printItem.PrintManager.Render(landscape))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    page.Save(memoryStream, ImageFormat.Png);
                    // The page image is inlined as a base64 data URI, so the HTML file has no
                    // external files. The 100% width scales it to the page, and the page break
                    // keeps one printed page per sheet.
                    html.Append("<img style=\"width:100%;page-break-after:always\" src=\"data:image/png;base64," + Convert.ToBase64String(memoryStream.ToArray()) + "\">");
                }
                page.Dispose();
            }
            html.Append("</body></html>");

            this["SUBJECT"].Value = printItem.PrintManager.Title;
            // The .html extension matches the text/html type the attachment is created with in
            // Commit.
            this["FILENAME"].Value = Utils.ToFileName(printItem.PrintManager.Title) + ".html";
            this["ATTACHMENT"].Value = html.ToString();
        }

        /// <summary>
        /// Wyślij wiadomość przez serwer SMTP.
        /// </summary>
        public override void Commit()
        {
            try
            {
                // Server and port come from the Mail settings section. The port is 25 when none is
                // set.
                using (SmtpClient smtpClient = new SmtpClient(Settings.ReadString("Mail", "Server", ""), Settings.ReadInt("Mail", "Port", 25)))
                using (MailMessage mailMessage = new MailMessage(Settings.ReadString("Main", "Email", ""), this["RECIPIENT"].AsString, this["SUBJECT"].AsString, this["CONTENT"].AsString))
                {
                    smtpClient.EnableSsl = Settings.ReadBool("Mail", "SSL", false);
                    // Credentials are attached only when a user name is configured. An empty user
                    // means the client sends no credentials.
                    if (Settings.ReadString("Mail", "User", "") != "")
                    {
                        smtpClient.Credentials = new NetworkCredential(Settings.ReadString("Mail", "User", ""), Settings.ReadString("Mail", "Password", ""));
                    }
                    if (!this["CC"].IsNull)
                    {
                        // MailAddressCollection.Add also accepts several addresses separated by
                        // commas.
                        mailMessage.CC.Add(this["CC"].AsString);
                    }
                    if (!this["ATTACHMENT"].IsNull)
                    {
                        // The HTML text becomes a UTF-8 attachment named after the FILENAME field.
                        mailMessage.Attachments.Add(Attachment.CreateAttachmentFromString(this["ATTACHMENT"].AsString, this["FILENAME"].AsString, Encoding.UTF8, "text/html"));
                    }
                    smtpClient.Send(mailMessage);
                }
            }
            catch (Exception exception)
            {
                // GetBaseException shows the innermost cause, such as a connection error, rather
                // than the outer SMTP wrapper. The return leaves the mode and the Modified flag
                // untouched so the user can correct the data and retry.
                Controller.Error("Nie udało się wysłać wiadomości (" + exception.GetBaseException().Message + "). Sprawdź ustawienia serwera poczty w Konfiguracji w zakładce Poczta e-mail.");
                return;
            }
            // Reached only when Send did not throw, so a failed address is never remembered as the
            // last recipient.
            Settings.WriteString("Mail", "Recipient", this["RECIPIENT"].AsString);
            EditorMode = EditorMode.Commited;
            Modified = false;
        }
    }
}
