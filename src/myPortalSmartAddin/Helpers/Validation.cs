using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    /// Runs the Validating handlers of controls as focus changes would, so they set their error
    /// marks, and reports whether any handler cancelled.
    /// </summary>
    internal static class Validation
    {
        private static readonly MethodInfo OnValidating =
            typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic);

        public static bool HasValidationErrors(this Control.ControlCollection controls)
        {
            var hasErrors = false;
            foreach (Control control in controls)
            {
                // every control is validated, so each one shows its own mark
                if (!IsValid(control))
                {
                    hasErrors = true;
                }
                if (HasValidationErrors(control.Controls))
                {
                    hasErrors = true;
                }
            }
            return hasErrors;
        }

        public static bool IsValid(Control control)
        {
            var e = new CancelEventArgs();
            OnValidating.Invoke(control, new object[] { e });
            return !e.Cancel;
        }
    }
}
