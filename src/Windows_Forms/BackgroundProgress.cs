using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GalreRo.Models;
using GalreRo.Models.Calculation;

namespace GalreRo.Windows_Forms
{
    /// <summary>
    /// Progress bar window shown on a second thread while the main thread works.
    /// The public methods may be called from any thread.
    /// </summary>
    public class BackgroundProgress : Form
    {
        private readonly object sync = new object();
        private ProgressBar progressBar;
        private Label label;
        private int count;
        private int steps;
        private bool counted;
        private bool closeRequested;
        private bool closed;

        public BackgroundProgress()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            label = new Label();
            progressBar = new ProgressBar();

            label.Text = "Working, please wait...";
            label.Location = new Point(12, 12);
            label.Size = new Size(360, 20);

            progressBar.Location = new Point(12, 40);
            progressBar.Size = new Size(360, 23);
            progressBar.Minimum = 0;

            ClientSize = new Size(384, 78);
            Controls.Add(label);
            Controls.Add(progressBar);
            Text = "GalreRo";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            Shown += (s, e) => UpdateProgress();
            FormClosed += (s, e) => { lock (sync) { closed = true; } };
        }

        /// <summary>
        /// Sets the number of steps to the number of items to import.
        /// </summary>
        public void ProgressBartCount(ImportMultipleStructures importData)
        {
            SetCount(CountItems(importData));
        }

        /// <summary>
        /// Sets the number of steps to the number of elements in all categories.
        /// </summary>
        public void ProgressBartCount(ElementCategories elementCategories)
        {
            SetCount(CountItems(elementCategories));
        }

        /// <summary>
        /// Steps the bar by one; the form closes itself when the count is reached.
        /// </summary>
        public void ProgrssBarChange()
        {
            lock (sync)
            {
                steps++;
            }
            PostUpdate();
        }

        /// <summary>
        /// Closes the form from any thread (also if it is not shown yet or already closed).
        /// </summary>
        public void DisposeForm()
        {
            lock (sync)
            {
                closeRequested = true;
            }
            PostUpdate();
        }

        private void SetCount(int value)
        {
            lock (sync)
            {
                count = value;
                counted = true;
            }
            PostUpdate();
        }

        /// <summary>Sums the Count of every public collection property of the object.</summary>
        private static int CountItems(object data)
        {
            int total = 0;
            if (data == null)
            {
                return total;
            }
            foreach (var property in data.GetType().GetProperties())
            {
                var collection = property.GetValue(data, null) as ICollection;
                if (collection != null)
                {
                    total += collection.Count;
                }
            }
            return total;
        }

        /// <summary>Runs UpdateProgress on the UI thread if the handle exists; otherwise Shown applies the state.</summary>
        private void PostUpdate()
        {
            lock (sync)
            {
                if (closed || IsDisposed || !IsHandleCreated)
                {
                    return;
                }
            }
            try
            {
                BeginInvoke(new MethodInvoker(UpdateProgress));
            }
            catch (InvalidOperationException)
            {
                // The handle was destroyed meanwhile.
            }
        }

        private void UpdateProgress()
        {
            int currentCount, currentSteps;
            bool close;
            lock (sync)
            {
                if (closed || IsDisposed)
                {
                    return;
                }
                currentCount = count;
                currentSteps = steps;
                close = closeRequested || (counted && currentSteps >= currentCount);
            }
            progressBar.Maximum = Math.Max(currentCount, 1);
            progressBar.Value = Math.Min(currentSteps, progressBar.Maximum);
            if (close)
            {
                Close();
            }
        }
    }
}
