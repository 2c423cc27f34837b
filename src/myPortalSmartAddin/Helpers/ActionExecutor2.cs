/*
 * Polls the session version again and again on a background thread. The constructor wires a
 * BackgroundWorker to its handlers and starts a three-second timer. Each tick starts the worker
 * when it is idle, and the worker calls Getversion in a loop until cancellation is requested. The
 * completion handler logs whether the worker ended with an error, by cancellation or normally.
 */
using System;
using System.ComponentModel;
using System.Timers;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    ///     Used to execute Action Methods
    /// </summary>
    internal class ActionExecutor2
    {
        private BackgroundWorker _worker;

        public ActionExecutor2()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ActionExecutor2");
            try
            {
                _worker = new BackgroundWorker();
                _worker.WorkerSupportsCancellation = true;
                _worker.WorkerReportsProgress = true;
                _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                _worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

                var timer1 = new Timer(3000.0);
                timer1.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                timer1.Start();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ActionExecutor2");
            }
        }

        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException while the worker is still running,
            // so the busy check keeps timer ticks from restarting it.
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // The loop has no exit other than a pending cancellation, and setting e.Cancel makes
            // the completion handler see Cancelled.
            while (true)
            {
                if ((worker.CancellationPending == true))
                {
                    e.Cancel = true;
                    break;
                }
                // An exception here ends DoWork and reaches the completion handler as e.Error.
                Globals.ThisAddIn.Session.Getversion();
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs once DoWork ends, and checks Error before Cancelled.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // First, handle the case where an exception was thrown.
            if (e.Error != null)
            {
                SiAuto.Main.LogMessage("There was an error in ActionExecutor2 worker");
                SiAuto.Main.LogError(e.Error.Message);
            }
            else if (e.Cancelled)
            {
                SiAuto.Main.LogMessage("ActionExecutor2 worker was cancelled");
            }
            else
            {
                // Everything completed normally.
                SiAuto.Main.LogMessage("ActionExecutor2 worker completed succesfully.");
            }
        }
    }
}
