/*
 * Sends a print item by e-mail, choosing the method from the integer setting "Way" in the "Mail"
 * section. Ways 0 and 2 open this editor form and succeed only when the editor ends committed. Way
 * 1 skips the form: it prepares the message, saves the attachment to a file and shows a MAPI mail
 * popup. Every successful path calls the print module's AfterSendMail hook.
 */
using System;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    public class FormSendMail : FormEditor
	{
		//---------------------------------------------------------------
		PrintItem printItem = null;
		//---------------------------------------------------------------

		public FormSendMail()
		{
			Editor = new SendMail();
			this.DefaultWidth = Schemas.Scale(320);
		}

		//---------------------------------------------------------------

		public FormSendMail(PrintItem printItem, bool landscape)
		{
			this.printItem = printItem;
			Editor = new SendMail(printItem, landscape);
			this.DefaultWidth = Schemas.Scale(320);
		}

		//---------------------------------------------------------------

		override protected void FormShown(object sender, EventArgs e)
		{
			this.Text = "E-mail: \"" + printItem.PrintManager.Title + "\"";
			// Focus goes to the first empty field, recipient before content; if both are filled,
			// the send button gets focus.
			if (Editor["RECIPIENT"].IsNull == true)
				this.ActiveControl = GetControl("RECIPIENT");
			else if (Editor["CONTENT"].IsNull == true)
				this.ActiveControl = GetControl("CONTENT");
			else
				this.ActiveControl = buttonSave;
			// Cleared after the form is set up, so values the constructor prefilled do not count
			// as user changes.
			Editor.Modified = false;
		}

		//---------------------------------------------------------------

		public static bool OpenSendMail(PrintItem printItem, bool landscape)
		{
			// Any value other than 0, 1 or 2 falls to the default branch and returns false.
			int way = Settings.ReadInt("Mail", "Way");
			switch (way)
			{
				case 0:
				case 2:
					FormSendMail form = new FormSendMail(printItem, landscape);
					form.Open();
					if (form.Editor.EditorMode == EditorMode.Commited)
					{
						if (printItem != null && printItem.PrintModule != null)
							printItem.PrintModule.AfterSendMail();
						FormMessageBox.Information("Wiadomość została wysłana.");
						return true;
					}
					break;
				case 1:
					SendMail sendMail = new SendMail(printItem, landscape);
					sendMail.Prepare();
					// The attachment file is saved under Utils.CurrentPath; that path goes to MAPI
					// and into the fallback XML.
					string fileName = Utils.CurrentPath + sendMail["FILENAME"].AsString;
					sendMail["ATTACHMENT"].SaveToFile(fileName);
					MAPI mapi = new MAPI();
					mapi.AddAttachment(fileName);
					mapi.AddRecipientTo(sendMail["RECIPIENT"].AsString);
					mapi.AddRecipientCC(sendMail["CC"].AsString);
					int retVal = mapi.SendMailPopup(sendMail["SUBJECT"].AsString, sendMail["CONTENT"].AsString);
					// When the popup returns a value above 1, message details are gathered into
					// XML and MAPI.exe is started. Only a failed launch returns false.
					if (retVal > 1)
					{
						XMLBuilder xmlBuilder = new XMLBuilder();
						xmlBuilder.Open("mapi");
						xmlBuilder.Add("recipient", sendMail["RECIPIENT"].AsString);
						xmlBuilder.Add("subject", sendMail["SUBJECT"].AsString);
						xmlBuilder.Add("content", sendMail["CONTENT"].AsString);
						xmlBuilder.Add("file", fileName);
						xmlBuilder.Close("mapi");
						try
						{
							System.Diagnostics.Process.Start(@"MAPI.exe");
						}
						catch (Exception)
						{
							return false;
						}
					}
					if (printItem != null && printItem.PrintModule != null)
						printItem.PrintModule.AfterSendMail();
					return true;
				default:
					break;
			}
			return false;
		}
	}
}
