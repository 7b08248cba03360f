/*
 * Shows a caption and a description, with an optional text box and warning icon, and records which
 * button closed the form. The constructor moves and narrows the text box and label to make room
 * for the icon. Callers read InputValue and WasCancelled after the form has closed.
 */
using System;
using System.Drawing;
using Telerik.WinControls.UI;

namespace BelteRix.Bridge.Manager
{
    public partial class InputDialog : RadForm
    {
        /// <summary>
        /// Stays false until a button handler sets it, so the form reads as not cancelled if it
        /// closes some other way.
        /// </summary>
        private bool _wasCancelled;

        public InputDialog(string caption, string description, bool needTextInput, bool showIcon)
        {
            InitializeComponent();
            Text = "  " + caption;
            lblDescription.Text = description;

            int iconOffset = 0;
            if (showIcon)
            {
                warnIcon.Visible = true;
                // With the designer's 64-pixel icon the offset is 74, so the text box starts at x
                // 86 and shrinks from 318 to 244 wide.
                iconOffset = warnIcon.Width + 10;
                warnIcon.Location = new Point(12, 12);
            }
            else
            {
                warnIcon.Visible = false;
            }

            if (!needTextInput)
            {
                txtInput.Visible = false;
                // With no text box, the label moves up to y 12 to take the text box's row.
                lblDescription.Location = new Point(12 + iconOffset, 12);
                lblDescription.Width = lblDescription.Width - iconOffset;
            }
            else
            {
                txtInput.Visible = true;
                txtInput.Location = new Point(12 + iconOffset, 12);
                txtInput.Width = txtInput.Width - iconOffset;
                lblDescription.Location = new Point(12 + iconOffset, lblDescription.Location.Y);
                lblDescription.Width = lblDescription.Width - iconOffset;
            }

        }

        public string InputValue
        {
            get { return txtInput.Text; }
        }

        public bool WasCancelled => _wasCancelled;

        private void btnCancel_Click(object sender, EventArgs e)
        {
            _wasCancelled = true;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            _wasCancelled = false;
            Close();
        }
    }
}
