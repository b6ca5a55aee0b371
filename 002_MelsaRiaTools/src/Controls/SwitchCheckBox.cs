/*
 * Draws a checkbox as a sliding switch: a rounded track tinted by the checked state, with a
 * circular knob that sits at the right edge when checked and the left edge when not. Style chooses
 * the knob and label colours. Each paint also pushes the current state onto optional linked
 * labels, showing LabelIfChecked only while checked and setting Label's colour and text.
 */
using System.Windows.Forms;

using System.Drawing;

namespace MelsaRia.Tools.Controls
{
    public class SwitchCheckBox : CheckBox
    {
        public enum SwitchStyle
        {
            OnOff = 0,

            GoodBad = 1,

            OnBadOffNeutral = 2,
        }

        public SwitchCheckBox()
        {
            // UserPaint hands all drawing to OnPaint instead of the system checkbox glyph, and
            // AllPaintingInWmPaint keeps background and foreground in one paint pass.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            Padding = new Padding(4);
        }

        public SwitchCheckBox.SwitchStyle Style { get; set; }

        public Label LabelIfChecked { get; set; }

        public Label Label { get; set; }

        public string TextIfChecked { get; set; }
        public string TextIfUnChecked { get; set; }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            var checkedColor = SystemBrushes.GradientActiveCaption;
            var unCheckedColor = SystemBrushes.GradientInactiveCaption;

            var buttonCheckedColor = Color.Black;
            var defaultButtonuncheckedColor = Color.Black;
            var buttonBorderColor = SystemColors.GradientActiveCaption;

            var checkedButtonColor = SystemBrushes.Highlight;
            var unCheckedButtonColor = Brushes.WhiteSmoke;

            // Called first so the track is drawn over a freshly cleared area rather than over the
            // previous frame.
            OnPaintBackground(pevent);

            pevent.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
            {
                int padding = this.Padding.All;
                int h = this.Height - 2 * padding;
                // Two half circles of diameter h, the left one sweeping 90 to 270 degrees and the
                // right one -90 to 90, are joined by CloseFigure into a pill. With Height 30,
                // Width 80 and padding 4, h is 22 and the arcs sit at x 4 and x 54.
                gp.AddArc(padding, padding, h, h, 90, 180);
                gp.AddArc(this.Width - h - padding, padding, h, h, -90, 180);
                gp.CloseFigure();

                pevent.Graphics.FillPath(this.Checked ? checkedColor : unCheckedColor, gp);

                // The knob uses the full height minus one pixel, so it overlaps the padded track.
                // With Height 30 and Width 80 it is 29 wide, at x 50 when checked and at x 0
                // otherwise.
                h = this.Height - 1;

                Rectangle checkButtonRect = this.Checked 
                    ? new Rectangle(this.Width - h - 1, 0, h, h) 
                    : new Rectangle(0, 0, h, h);

                Color labelColor = Color.Black;
                Brush buttonBrush = Brushes.WhiteSmoke;

                // OnBadOffNeutral has no case, so it keeps the WhiteSmoke knob and black label
                // colour set above.
                switch (this.Style)
                {
                    case SwitchStyle.GoodBad: 
                        buttonBrush = this.Checked ? Brushes.Green : Brushes.Maroon;

                        labelColor = this.Checked ? System.Drawing.Color.Green : System.Drawing.Color.Maroon;
                        break;

                    case SwitchStyle.OnOff: 
                        buttonBrush = this.Checked ? checkedButtonColor : unCheckedButtonColor;

                        labelColor = this.Checked ? buttonCheckedColor : defaultButtonuncheckedColor;
                        break;
                }

                if (this.Focused)
                {
                    using (var pen = new Pen(Color.LightGray))
                        pevent.Graphics.DrawRectangle(pen, 0, 0, this.Width - 2, this.Height - 2);
                }

                pevent.Graphics.FillEllipse(buttonBrush, checkButtonRect);

                using (var pen = new Pen(Color.LightGray))
                    pevent.Graphics.DrawEllipse(pen, checkButtonRect);

                using (var pen = new Pen(buttonBorderColor))
                    pevent.Graphics.DrawArc(pen, checkButtonRect, 0, 90);

                if (LabelIfChecked != null)
                    LabelIfChecked.Visible = this.Checked;

                if (this.Label != null)
                {
                    Label.ForeColor = labelColor;

                    // Label text changes only when the text for the current state is non-empty;
                    // otherwise its existing text is left as is.
                    if (!string.IsNullOrEmpty(TextIfChecked) && this.Checked)
                    {
                        this.Label.Text = TextIfChecked;
                    }

                    if (!string.IsNullOrEmpty(TextIfUnChecked) && !Checked)
                    {
                        this.Label.Text = TextIfUnChecked;
                    }
                }

            }
        }
    }
}
