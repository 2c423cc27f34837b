/*
 * Runs an action once after a delay, and skips it when the token is cancelled before or during the
 * wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    ///     Used to execute Action Methods
    /// </summary>
    public static class ActionExecutor
    {
        /// <summary>
        /// As async void it returns at the first await and gives callers nothing to await.
        /// </summary>
        public static async void Execute(Action action, int timeoutInMilliseconds, CancellationToken ct)
        {
            try
            {
                if (ct.IsCancellationRequested)
                {
                    SiAuto.Main.LogMessage("CancellationRequested. await Task.Delay and action() won't be executed");
                    return;
                }
                // Cancellation during the delay throws an OperationCanceledException that is
                // caught below, so the action does not run.
                await Task.Delay(timeoutInMilliseconds, ct);
                action();
            }
            catch (OperationCanceledException e)
            {
                SiAuto.Main.LogMessage("ActionExecutor was cancelled.");
                SiAuto.Main.LogException(e);
            }
        }
    }
}
