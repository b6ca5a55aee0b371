/*
 * Exercises the shared WinForms controls and helpers without showing a window. Each test builds a
 * control, sets properties, and checks the text, colors, bounds or widths that result. Private
 * child controls are reached through Field. The switch's paint path is driven by PaintedSwitch,
 * which renders to an off-screen bitmap.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MelsaRia.Tools;
using MelsaRia.Tools.Controls;
using MelsaRia.Tools.Extensions;
using MelsaRia.Tools.Forms;
using Xunit;

namespace MelsaRia.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// A private field of the control or of the class it derives from.
        /// </summary>
        private static T Field<T>(object control, string name)
        {
            var type = control.GetType();
            // Type.GetField with NonPublic and Instance does not return private fields declared on
            // a base class, so the search climbs BaseType until some class in the chain declares
            // the name.
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        private class PaintedSwitch : SwitchCheckBox
        {
            /// <summary>
            /// OnPaint is protected, so this subclass calls it on a Graphics over a throwaway
            /// bitmap the size of the control; that runs the paint logic the switch test relies on.
            /// </summary>
            public void PaintNow()
            {
                using (var bitmap = new Bitmap(Width, Height))
                using (var graphics = Graphics.FromImage(bitmap))
                    OnPaint(new PaintEventArgs(graphics, ClientRectangle));
            }
        }

        [Fact]
        public void RtfFormAppendsLinesAndLaysOutOnResize()
        {
            using (var form = new RtfForm())
            {
                form.AppendLine("first");
                form.AppendLine("second");
                // Each AppendLine adds its text plus a newline, and the caret is expected back at
                // the start rather than after the last line.
                Assert.Equal("first\nsecond\n", form.rtbLicense.Text);
                Assert.Equal(0, form.rtbLicense.SelectionStart);

                form.ClientSize = new Size(300, 200);

                // For a 300×200 client area the box is inset 4 on the left, top and right (300 − 8
                // = 292 wide), and a height of 182 leaves 14 below it.
                Assert.Equal(new Rectangle(4, 4, 292, 182), form.rtbLicense.Bounds);
                Assert.True(form.rtbLicense.ReadOnly);
            }
        }

        [Fact]
        public void FileAndFolderBoxesShowThePathAndKeepTheButtonRight()
        {
            using (var files = new FileTextBox())
            using (var folders = new FolderTextBox())
            {
                files.Text = "/data/in/scan.tif";
                Assert.Equal("/data/in/scan.tif", Field<TextBox>(files, "textBoxFile").Text);
                Assert.False(files.FoldersOnly);
                Assert.True(folders.FoldersOnly);

                folders.Size = new Size(200, 30);

                // At 200 wide the browse button sits flush with the right edge and the text box
                // takes the remaining width.
                var button = Field<Button>(folders, "buttonFile");
                Assert.Equal(200, button.Right);
                Assert.Equal(200 - button.Width, Field<TextBox>(folders, "textBoxFile").Width);
            }
        }

        [Fact]
        public void MenuButtonShowsItsImageAndText()
        {
            using (var menuButton = new MenuButton())
            {
                menuButton.Text = "Actions";

                var button = Field<Button>(menuButton, "button");
                Assert.Equal("Actions", button.Text);
                Assert.Equal(new Size(16, 16), button.Image.Size);
                // The private click handler is invoked directly; the test only checks that it runs
                // without throwing.
                typeof(MenuButton).GetMethod("buttonMenu_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menuButton, new object[] { button, EventArgs.Empty });
            }
        }

        [Fact]
        public void SwitchCheckBoxDrivesItsLabels()
        {
            using (var onLabel = new Label { Visible = false })
            using (var label = new Label())
            using (var box = new PaintedSwitch { Size = new Size(48, 24), Style = SwitchCheckBox.SwitchStyle.GoodBad, LabelIfChecked = onLabel, Label = label, TextIfChecked = "Good", TextIfUnChecked = "Bad" })
            {
                // The labels are expected to update on paint, so each change of state is followed
                // by PaintNow before asserting.
                box.Checked = true;
                box.PaintNow();
                Assert.True(onLabel.Visible);
                Assert.Equal("Good", label.Text);
                Assert.Equal(Color.Green, label.ForeColor);

                box.Checked = false;
                box.PaintNow();
                Assert.False(onLabel.Visible);
                Assert.Equal("Bad", label.Text);
                Assert.Equal(Color.Maroon, label.ForeColor);
            }
        }

        [Fact]
        public void LabelStatusMessageShowsInfoAndErrors()
        {
            using (var label = new Label())
            {
                var status = new LabelStatusMessage(label);

                status.ShowInfoMessage("Loaded");
                Assert.Equal("Loaded", label.Text);
                Assert.Equal(Color.DarkGoldenrod, label.ForeColor);

                // With a prefix, the prefix and the exception message are joined by one space;
                // without one, only the message is shown.
                status.ShowErrorMessage(new Exception("disk full"), "Save failed:");
                Assert.Equal("Save failed: disk full", label.Text);
                Assert.Equal(Color.Maroon, label.ForeColor);
                status.ShowErrorMessage(new Exception("disk full"));
                Assert.Equal("disk full", label.Text);
            }
        }

        [Fact]
        public void DataGridViewSkipsHiddenColumns()
        {
            using (var grid = new DataGridView())
            {
                foreach (var name in new[] { "A", "B", "C", "D", "E" })
                    grid.Columns.Add(name, name);
                grid.Columns["B"].Visible = false;
                foreach (DataGridViewColumn column in grid.Columns)
                    column.Width = 95;

                // Only the four visible columns count: 4 × 95 = 380. Visible index 1 maps to
                // column C at index 2, and an index past the visible columns comes back unchanged.
                Assert.Equal(380, grid.VisibleColumnWidth());
                Assert.Equal(4, grid.VisibleColumnCount());
                Assert.Equal(2, grid.ColumnIndex(1));
                Assert.Equal(9, grid.ColumnIndex(9));

                grid.ResizeVisibleColumns(1, 500);

                // Resizing from visible index 1 to 500 leaves A at 95 and hidden B untouched, and
                // gives C, D and E 125 each.
                Assert.Equal(new[] { 95, 95, 125, 125, 125 }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Width));
            }
        }
    }
}
