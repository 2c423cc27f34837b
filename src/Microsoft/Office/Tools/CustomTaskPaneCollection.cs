/*
 * Declares the COM interface for a collection of custom task panes that can be enumerated and
 * disposed, and that has BeginInit and EndInit members.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections;

namespace Microsoft.Office.Tools
{
    [ComImport]
    [Guid("c3a84bf1-e95b-4d23-952d-59e35673958e")]
    [DefaultMember("Item")]
    public interface CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IEnumerable, IDisposable
    {
        void BeginInit();
        void EndInit();
    }
}
