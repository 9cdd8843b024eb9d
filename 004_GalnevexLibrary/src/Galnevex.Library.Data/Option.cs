using System;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Opcja widoku lub programu (przycisk, pozycja menu, podmenu).
    /// </summary>
    public class Option
    {
        private string caption;
        private string description;
        private string toolTip;
        private EventHandler onClick;
        private Options options;

        private Option(string caption, string imageFileName, string description, string shortCut, string toolTip, bool isContext)
        {
            this.caption = caption;
            this.description = description;
            this.toolTip = toolTip;
            ImageFileName = imageFileName;
            ShortCut = shortCut;
            IsContext = isContext;
            IsButton = true;
        }

        /// <summary>
        /// Opcja otwierająca okno podanego typu.
        /// </summary>
        public Option(Type type, OptionActions optionAction, string caption, string imageFileName, string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
            : this(caption, imageFileName, description, shortCut, toolTip, isContext)
        {
            Type = type;
            OptionAction = optionAction;
        }

        /// <summary>
        /// Opcja wykonująca metodę.
        /// </summary>
        public Option(EventHandler onClick, string caption, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
            : this(caption, imageFileName, description, shortCut, toolTip, isContext)
        {
            this.onClick = onClick;
        }

        /// <summary>
        /// Opcja z listą opcji podrzędnych.
        /// </summary>
        public Option(Options options, string caption, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
            : this(caption, imageFileName, description, shortCut, toolTip, isContext)
        {
            this.options = options;
        }

        /// <summary>
        /// Wykonuje metodę opcji.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            if (onClick != null)
            {
                onClick(sender, e);
            }
        }

        /// <summary>
        /// Napis na przycisku.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// Napis w menu (domyślnie napis przycisku).
        /// </summary>
        public string Description
        {
            get { return description != "" ? description : caption; }
            set { description = value; }
        }

        /// <summary>
        /// Napis w menu, zmieniany w trakcie działania (to samo co Description).
        /// </summary>
        public string Text
        {
            get { return Description; }
            set { Description = value; }
        }

        /// <summary>
        /// Podpowiedź (domyślnie napis w menu).
        /// </summary>
        public string ToolTip
        {
            get { return toolTip != "" ? toolTip : Description; }
            set { toolTip = value; }
        }

        public string ImageFileName { get; set; }

        public string ShortCut { get; set; }

        public Type Type { get; set; }

        public OptionActions OptionAction { get; set; }

        /// <summary>
        /// Widok, do którego należy opcja.
        /// </summary>
        public View Parent { get; set; }

        public Options Options
        {
            get { return options; }
        }

        public bool IsOptions
        {
            get { return options != null; }
        }

        /// <summary>
        /// Określa, czy opcja dotyczy zaznaczonego wpisu.
        /// </summary>
        public bool IsContext { get; set; }

        public bool IsButton { get; set; }

        public bool IsSeparator { get; set; }

        public bool Check { get; set; }

        public object Tag { get; set; }
    }
}
