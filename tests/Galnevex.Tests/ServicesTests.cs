/*
 * Checks the network services the programs use: currency rates loaded into WALUTA, a printout sent
 * by e-mail, and a failed send corrected in the configuration. The constructor runs again before
 * each test. It opens the InwestorBudowlany database and points the web service URL, the SMTP
 * server and the sender address at the local stubs. BrowserWaluty then writes the rate date and
 * creates the browser, and sending is checked by reading the messages the stub has stored.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Galnevex.Library.Data;
using Galnevex.Library.WebServices;
using Xunit;

namespace Galnevex.Tests
{
    /// <summary>
    /// Usługi zewnętrzne przez zastępczy serwer stubs/services.py z test.sh (porty GALNEVEX_HTTP, GALNEVEX_SMTP, wiadomości w GALNEVEX_MAIL).
    /// </summary>
    [Collection("DataBase")]
    public class ServicesTests
    {
        /// <summary>
        /// A fixed rate day, a Wednesday; the tests also load the day after it.
        /// </summary>
        private static readonly DateTime Wednesday = new DateTime(2024, 1, 3);

        public ServicesTests()
        {
            TestDataBase.Open(TestDataBase.InwestorBudowlany);
            Settings.WriteString("WebServices", "Url", TestDataBase.ServicesUrl);
            Settings.WriteString("Mail", "Server", "localhost");
            Settings.WriteInt("Mail", "Port", Utils.ToInt(Environment.GetEnvironmentVariable("GALNEVEX_SMTP")));
            Settings.WriteString("Main", "Email", "program@galnevex.example");
        }

        private static Browser BrowserWaluty(DateTime data)
        {
            Settings.WriteDate("Waluty", "Data", data);
            // The browser type is looked up by name in the InwestorBudowlany assembly and created
            // by reflection. The date is written first, so creating the browser loads that day's
            // rates.
            return (Browser)Activator.CreateInstance(typeof(Galnevex.InwestorBudowlany.Data.InwestorBudowlany).Assembly.GetType("Galnevex.InwestorBudowlany.Data.BrowserWaluty"));
        }

        [Fact]
        public void BrowserWalutyStoresTheRatesOfTheDayInWaluta()
        {
            // After both days are loaded, WALUTA must hold 13 rows and USD must carry the second
            // day's bid and ask.
            BrowserWaluty(Wednesday);
            BrowserWaluty(Wednesday.AddDays(1));

            Assert.Equal(13, Utils.ToInt(DataBase.SimpleSelect("COUNT(*)", "WALUTA")));
            DataRow usd = DataBase.TopSelect("*", "WALUTA", DataFunctions.WhereEquals("KOD", "USD"));
            RateC rate = new REST().NBPC(Wednesday.AddDays(1)).rates.Single(r => r.Code == "USD");
            Assert.Equal("dolar amerykański", usd["NAZWA"]);
            Assert.Equal(rate.Bid, Utils.ToDecimal(usd["KUPNO"]));
            Assert.Equal(rate.Ask, Utils.ToDecimal(usd["SPRZEDAZ"]));
        }

        [Fact]
        public void PrintoutSentByEMailArrivesAtTheMailServer()
        {
            // The WinForms image driver is installed before CreatePrint renders the main print.
            PrintImageDriver.Instance = new Galnevex.WinForms.PrintImageDriverImage();
            Browser browser = BrowserWaluty(Wednesday);
            browser.Open();
            PrintItem printItem = browser.PrintItems.MainPrint;
            printItem.CreatePrint();
            SendMail sendMail = new SendMail(printItem, false);
            sendMail.Open();
            // A fresh GUID in the content picks this test's message out of every .eml file the
            // stub has stored. Single also fails if the message arrives twice.
            string marker = Guid.NewGuid().ToString("N");
            sendMail["RECIPIENT"].Value = "inwestor@galnevex.example";
            sendMail["CONTENT"].Value = marker;
            sendMail.Commit();

            string message = Directory.GetFiles(Environment.GetEnvironmentVariable("GALNEVEX_MAIL"), "*.eml").Select(File.ReadAllText).Single(text => text.Contains(marker));
            Assert.Equal(EditorMode.Commited, sendMail.EditorMode);
            // The sender comes from the Main.Email setting written in the constructor, the subject
            // from the printout title, and the attachment name from FILENAME.
            Assert.Contains("From: program@galnevex.example", message);
            Assert.Contains("To: inwestor@galnevex.example", message);
            Assert.Contains("Subject: " + printItem.PrintManager.Title, message);
            Assert.Contains(sendMail["FILENAME"].AsString, message);
        }

        [Fact]
        public void SendingToAWrongServerSetInKonfiguracjaIsReportedAndTheMessageStaysToSend()
        {
            ErrorsController errors = new ErrorsController();
            Controller.IController = errors;
            Configuration configuration = new Configuration();
            // Update(0) edits the configuration record. Its commit writes Mail.Server as a name
            // under the reserved .invalid domain, which never resolves.
            configuration.Update(0);
            configuration["Mail.Server"].Value = "serwer.invalid";
            configuration.Commit();
            SendMail sendMail = new SendMail();
            sendMail.Open();
            sendMail["RECIPIENT"].Value = "inwestor@galnevex.example";
            sendMail["SUBJECT"].Value = "Wydatki";
            sendMail.Commit();

            // The failure is reported once through the controller, and the editor stays
            // uncommitted so the same message can be sent again.
            Assert.Contains("Nie udało się wysłać wiadomości", errors.Messages.Single());
            Assert.NotEqual(EditorMode.Commited, sendMail.EditorMode);
            configuration["Mail.Server"].Value = "localhost";
            configuration.Commit();
            // Once the server is set back to localhost, committing the same editor sends the
            // message and ends in Commited.
            sendMail.Commit();
            Assert.Equal(EditorMode.Commited, sendMail.EditorMode);
        }

        /// <summary>
        /// Controller that keeps error texts for the assertions. It answers every question with No,
        /// and its other calls do nothing.
        /// </summary>
        private class ErrorsController : IController
        {
            public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

            public void Error(string message) { Messages.Add(message); }
            public void Information(string message) { }
            public bool QuestionYesNo(string message) { return false; }
            public void Open(Editor editor) { }
            public string SaveFileBox(string title, string filter, string defaultExt, string fileName) { return ""; }
        }
    }
}
