namespace BelteRix.Bridge.Manager
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Telerik.WinControls;
    using Telerik.WinControls.Data;
    using Telerik.WinControls.Enumerations;
    using Telerik.WinControls.Primitives;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Data;
    using Telerik.WinControls.UI.Localization;
    using Telerik.WinControls.UI.Docking;

    public partial class InputDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Telerik.WinControls.UI.RadTextBox txtInput;
        private Telerik.WinControls.UI.RadButton btnCancel;
        private Telerik.WinControls.UI.RadButton btnOk;
        private Telerik.WinControls.UI.RadLabel lblDescription;
        private Telerik.WinControls.UI.RadPictureBox warnIcon;
        private Telerik.WinControls.Themes.TelerikMetroTheme telerikMetroTheme1;
        private Telerik.WinControls.Themes.FluentTheme fluentTheme1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputDialog));
            txtInput = new RadTextBox();
            btnCancel = new RadButton();
            btnOk = new RadButton();
            lblDescription = new RadLabel();
            warnIcon = new RadPictureBox();
            telerikMetroTheme1 = new Telerik.WinControls.Themes.TelerikMetroTheme();
            fluentTheme1 = new Telerik.WinControls.Themes.FluentTheme();
            ((ISupportInitialize)txtInput).BeginInit();
            ((ISupportInitialize)btnCancel).BeginInit();
            ((ISupportInitialize)btnOk).BeginInit();
            ((ISupportInitialize)lblDescription).BeginInit();
            ((ISupportInitialize)warnIcon).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // txtInput
            // 
            txtInput.Location = new Point(12, 12);
            txtInput.Name = "txtInput";
            txtInput.Size = new Size(318, 24);
            txtInput.TabIndex = 1;
            txtInput.ThemeName = "Fluent";
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(104, 119);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(110, 24);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.ThemeName = "Fluent";
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(220, 119);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(110, 24);
            btnOk.TabIndex = 4;
            btnOk.Text = "Continue";
            btnOk.ThemeName = "Fluent";
            btnOk.Click += btnOk_Click;
            // 
            // lblDescription
            // 
            lblDescription.AutoSize = false;
            lblDescription.Location = new Point(12, 38);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(318, 75);
            lblDescription.TabIndex = 5;
            lblDescription.TextAlignment = ContentAlignment.TopLeft;
            lblDescription.ThemeName = "Fluent";
            // 
            // warnIcon
            // 
            warnIcon.Image = (Image)resources.GetObject("warnIcon.Image");
            warnIcon.Location = new Point(12, 55);
            warnIcon.Name = "warnIcon";
            warnIcon.Size = new Size(64, 64);
            warnIcon.TabIndex = 6;
            warnIcon.ThemeName = "TelerikMetro";
            warnIcon.Visible = false;
            // 
            // InputDialog
            // 
            AcceptButton = btnOk;
            AutoScaleBaseSize = new Size(7, 15);
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(337, 155);
            ControlBox = false;
            Controls.Add(warnIcon);
            Controls.Add(lblDescription);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            Controls.Add(txtInput);
            Font = new Font("Segoe UI", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InputDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "";
            ThemeName = "Fluent";
            TopMost = true;
            ((ISupportInitialize)txtInput).EndInit();
            ((ISupportInitialize)btnCancel).EndInit();
            ((ISupportInitialize)btnOk).EndInit();
            ((ISupportInitialize)lblDescription).EndInit();
            ((ISupportInitialize)warnIcon).EndInit();
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
