/*
 * Modal prompt about one material name: Overwrite and Skip close it with OK or Cancel, and Enter
 * and Esc act as those two buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalreRo.Windows_Forms
{
    /// <summary>
    /// Asks whether an existing material with the same name is overwritten.
    /// OK = overwrite, Cancel = skip.
    /// </summary>
    public class MaterialName : Form
    {
        /// <summary>
        /// Name of the material that already exists.
        /// </summary>
        public string materialName;

        private Label messageLabel;
        private Button overwriteButton;
        private Button skipButton;

        public MaterialName()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            messageLabel = new Label();
            overwriteButton = new Button();
            skipButton = new Button();

            messageLabel.Location = new Point(12, 12);
            messageLabel.Size = new Size(360, 48);

            overwriteButton.Text = "Overwrite";
            overwriteButton.DialogResult = DialogResult.OK;
            overwriteButton.Location = new Point(216, 70);
            overwriteButton.Size = new Size(75, 25);

            skipButton.Text = "Skip";
            skipButton.DialogResult = DialogResult.Cancel;
            skipButton.Location = new Point(297, 70);
            skipButton.Size = new Size(75, 25);

            ClientSize = new Size(384, 107);
            Controls.Add(messageLabel);
            Controls.Add(overwriteButton);
            Controls.Add(skipButton);
            AcceptButton = overwriteButton;
            CancelButton = skipButton;
            Text = "Material already exists";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// materialName is read at load time, so it must be set before the dialog is shown; null
        /// shows as empty quotes.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            messageLabel.Text = "The material \"" + materialName + "\" already exists. Overwrite it?";
            base.OnLoad(e);
        }
    }
}
