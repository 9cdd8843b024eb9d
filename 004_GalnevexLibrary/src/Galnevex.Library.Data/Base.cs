/*
 * Common base for the library's screens. It gives each screen a name and a title, an abort flag
 * with its message, and a barcode hook that does nothing by default. It also detects the host
 * application type from the entry assembly's name and builds print helpers from the "Printer"
 * settings.
 */
using System;
using System.Reflection;

namespace Galnevex.Library.Data
{
    public class Base
    {
        private string name;
        private string title;
        private object data;
        private bool aborted;
        private string abortMessage;

        public Base()
        {
            // The default ToString returns the runtime type's full name, so each subclass gets its
            // own default name and title.
            Name = ToString(); // Ustawiennie domyślnej
            Title = Name; // Ustawienie domyślnej
            aborted = false;
        }

        public string Name { get => name; set => name = value; }

        public virtual string Title { get => title; set => title = value; }

        public virtual object Data { get => data; set => data = value; }

        public bool Aborted => aborted;

        public string AbortMessage => abortMessage;

        /// <summary>
        /// The check needs "&gt; 0", so the marker must appear after the first character of the
        /// entry assembly's name.
        /// </summary>
        public bool IsXamarin => Assembly.GetEntryAssembly().GetName().Name.IndexOf(".Xamarin") > 0;
        public bool IsWinForms => Assembly.GetEntryAssembly().GetName().Name.IndexOf(".WinForms") > 0;
        public bool IsAspNet => Assembly.GetEntryAssembly().GetName().Name.IndexOf(".AspNet") > 0;

        /// <summary>
        /// Records the abort and its message before OnAbort runs, so an override can read both.
        /// </summary>
        public void Abort(string message = "")
        {
            this.aborted = true;
            this.abortMessage = message;

            OnAbort();
        }

        protected virtual void OnAbort()
        {
        }

        public virtual bool BarcodeRead(string code)
        {
            return false;
        }

        /// <summary>
        /// Font, header fill, font scale and margins each fall back to the shown default when the
        /// setting is missing, for example 5 for each margin.
        /// </summary>
        protected Printer.PrintFunctions CreatePrintFunctions(Printer.PrintManager printManager)
        {
            Printer.PrintFunctions printFunctions = new Printer.PrintFunctions(printManager);

            printFunctions.FontFamily = Settings.ReadString("Printer", "FontFamily", "Arial");
            printFunctions.FillHeaders = Settings.ReadBool("Printer", "FillHeaders", true);
            printFunctions.SetFontScale(Settings.ReadString("Printer", "FontSize", "Normalna"));

            printManager.SetMargins(
                Settings.ReadFloat("Printer", "MarginTop", 5),
                Settings.ReadFloat("Printer", "MarginRight", 5),
                Settings.ReadFloat("Printer", "MarginBottom", 5),
                Settings.ReadFloat("Printer", "MarginLeft", 5),
                Settings.ReadBool("Printer", "PrintFooter", true));

            return printFunctions;
        }
    }
}
