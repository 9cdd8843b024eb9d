/*
 * Shows a reminder's description read-only beside a blinking lamp picture and lets the user choose
 * when to be reminded again. The constructor loads both lamp images, fills the combo box from
 * ReminderPeriod and selects the first entry, which sets the date picker through
 * ComboBoxSelectedIndexChanged. A 500 ms timer swaps the images on each tick. However the form
 * closes, FormReminderFormClosed passes the picker date, and whether an entry after the first is
 * chosen, to reminder.Save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;
namespace Galnevex.WinForms
{
    public class FormReminder: FormWindow
    {
        Reminder reminder;
        Image imageLightOn;
        Image imageLightOff;
        /// <summary>
        /// Tick count whose parity picks the lamp image: 0 shows on, 1 off, 2 on again.
        /// </summary>
        int counter;
        #region Form Members Creation
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.ComboBox comboBox;
        private System.Windows.Forms.DateTimePicker dateTimePicker;
        private System.Windows.Forms.Label label;
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label labelPeriod;
        public FormReminder(Reminder reminder)
        {
            InitializeComponent();
            this.reminder = reminder;
            imageLightOn = Schemas.Image("lighton.png", 32, 32, true);
            imageLightOff = Schemas.Image("lightoff.png", 32, 32, true);
            this.Text = System.Windows.Forms.Application.ProductName;
            textBox.Text = reminder.Description;
            foreach (DataFieldListItem item in new ReminderPeriod())
            {
                comboBox.Items.Add(item);
            }
            // Moving from no selection to index 0 raises SelectedIndexChanged, so the picker
            // starts at ReminderPeriod.GetNextDate(1).
            comboBox.SelectedIndex = 0;
            this.ActiveControl = button;
        }
        private void TimerTick(object sender, System.EventArgs e)
        {
            if (counter++ % 2 == 0)
            {
                pictureBox.Image = imageLightOn;
            }
            else
            {
                pictureBox.Image = imageLightOff;
            }
        }
        private void FormReminderFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // The date is always passed; the flag is true only when the user picked a period other
            // than the first.
            reminder.Save(dateTimePicker.Value, comboBox.SelectedIndex > 0);
        }
        private void ButtonClick(object sender, System.EventArgs e)
        {
            Close();
        }
        private void ComboBoxSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The combo index is zero-based, so the first entry asks GetNextDate for period 1.
            dateTimePicker.Value = ReminderPeriod.GetNextDate(comboBox.SelectedIndex + 1);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button = new System.Windows.Forms.Button();
            this.panel = new System.Windows.Forms.Panel();
            this.comboBox = new System.Windows.Forms.ComboBox();
            this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.label = new System.Windows.Forms.Label();
            this.textBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.labelPeriod = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // button
            this.button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button.Location = new System.Drawing.Point(8, 270);
            this.button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.button.Name = "button";
            this.button.Size = new System.Drawing.Size(74, 25);
            this.button.TabIndex = 0;
            this.button.Text = "&Zamknij";
            this.button.UseVisualStyleBackColor = true;
            this.button.Click += new System.EventHandler(this.ButtonClick);
            // panel
            this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel.BackColor = System.Drawing.Color.Silver;
            this.panel.Location = new System.Drawing.Point(0, 260);
            this.panel.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(464, 1);
            this.panel.TabIndex = 1;
            // comboBox
            this.comboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox.FormattingEnabled = true;
            this.comboBox.Location = new System.Drawing.Point(128, 228);
            this.comboBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.comboBox.Name = "comboBox";
            this.comboBox.Size = new System.Drawing.Size(120, 22);
            this.comboBox.TabIndex = 2;
            this.comboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // dateTimePicker
            this.dateTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker.CustomFormat = "yyyy-MM-dd";
            this.dateTimePicker.Location = new System.Drawing.Point(255, 229);
            this.dateTimePicker.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.dateTimePicker.Name = "dateTimePicker";
            this.dateTimePicker.Size = new System.Drawing.Size(87, 20);
            this.dateTimePicker.TabIndex = 3;
            // label
            this.label.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label.Location = new System.Drawing.Point(12, 9);
            this.label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(402, 25);
            this.label.TabIndex = 4;
            this.label.Text = "Przypomnienie...";
            // textBox
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.BackColor = System.Drawing.SystemColors.Info;
            this.textBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.textBox.ForeColor = System.Drawing.Color.Brown;
            this.textBox.Location = new System.Drawing.Point(12, 37);
            this.textBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.Size = new System.Drawing.Size(402, 183);
            this.textBox.TabIndex = 5;
            // pictureBox
            this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox.Location = new System.Drawing.Point(420, 37);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 35);
            this.pictureBox.TabIndex = 6;
            this.pictureBox.TabStop = false;
            // timer
            this.timer.Enabled = true;
            this.timer.Interval = 500;
            this.timer.Tick += new System.EventHandler(this.TimerTick);
            // labelPeriod
            this.labelPeriod.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelPeriod.Location = new System.Drawing.Point(12, 231);
            this.labelPeriod.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelPeriod.Name = "labelPeriod";
            this.labelPeriod.Size = new System.Drawing.Size(111, 18);
            this.labelPeriod.TabIndex = 7;
            this.labelPeriod.Text = "Przypomnij ponownie";
            this.labelPeriod.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelPeriod.AutoSize = true;
            // FormReminder
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 302);
            this.Controls.Add(this.labelPeriod);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.label);
            this.Controls.Add(this.dateTimePicker);
            this.Controls.Add(this.comboBox);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.button);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormReminder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormReminder";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormReminderFormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion // Form Members Creation
    }
}
