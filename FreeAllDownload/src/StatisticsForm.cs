/*
 * Shows a modal dialog with four download statistics: total files, total size, uploaded size and
 * remaining size. A caller builds it with a parent form, may set CenterToParentForm, then calls
 * ShowForm, which copies the values into labels and enters ShowDialog. During that modal loop the
 * Load handler centers the dialog over the parent when asked. Control text, sizes and positions
 * are read from the form's resources in InitializeComponent.
 */
using AlnoZa.AppFx;
using AlnoZa.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FreeAllDownload
{
    public class StatisticsForm : LocalizableForm
    {
        /// <summary>
        /// Horizontal gap in pixels between a caption label and its value label.
        /// </summary>
        private const int MARGIN = 5;
        /// <summary>
        /// May be null; then the Load handler leaves the position alone.
        /// </summary>
        private System.Windows.Forms.Form m_parentForm;
        /// <summary>
        /// Starts true, so centering is on unless a caller turns it off.
        /// </summary>
        private bool m_centerToParent;

        /// <summary>
        /// The fields are set before InitializeComponent, which wires the Load handler that reads
        /// them.
        /// </summary>
        public StatisticsForm(System.Windows.Forms.Form parentForm)
        {
            m_parentForm = parentForm;
            m_centerToParent = true;
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Load, not Shown. Centering happens only when a parent form is set and
        /// CenterToParentForm is true; otherwise the form keeps the position set by its resources.
        /// </summary>
        private void OnShown(object sender, EventArgs e)
        {
            if (m_parentForm != null)
            {
                if (CenterToParentForm)
                {
                    WindowUtils.CenterToParent((System.Windows.Forms.Form)this, m_parentForm);
                }
            }
        }

        /// <summary>
        /// Load fires inside ShowDialog, so this must be set before ShowForm to change where the
        /// dialog opens.
        /// </summary>
        public bool CenterToParentForm
        {
            get { return m_centerToParent; }
            set { m_centerToParent = value; }
        }

        /// <summary>
        /// st must not be null. Values are shown with plain ToString, so they get no unit or size
        /// formatting.
        /// </summary>
        private void FillForm(DownloadStatistics st)
        {
            m_lblTotalFilesValue.Text = st.GetTotalFiles().ToString();
            m_lblTotalSizeValue.Text = st.GetTotalSize().ToString();
            m_lblUploadedSizeValue.Text = st.GetUploadedSize().ToString();
            m_lblRemainedSizeValue.Text = st.GetRemainedSize().ToString();
        }

        public DialogResult ShowForm(DownloadStatistics st)
        {
            // Labels are filled before the modal loop starts, so they already hold values when
            // Load runs. Closing with btnClose returns Cancel.
            FillForm(st);
            return ShowDialog();
        }

        private void PositionLabels()
        {
            // Each value label starts MARGIN pixels right of its caption's right edge. For
            // example, a caption at Left 10 with Width 80 puts its value at 95.
            m_lblTotalFilesValue.Left = m_lblTotalFilesCaption.Left + m_lblTotalFilesCaption.Width + StatisticsForm.MARGIN;
            m_lblTotalSizeValue.Left = m_lblTotalSizeCaption.Left + m_lblTotalSizeCaption.Width + StatisticsForm.MARGIN;
            m_lblUploadedSizeValue.Left = m_lblUploadedSizeCaption.Left + m_lblUploadedSizeCaption.Width + StatisticsForm.MARGIN;
            m_lblRemainedSizeValue.Left = m_lblRemainedSizeCaption.Left + m_lblRemainedSizeCaption.Width + StatisticsForm.MARGIN;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on explicit disposal, not from the finalizer
            // path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each ApplyResources call copies the resource entries under the given key onto that
        /// control. SuspendLayout and ResumeLayout hold back layout until every control is
        /// configured. Setting CancelButton to btnClose lets Escape close the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatisticsForm));
            this.m_lblTitle = new System.Windows.Forms.Label();
            this.m_lblTotalFilesCaption = new System.Windows.Forms.Label();
            this.m_lblUploadedSizeCaption = new System.Windows.Forms.Label();
            this.m_lblTotalSizeCaption = new System.Windows.Forms.Label();
            this.m_lblRemainedSizeCaption = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.m_lblNote = new System.Windows.Forms.Label();
            this.m_lblTotalFilesValue = new System.Windows.Forms.Label();
            this.m_lblTotalSizeValue = new System.Windows.Forms.Label();
            this.m_lblUploadedSizeValue = new System.Windows.Forms.Label();
            this.m_lblRemainedSizeValue = new System.Windows.Forms.Label();
            this.m_separator = new System.Windows.Forms.Label();
            this.SuspendLayout();

            resources.ApplyResources(this.m_lblTitle, "m_lblFilesUpTo");
            this.m_lblTitle.Name = "m_lblFilesUpTo";

            resources.ApplyResources(this.m_lblTotalFilesCaption, "m_lblSizeUpTo");
            this.m_lblTotalFilesCaption.Name = "m_lblSizeUpTo";

            resources.ApplyResources(this.m_lblUploadedSizeCaption, "m_lblFilesTotal");
            this.m_lblUploadedSizeCaption.Name = "m_lblFilesTotal";

            resources.ApplyResources(this.m_lblTotalSizeCaption, "label1");
            this.m_lblTotalSizeCaption.Name = "label1";

            resources.ApplyResources(this.m_lblRemainedSizeCaption, "m_lblUploadedFiles");
            this.m_lblRemainedSizeCaption.Name = "m_lblUploadedFiles";

            resources.ApplyResources(this.btnClose, "btnclose");
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.m_lblNote, "label1");
            this.m_lblNote.Name = "label1";

            resources.ApplyResources(this.m_lblTotalFilesValue, "m_lblUploadedSize");
            this.m_lblTotalFilesValue.Name = "m_lblUploadedSize";

            resources.ApplyResources(this.m_lblTotalSizeValue, "m_lblTotalSize");
            this.m_lblTotalSizeValue.Name = "m_lblTotalSize";

            resources.ApplyResources(this.m_lblUploadedSizeValue, "m_lblTotalFiles");
            this.m_lblUploadedSizeValue.Name = "m_lblTotalFiles";

            resources.ApplyResources(this.m_lblRemainedSizeValue, "m_lblRemainedSize");
            this.m_lblRemainedSizeValue.Name = "m_lblRemainedSize";

            resources.ApplyResources(this.m_separator, "golabel1");
            this.m_separator.BackColor = SystemColors.ControlDark;
            this.m_separator.Name = "golabel1";

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.m_separator);
            this.Controls.Add(this.m_lblRemainedSizeValue);
            this.Controls.Add(this.m_lblUploadedSizeValue);
            this.Controls.Add(this.m_lblTotalSizeValue);
            this.Controls.Add(this.m_lblTotalFilesValue);
            this.Controls.Add(this.m_lblNote);
            this.Controls.Add(this.m_lblRemainedSizeCaption);
            this.Controls.Add(this.m_lblTotalSizeCaption);
            this.Controls.Add(this.m_lblUploadedSizeCaption);
            this.Controls.Add(this.m_lblTotalFilesCaption);
            this.Controls.Add(this.m_lblTitle);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatisticsForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnShown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Dispose releases this container only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_lblTitle;
        private System.Windows.Forms.Label m_lblTotalFilesCaption;
        private System.Windows.Forms.Label m_lblUploadedSizeCaption;
        private System.Windows.Forms.Label m_lblTotalSizeCaption;
        private System.Windows.Forms.Label m_lblRemainedSizeCaption;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label m_lblNote;
        private System.Windows.Forms.Label m_lblTotalFilesValue;
        private System.Windows.Forms.Label m_lblTotalSizeValue;
        private System.Windows.Forms.Label m_lblUploadedSizeValue;
        private System.Windows.Forms.Label m_lblRemainedSizeValue;
        private System.Windows.Forms.Label m_separator;
    }
}
