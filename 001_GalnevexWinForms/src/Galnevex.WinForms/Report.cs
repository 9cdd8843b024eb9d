/*
 * Draws a bar chart of DataTable into an image with GDI+, with labels from the first column and
 * values from the second. PrepareChart drives it: on the first draw it creates the Graphics, scans
 * rows to size the left and bottom margins and find the value bounds, then pads, rounds and shifts
 * those bounds so a grid line falls on zero. On each call it computes the zero line, draws grid,
 * bars and flags, paints the margins white and adds axis values and title. The helpers share
 * graphics, margins, zero, minValue, range and image size through fields.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Galnevex.Library.Data;
namespace Galnevex.WinForms
{
    public class Report: Galnevex.Library.Data.Report
    {
        /// <summary>
        /// Positive bars fade left to right from (133,193,52) to (97,164,11); their outlines and
        /// labels use the end colour multiplied by shade.
        /// </summary>
        double redPositiveStart = 133;
        double redPositiveEnd = 97;
        double greenPositiveStart = 193;
        double greenPositiveEnd = 164;
        double bluePositiveStart = 52;
        double bluePositiveEnd = 11;
        /// <summary>
        /// Negative bars fade in red from 225 to 195.
        /// </summary>
        double redNegativeStart = 225;
        double redNegativeEnd = 195;
        /// <summary>
        /// These four are never assigned, so negative green and blue stay 0 and the negative
        /// outline is (156,0,0) after shading.
        /// </summary>
        double greenNegativeStart;
        double greenNegativeEnd;
        double blueNegativeStart;
        double blueNegativeEnd;
        /// <summary>
        /// Darkening factor for outlines and value text; for example the positive outline is
        /// (97*0.8, 164*0.8, 11*0.8) truncated to (77,131,8).
        /// </summary>
        double shade = 0.8;
        /// <summary>
        /// Set in the constructor; it is the space above the plot that holds the title and the date
        /// range.
        /// </summary>
        double marginTop;
        /// <summary>
        /// These starting values hold only until the first draw, which replaces them with sizes
        /// measured from the labels.
        /// </summary>
        double marginBottom = 200;
        double marginLeft = 60;
        double marginRight = 60;
        /// <summary>
        /// Axis bounds after padding, rounding and zero alignment; minValue is never above 0 and
        /// maxValue never below 0.
        /// </summary>
        double minValue;
        double maxValue;
        /// <summary>
        /// Distance from minValue to maxValue; zero range means no bars are drawn.
        /// </summary>
        double range;
        /// <summary>
        /// Bar width in pixels; DrawBar paints it as that many one-pixel columns.
        /// </summary>
        double barWidth;
        double barSpace;
        /// <summary>
        /// Pixel size of the image from the latest PrepareChart call; DrawBar and
        /// DrawHorizontalLabel read height as this.height because their own height parameter is the
        /// bar length.
        /// </summary>
        double width;
        double height;
        /// <summary>
        /// Pixel distance from the bottom of the plot up to the value-zero line; every bar starts
        /// on this line.
        /// </summary>
        double zero;
        /// <summary>
        /// Created from the image only when FirstDraw is set, so later calls keep drawing into that
        /// same image.
        /// </summary>
        Graphics graphics;
        Image image;
        Font font;
        /// <summary>
        /// Bar width, bar gap, top margin and font size are all passed through Schemas.TextScale.
        /// </summary>
        public Report()
        {
            barWidth = Schemas.TextScale(50);
            barSpace = Schemas.TextScale(20);
            marginTop = Schemas.TextScale(70);
            font = new Font("Arial", Schemas.TextScale(8));
        }
        #region Private Functions
        /// <summary>
        /// Draws text running top to bottom inside rectangle, whose width is the text's line height
        /// and whose height is the text's length.
        /// </summary>
        private void DrawVerticalString(string text, Brush brush, RectangleF rectangle)
        {
            System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
            // Moving the origin to the rectangle's top-right corner and then rotating 90°
            // clockwise makes the text's baseline run downward along the rectangle's right edge.
            graphics.TranslateTransform(rectangle.Right, rectangle.Top);
            graphics.RotateTransform(90);
            // Height and width are swapped because the box is now laid out in rotated coordinates.
            graphics.DrawString(text, font, brush, new RectangleF(0, 0, rectangle.Height, rectangle.Width));
            // Restoring the saved state stops the rotation from affecting anything drawn later.
            graphics.Restore(state);
        }
        /// <summary>
        /// Returns the first column as text, reformatted with Utils.ToDateString when the column
        /// holds DateTime and the text is not empty.
        /// </summary>
        private string GetLabel(DataRow dataRow)
        {
            string label = dataRow[0].ToString();
            if (dataRow.Table.Columns[0].DataType == typeof(DateTime) && label.Length > 0)
            {
                label = Utils.ToDateString(label);
            }
            else
            {
                label = dataRow[0].ToString();
            }
            return label;
        }
        #endregion // Private Functions
        #region Protected Functions
        /// <summary>
        /// Draws one gradient bar whose left edge sits at left inside the plot area; height is its
        /// length in pixels, and only the sign of sign matters.
        /// </summary>
        protected override void DrawBar(double left, double height, double sign)
        {
            double r;
            double g;
            double b;
            Pen pen;
            // The start colour goes into r, g and b for the fill, while the pen for the outline is
            // built from the end colour times shade.
            if (sign < 0)
            {
                r = redNegativeStart;
                g = greenNegativeStart;
                b = blueNegativeStart;
                pen = new Pen(Color.FromArgb((int)(redNegativeEnd * shade), (int)(greenNegativeEnd * shade), (int)(blueNegativeEnd * shade)));
            }
            else
            {
                r = redPositiveStart;
                g = greenPositiveStart;
                b = bluePositiveStart;
                pen = new Pen(Color.FromArgb((int)(redPositiveEnd * shade), (int)(greenPositiveEnd * shade), (int)(bluePositiveEnd * shade)));
            }
            // Each pass fills a one-pixel column and moves the colour a step toward the end
            // colour; with barWidth 50 the positive red drops by 0.72 per column, from 133 to
            // about 97.
            for (int i = 0; i < barWidth; i++)
            {
                if (sign < 0)
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb((int)r, (int)g, (int)b)))
                    {
                        // A negative bar hangs down from the zero line, which lies at this.height
                        // - marginBottom - zero; the extra pixel of height covers rounding.
                        graphics.FillRectangle(brush, (int)(left + i + marginLeft), (int)(this.height - marginBottom - zero), 1, (int)(height + 1));
                    }
                    r += (redNegativeEnd - redNegativeStart) / barWidth;
                    g += (greenNegativeEnd - greenNegativeStart) / barWidth;
                    b += (blueNegativeEnd - blueNegativeStart) / barWidth;
                }
                else
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb((int)r, (int)g, (int)b)))
                    {
                        // A positive bar starts height pixels above the zero line and reaches down
                        // to it.
                        graphics.FillRectangle(brush, (int)(left + i + marginLeft), (int)(this.height - height - marginBottom - zero), 1, (int)(height + 1));
                    }
                    r += (redPositiveEnd - redPositiveStart) / barWidth;
                    g += (greenPositiveEnd - greenPositiveStart) / barWidth;
                    b += (bluePositiveEnd - bluePositiveStart) / barWidth;
                }
            }
            // The outline leaves open the edge that lies on the zero line: a negative bar gets its
            // bottom edge and both sides, a positive bar its top edge and both sides.
            if (sign < 0)
            {
                graphics.DrawLine(pen, (int)(left + marginLeft), (int)(this.height - marginBottom - zero + height), (int)(left + marginLeft + barWidth - 1), (int)(this.height - marginBottom - zero + height));
                graphics.DrawLine(pen, (int)(left + marginLeft), (int)(this.height - marginBottom - zero), (int)(left + marginLeft), (int)(this.height - marginBottom - zero + height));
                graphics.DrawLine(pen, (int)(left + marginLeft + barWidth), (int)(this.height - marginBottom - zero), (int)(left + marginLeft + barWidth), (int)(this.height - marginBottom - zero + height));
            }
            else
            {
                graphics.DrawLine(pen, (int)(left + marginLeft), (int)(this.height - marginBottom - zero - height), (int)(left + marginLeft + barWidth), (int)(this.height - marginBottom - zero - height));
                graphics.DrawLine(pen, (int)(left + marginLeft), (int)(this.height - marginBottom - zero - height), (int)(left + marginLeft), (int)(this.height - marginBottom - zero));
                graphics.DrawLine(pen, (int)(left + marginLeft + barWidth), (int)(this.height - marginBottom - zero - height), (int)(left + marginLeft + barWidth), (int)(this.height - marginBottom - zero));
            }
            pen.Dispose();
        }
        /// <summary>
        /// Draws the value flag for one bar (a white box with a coloured border, joined to the bar
        /// by a 10 px stem), a tick under the axis, and the argument label rotated in the bottom
        /// margin.
        /// </summary>
        protected override void DrawHorizontalLabel(double left, double height, string argument, double value)
        {
            int width = (int)graphics.MeasureString(value.ToString("N2"), font).Width;
            int textHeight = (int)graphics.MeasureString(value.ToString("N2"), font).Height;

            // Top of the flag box: the bar's top less the text height, 4 px of padding and the 10
            // px stem.
            double flagY = this.height - height - marginBottom - textHeight - 4 - 10 - zero;
            // When the box would poke above the plot, flagY becomes the downward shift that puts
            // its top just under marginTop; for example marginTop 70 and a top at 50 give a shift
            // of 21, so the box starts at 71.
            if (flagY < marginTop)
            {
                flagY = (int)(marginTop - flagY) + 1;
            }
            else
            {
                flagY = 0;
            }
            // A negative value's flag sits just above the zero line instead of at the bar's end,
            // since the bar hangs below that line.
            if (value < 0)
            {
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(255, 255, 255)), (int)(marginLeft + left + barWidth / 2 - width / 2 - 5), (int)(this.height - zero - marginBottom - textHeight - 4 - 10), width + 10, textHeight + 4);
                graphics.DrawRectangle(new Pen(Color.FromArgb((int)(redNegativeEnd * shade), (int)(greenNegativeEnd * shade), (int)(blueNegativeEnd * shade))), (int)(marginLeft + left + barWidth / 2 - width / 2 - 5), (int)(this.height - zero - marginBottom - textHeight - 4 - 10), width + 10, textHeight + 4);
                graphics.DrawLine(new Pen(Color.FromArgb((int)(redNegativeEnd * shade), (int)(greenNegativeEnd * shade), (int)(blueNegativeEnd * shade))), (int)(marginLeft + left + barWidth / 2), (int)(this.height - marginBottom - zero - 10), (int)(marginLeft + left + barWidth / 2), (int)(this.height - marginBottom - zero));
            }
            else
            {
                // Stem from the top of a positive bar up to its flag, then the box itself, moved
                // down by flagY when it would clip.
                graphics.DrawLine(new Pen(Color.FromArgb((int)(redPositiveEnd * shade), (int)(greenPositiveEnd * shade), (int)(bluePositiveEnd * shade))), (int)(marginLeft + left + barWidth / 2), (int)(this.height - marginBottom - height - 10 - zero), (int)(marginLeft + left + barWidth / 2), (int)(this.height - marginBottom - height - zero));
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(255, 255, 255)), (int)(marginLeft + left + barWidth / 2 - width / 2 - 5), (int)(this.height - height - marginBottom - textHeight - 4 - 10 - zero + flagY), width + 10, textHeight + 4);
                graphics.DrawRectangle(new Pen(Color.FromArgb((int)(redPositiveEnd * shade), (int)(greenPositiveEnd * shade), (int)(bluePositiveEnd * shade))), (int)(marginLeft + left + barWidth / 2 - width / 2 - 5), (int)(this.height - height - marginBottom - textHeight - 4 - 10 - zero + flagY), width + 10, textHeight + 4);
            }
            // Tick 10 px long just below the bottom axis, centred on the bar.
            graphics.DrawLine(new Pen(Color.FromArgb(138, 138, 138)), (int)(marginLeft + left + barWidth / 2), (int)(this.height - marginBottom), (int)(marginLeft + left + barWidth / 2), (int)(this.height - marginBottom + 10));
            if (value < 0)
            {
                // The text sits 2 px inside the box, so its 4 px of padding is split evenly above
                // and below.
                graphics.DrawString(value.ToString("N2"), font, new SolidBrush(Color.FromArgb((int)(redNegativeEnd * shade), (int)(greenNegativeEnd * shade), (int)(blueNegativeEnd * shade))), (int)(marginLeft + left + barWidth / 2 - width / 2), (int)(this.height - marginBottom - zero - textHeight - 2 - 10));
            }
            else
            {
                graphics.DrawString(value.ToString("N2"), font, new SolidBrush(Color.FromArgb((int)(redPositiveEnd * shade), (int)(greenPositiveEnd * shade), (int)(bluePositiveEnd * shade))), (int)(marginLeft + left + barWidth / 2 - width / 2), (int)(this.height - marginBottom - height - textHeight - 2 - 10 - zero + flagY));
            }
            StringFormat format = new StringFormat();
            // MeasureString without a size limit gives the label's unwrapped height.
            int labelHeight = (int)graphics.MeasureString(argument, font).Height;
            // A label taller than 150 px is drawn with the full bottom margin as its length;
            // otherwise it is measured vertically inside a 150×150 box and that width sets its
            // column.
            if (labelHeight > 150)
            {
                format.FormatFlags = StringFormatFlags.DirectionVertical;
                DrawVerticalString(argument, new SolidBrush(Color.FromArgb(138, 138, 138)), new RectangleF((int)(marginLeft + left + barWidth / 2 - labelHeight / 2), (int)(this.height - marginBottom + 12), labelHeight, (float)marginBottom));
            }
            else
            {
                format.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical;
                labelHeight = (int)graphics.MeasureString(argument, font, new SizeF(150, 150), format).Width;
                // The label is centred on the bar and starts 12 px below the axis, clear of the 10
                // px tick.
                RectangleF rectangle = new RectangleF((int)(marginLeft + left + barWidth / 2 - labelHeight / 2), (int)(this.height - marginBottom + 12), labelHeight, 150);
                DrawVerticalString(argument, new SolidBrush(Color.FromArgb(138, 138, 138)), rectangle);
            }
        }
        /// <summary>
        /// Writes the 11 value labels on the left axis, from minValue upward in steps of range/10,
        /// then draws the title and date range centred above the plot.
        /// </summary>
        protected override void DrawVerticalLabel()
        {
            // The plot height is split into 10 equal steps, matching the grid lines from DrawGrid.
            double step = (height - marginBottom - marginTop) / 10;
            double n = minValue;
            double m = range / 10;
            Pen pen = new Pen(Color.FromArgb(138, 138, 138));
            SolidBrush brush = new SolidBrush(Color.FromArgb(138, 138, 138));
            for (int i = 0; i < 11; i += 2)
            {
                double y = height - marginBottom - i * step;
                if (i < 10)
                {
                    graphics.DrawLine(pen, (int)(marginLeft - 5), (int)(y - step), (int)marginLeft, (int)(y - step));
                }
                // The text is raised by TextScale(6) so it sits roughly level with its tick.
                graphics.DrawString(n.ToString(), font, brush, (int)(marginLeft - graphics.MeasureString(n.ToString(), font).Width - 5), (int)(y - Schemas.TextScale(6)));
                n += m;
                graphics.DrawLine(pen, (int)(marginLeft - 5), (int)y, (int)marginLeft, (int)y);
                if (i < 10)
                {
                    graphics.DrawString(n.ToString(), font, brush, (int)(marginLeft - graphics.MeasureString(n.ToString(), font).Width - 5), (int)(y - step - Schemas.TextScale(6)));
                    n += m;
                }
            }
            // Shows DateBegin and DateEnd as yyyy-MM-dd under the title.
            string dateRange = DateBegin.ToString("yyyy-MM-dd") + " - " + DateEnd.ToString("yyyy-MM-dd");
            Font fontTitle = new Font("Arial", Schemas.TextScale(12), FontStyle.Bold);
            Font fontDate = new Font("Arial", Schemas.TextScale(8), FontStyle.Bold);
            // The title is centred horizontally at y = 20, and the date range goes directly below
            // it at the title's measured height.
            graphics.DrawString(Title, fontTitle, Brushes.Black, (int)(width / 2 - graphics.MeasureString(Title, fontTitle).Width / 2), 20);
            graphics.DrawString(dateRange, fontDate, Brushes.Black, (int)(width / 2 - graphics.MeasureString(dateRange, fontDate).Width / 2), 20 + (int)graphics.MeasureString(Title, fontTitle).Height);
            fontTitle.Dispose();
            fontDate.Dispose();
            pen.Dispose();
            brush.Dispose();
        }
        /// <summary>
        /// Shades every other band of the plot light grey and then draws 11 horizontal grid lines
        /// from the left axis to the image's right edge.
        /// </summary>
        protected override void DrawGrid()
        {
            double step = (height - marginBottom - marginTop) / 10;
            for (int i = 0; i < 11; i++)
            {
                double y = height - marginBottom - i * step;
                if (i % 2 == 0)
                {
                    graphics.FillRectangle(new SolidBrush(Color.FromArgb(242, 242, 242)), -1, (int)y + 1, (int)width, (int)step);
                }
            }
            // These lines run to the image edge; the white fill over the right margin later trims
            // them.
            for (int i = 0; i < 11; i++)
            {
                double y = height - marginBottom - i * step;
                graphics.DrawLine(new Pen(Color.FromArgb(208, 208, 208)), (int)(marginLeft + 1), (int)y, (int)width, (int)y);
            }
        }
        #endregion // Protected Functions
        #region Public Functions
        /// <summary>
        /// Entry point for each repaint. Data scanning and axis scaling run only while FirstDraw is
        /// set; scrolling repaints reuse those bounds and margins.
        /// </summary>
        public override void PrepareChart(object image, int width, int height)
        {
            this.width = width;
            this.height = height;
            this.image = image as Image;
            if (FirstDraw)
            {
                // A Graphics from an earlier first draw is disposed before a new one is made for
                // the given image.
                if (graphics != null)
                {
                    graphics.Dispose();
                }
                graphics = Graphics.FromImage(this.image);
                // Starting from the extreme doubles lets the first row set both bounds.
                minValue = double.MaxValue;
                maxValue = double.MinValue;
                // Margins are rebuilt from the data: left from the widest value text, bottom from
                // the longest label.
                marginLeft = 0;
                marginBottom = 0;
                foreach (DataRow row in DataTable.Rows)
                {
                    if (row[1] != null)
                    {
                        if (Utils.ToDouble(row[1]) < minValue)
                        {
                            minValue = Utils.ToDouble(row[1]);
                        }
                        if (Utils.ToDouble(row[1]) > maxValue)
                        {
                            maxValue = Utils.ToDouble(row[1]);
                        }
                        // The left margin needs the widest value written with one decimal.
                        double labelWidth = graphics.MeasureString(Utils.ToDouble(row[1]).ToString("N1"), font).Width;
                        if (labelWidth > marginLeft)
                        {
                            marginLeft = labelWidth;
                        }
                        // The 20 px leaves room for the tick and gap below the axis; a label wider
                        // than 150 px is measured again wrapped into 150×150.
                        labelWidth = graphics.MeasureString(GetLabel(row), font).Width + 20;
                        if (labelWidth > 150)
                        {
                            labelWidth = graphics.MeasureString(GetLabel(row), font, new SizeF(150, 150)).Width + 20;
                        }
                        if (labelWidth > marginBottom)
                        {
                            marginBottom = labelWidth;
                        }
                    }
                }
                // Adds 20 px of padding to both measured margins.
                marginBottom += 20;
                marginLeft += 20;
                // When all values are equal the bar would have no height, so a positive value gets
                // 0 as its floor and a negative one a small positive top, such as 2 for -40.
                if (minValue == maxValue)
                {
                    if (maxValue > 0)
                    {
                        minValue = 0;
                    }
                    else if (minValue < 0)
                    {
                        maxValue = -minValue * 0.05;
                    }
                }
                // Range used for padding: the full span when values go below zero, otherwise just
                // maxValue.
                if (minValue < 0)
                {
                    range = -minValue + maxValue;
                }
                else
                {
                    range = maxValue;
                }
                // Pads the bounds, 5% below and 10% above, leaving room for the value flags.
                if (minValue < 0)
                {
                    minValue = minValue - (0.05 * range);
                }
                if (maxValue > 0)
                {
                    maxValue = maxValue + (0.1 * range);
                }
                // Clamping both sides keeps 0 inside the axis, so the zero line is always within
                // the plot.
                if (minValue > 0)
                {
                    minValue = 0;
                }
                if (maxValue < 0)
                {
                    maxValue = 0;
                }
                if (DataTable.Rows.Count > 0)
                {
                    if (maxValue > 0)
                    {
                        // Rounds the top up to two significant figures: 517 gives n = 10 and
                        // becomes 520, and 51.7 gives n = 1 and becomes 52.
                        double n = Math.Pow(10, (int)Math.Log10(maxValue) - 1);
                        maxValue = Math.Ceiling(maxValue / n) * n;
                    }
                    // Mirrors that rounding for the negative bound, moving it further from zero.
                    if (minValue < 0)
                    {
                        double n = Math.Pow(10, (int)Math.Log10(-minValue) - 1);
                        minValue = -Math.Ceiling(-minValue / n) * n;
                    }
                }
                else
                {
                    // With no rows both bounds become 0, so range is 0 and no bars are drawn.
                    minValue = 0;
                    maxValue = 0;
                }
                range = -minValue + maxValue;
                double step = range / 10;
                // m walks up from minValue one grid step at a time and stops at the last grid line
                // below zero; em walks down from maxValue to the last grid line at or above zero.
                double m = minValue;
                for (int i = 0; i < 10; i++)
                {
                    if (m + step >= 0)
                    {
                        break;
                    }
                    else
                    {
                        m += step;
                    }
                }
                double em = maxValue;
                for (int i = 0; i < 10; i++)
                {
                    if (em - step < 0)
                    {
                        break;
                    }
                    else
                    {
                        em -= step;
                    }
                }
                // The smaller of those two offsets shifts both bounds so a grid line falls exactly
                // on zero. With bounds -12 and 90 the step is 10.2, m = -1.8 and em = 8.4, so the
                // bounds become -10.2 and 91.8; when the offsets are equal nothing moves.
                if (Math.Abs(m) < Math.Abs(em))
                {
                    minValue -= m;
                    maxValue -= m;
                }
                if (Math.Abs(em) < Math.Abs(m))
                {
                    minValue -= em;
                    maxValue -= em;
                }
                // Range stays the same through the shift; scrolling returns to the start after
                // every rescale.
                range = -minValue + maxValue;
                ScrollMin = 0;
                ScrollValue = 0;
                FirstDraw = false;
            }
            // The zero line's pixel height above the plot bottom; with bounds -10.2 and 91.8 and a
            // 300 px plot it is 10.2/102*300 = 30.
            if (range != 0)
            {
                zero = -minValue / range * (this.height - marginTop - marginBottom);
            }
            else
            {
                zero = 0;
            }
            // Clearing comes first, so an empty table leaves a white image carrying only the
            // message.
            graphics.Clear(Color.White);
            if (DataTable == null || DataTable.Rows.Count == 0)
            {
                string message = "Brak danych spełniających wybrane kryteria.";
                SizeF messageSize = graphics.MeasureString(message, new Font("Arial", Schemas.TextScale(12)));
                graphics.DrawString(message, new Font("Arial", Schemas.TextScale(12)), new SolidBrush(Color.Red), (int)(this.width / 2 - messageSize.Width / 2), (int)(this.height / 2 - messageSize.Height / 2) - 30);
                return;
            }
            // Extra width of all bars and gaps over the visible plot width; a positive value
            // switches to scrolling.
            double scrollMax = (barWidth + barSpace) * DataTable.Rows.Count - (this.width - marginLeft - marginRight) + barSpace / 2;
            if (scrollMax > 0)
            {
                ScrollMax = (int)scrollMax;
            }
            ScrollVisible = scrollMax > 0;
            double left;
            double space;
            // When scrolling, bars keep a fixed pitch and slide left by ScrollValue. Otherwise
            // each row gets an equal share of the plot width with its bar centred, so 600 px, 4
            // rows and barWidth 50 give a pitch of 150 and an offset of 50.
            if (scrollMax > 0)
            {
                left = -ScrollValue + barSpace / 2;
                space = barWidth + barSpace;
            }
            else
            {
                space = (this.width - marginLeft - marginRight) / DataTable.Rows.Count;
                left = (space - barWidth) / 2;
            }
            // The grid and frame go in before the bars, then the bottom margin is painted white to
            // hide the grid below the axis before the labels are written there.
            DrawGrid();
            graphics.DrawRectangle(new Pen(Color.FromArgb(208, 208, 208)), (int)marginLeft, (int)marginTop, (int)(this.width - marginLeft - marginRight + 1), (int)(this.height - marginTop - marginBottom));
            graphics.FillRectangle(new SolidBrush(Color.White), 0, (int)(this.height - marginBottom + 1), (int)this.width, (int)marginBottom);
            foreach (DataRow row in DataTable.Rows)
            {
                if (!(left < -barWidth && left + barWidth > this.width))
                {
                    // Only bars that at least partly overlap the image are drawn, but left still
                    // moves one pitch per row.
                    if (left < this.width && left + barWidth > 0 && range != 0)
                    {
                        // Draw bar
                        double rectHeight;
                        if (Utils.ToDouble(row[1]) < 0)
                        {
                            // Bar lengths scale values to the plot height: for negative values the
                            // value's size, and for positive ones (value - minValue) minus zero,
                            // so 51 with range 102 on 300 px is 180 - 30 = 150.
                            rectHeight = (-Utils.ToDouble(row[1]) / range) * (this.height - marginTop - marginBottom);
                            DrawBar(left, rectHeight, Utils.ToDouble(row[1]));
                        }
                        else
                        {
                            rectHeight = ((-minValue + Utils.ToDouble(row[1])) / range) * (this.height - marginTop - marginBottom) - zero;
                            DrawBar(left, rectHeight, Utils.ToDouble(row[1]));
                        }
                        // Draw horizontal label
                        DrawHorizontalLabel(left, rectHeight, GetLabel(row), Utils.ToDouble(row[1]));
                    }
                    left += space;
                }
            }
            // Draws the left axis, the zero line and the bottom line on top of the bars.
            graphics.DrawLine(new Pen(Color.FromArgb(138, 138, 138)), (int)marginLeft, (int)marginTop, (int)marginLeft, (int)(this.height - marginBottom));
            graphics.DrawLine(new Pen(Color.FromArgb(138, 138, 138)), (int)marginLeft, (int)(this.height - marginBottom - zero), (int)(this.width - marginRight), (int)(this.height - marginBottom - zero));
            graphics.DrawLine(new Pen(Color.FromArgb(138, 138, 138)), (int)marginLeft, (int)(this.height - marginBottom), (int)(this.width - marginRight), (int)(this.height - marginBottom));
            // White fills over the top, right and left margins hide any bars, flags or grid that
            // spilled outside the plot, and DrawVerticalLabel then writes into the cleared space.
            graphics.FillRectangle(new SolidBrush(Color.White), 0, 1, (int)this.width, (int)(marginTop - 1));
            graphics.FillRectangle(new SolidBrush(Color.White), (int)(this.width - marginRight + 1), 0, (int)marginRight, (int)this.height);
            graphics.FillRectangle(new SolidBrush(Color.White), 0, 1, (int)marginLeft, (int)this.height);
            // Draw vertical label
            DrawVerticalLabel();
        }
        #endregion // Public Functions
    }
}
