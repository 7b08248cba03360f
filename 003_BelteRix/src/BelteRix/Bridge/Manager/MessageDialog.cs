/*
 * Builds a modal message box in code: a system icon, a bold caption and a description in one text
 * column, and an OK button. Each label's height comes from measuring its text before it is placed.
 * Each control below is then positioned from the bottom of the one above it, and the client size
 * is set from the button's position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace BelteRix.Bridge.Manager
{
    /// <summary>
    /// Shows a caption and a message with an error, warning or information icon and an OK button.
    /// The caption is both the window title and the heading of the message, and the window grows
    /// with the message.
    /// </summary>
    public class MessageDialog : RadForm
    {
        /// <summary>
        /// Left edge of both labels, to the right of the 32-pixel icon at x 12. With TextWidth it
        /// also sets the button's right edge and the client width: 56 + 330 + 12 = 398.
        /// </summary>
        private const int TextLeft = 56;
        private const int TextWidth = 330;

        private readonly RadPictureBox picIcon;
        private readonly RadLabel lblCaption;
        private readonly RadLabel lblDescription;
        private readonly RadButton btnOk;

        public MessageDialog(bool isError, bool isWarning, string caption, string description)
        {
            picIcon = new RadPictureBox();
            lblCaption = new RadLabel();
            lblDescription = new RadLabel();
            btnOk = new RadButton();
            SuspendLayout();

            Font = new Font("Segoe UI", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

            // Error wins when both flags are true; neither flag gives the information icon.
            Icon icon = isError ? SystemIcons.Error : isWarning ? SystemIcons.Warning : SystemIcons.Information;
            picIcon.Image = icon.ToBitmap();
            picIcon.Location = new Point(12, 12);
            picIcon.Name = "picIcon";
            picIcon.Size = new Size(32, 32);
            picIcon.SizeMode = PictureBoxSizeMode.CenterImage;

            // Turned off so the measured Size set below is kept rather than replaced by the
            // label's own sizing.
            lblCaption.AutoSize = false;
            lblCaption.Font = new Font(Font, FontStyle.Bold);
            lblCaption.Location = new Point(TextLeft, 12);
            lblCaption.Name = "lblCaption";
            lblCaption.Size = new Size(TextWidth, Measure(caption, lblCaption.Font));
            lblCaption.Text = caption;
            lblCaption.ThemeName = "Fluent";

            lblDescription.AutoSize = false;
            // Starts 8 pixels under the caption, so a caption that wraps to more lines pushes the
            // description down.
            lblDescription.Location = new Point(TextLeft, lblCaption.Bottom + 8);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(TextWidth, Measure(description, Font));
            lblDescription.Text = description;
            lblDescription.TextAlignment = ContentAlignment.TopLeft;
            lblDescription.ThemeName = "Fluent";

            btnOk.DialogResult = DialogResult.OK;
            // The button's right edge lines up with the text column. It sits 12 pixels below the
            // description or the icon, whichever ends lower, so a one-line message still clears
            // the 32-pixel icon.
            btnOk.Location = new Point(TextLeft + TextWidth - 110, Math.Max(lblDescription.Bottom, picIcon.Bottom) + 12);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(110, 30);
            btnOk.Text = "OK";
            btnOk.ThemeName = "Fluent";

            AcceptButton = btnOk;
            // OK serves as both accept and cancel button, so Enter and Escape both close the
            // dialog with DialogResult.OK.
            CancelButton = btnOk;
            ClientSize = new Size(TextLeft + TextWidth + 12, btnOk.Bottom + 12);
            ControlBox = false;
            Controls.Add(picIcon);
            Controls.Add(lblCaption);
            Controls.Add(lblDescription);
            Controls.Add(btnOk);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MessageDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "  " + caption;
            ThemeName = "Fluent";
            TopMost = true;
            ResumeLayout(false);
        }

        private static int Measure(string text, Font font)
        {
            // Wraps at TextWidth with no height limit, so the height grows with the number of
            // wrapped lines; null is measured as empty text, and 4 pixels are added to the
            // measured height.
            Size size = TextRenderer.MeasureText(text ?? string.Empty, font, new Size(TextWidth, int.MaxValue), TextFormatFlags.WordBreak);
            return size.Height + 4;
        }
    }
}
