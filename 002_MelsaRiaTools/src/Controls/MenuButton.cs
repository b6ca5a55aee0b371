/*
 * Wraps a single Button that fills the user control and, when clicked, drops down whichever
 * ContextMenuStrip has been assigned to Menu beneath it. The control's Text is read and written
 * straight through to that inner button, so designers and bindings edit the visible caption.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace MelsaRia.Tools.Controls
{
	public class MenuButton : UserControl
    {
        System.ComponentModel.IContainer components;
        System.Windows.Forms.Button button;
        ContextMenuStrip contextMenu;
        ToolStripMenuItem menuItem1;
        ToolStripMenuItem menuItem2;
        ContextMenuStrip _Menu;

#region UI Initialization Code
private void InitializeComponent()
	{
		var resources = new ComponentResourceManager(typeof(MenuButton));
		button = new Button();
		contextMenu = new ContextMenuStrip();
		menuItem1 = new ToolStripMenuItem();
		menuItem2 = new ToolStripMenuItem();
		SuspendLayout();
		//
		// button
		//
		button.Dock = DockStyle.Fill;
		button.Image = ((Image)(resources.GetObject("button.Image")));
		button.ImageAlign = ContentAlignment.MiddleLeft;
		button.Location = new System.Drawing.Point(0, 0);
		button.Name = "button";
		button.Size = new Size(142, 83);
		button.TabIndex = 0;
		button.Text = "button";
		button.UseVisualStyleBackColor = true;
		button.Click += new EventHandler(this.buttonMenu_Click);
		button.Layout += new LayoutEventHandler(this.button_Layout);
		//
		// contextMenu
		//
		this.contextMenu.Items.AddRange(new ToolStripItem[] { this.menuItem1, this.menuItem2 });
		//
		// menuItem1
		//
		this.menuItem1.Text = "test";
		//
		// menuItem2
		//
		this.menuItem2.Text = "test";
		//
		// MenuButton
		//
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(button);
		this.Name = "MenuButton";
		this.Size = new Size(142, 83);
		ResumeLayout(false);


	}
#endregion

		public MenuButton()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		private void buttonMenu_Click(object sender, EventArgs e) 
		{
            if (null != this.Menu)
            {
                // The point is relative to button. Since the button is docked to fill from (0,0),
                // its Bottom equals its height, so a 142x83 button opens the menu at (0, 83), its
                // lower-left corner. With no Menu assigned, a click does nothing.
                this.Menu.Show(button, new Point(0, button.Bottom));
            }
        }
        private void button_Layout(object sender, LayoutEventArgs e) 
		{

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        [
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Bindable(true)
        ]
		public override string Text 
		{
			get { return this.button.Text;  }
			set { this.button.Text = value; }
		}
        [
        Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Bindable(true)
        ]
        public ContextMenuStrip Menu
        {
            get { return this._Menu; }
            set { this._Menu = value; }
        }

    }
}
