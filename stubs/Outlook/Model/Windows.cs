// Part of the stand-in Outlook: the explorer (main window) with its selection and the inspectors (item
// windows). The host program calls the Raise*/Select/Open methods when its windows do those things.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn.Model
{
    public class OutlookExplorer : Explorer, IWin32Window
    {
        private readonly OutlookApplication _app;
        internal OutlookExplorer(OutlookApplication app) { _app = app; }

        /// <summary>
        /// Of these explorer events only Activate, Deactivate, Close and SelectionChange are ever
        /// raised in this stub; Outlook also fires the folder, view, window-size and clipboard
        /// ones.
        /// </summary>
        public event ExplorerEvents_10_ActivateEventHandler Activate;
        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        public event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        public event ExplorerEvents_10_ViewSwitchEventHandler ViewSwitch;
        public event ExplorerEvents_10_BeforeViewSwitchEventHandler BeforeViewSwitch;
        public event ExplorerEvents_10_DeactivateEventHandler Deactivate;
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public event ExplorerEvents_10_CloseEventHandler Close;
        public event ExplorerEvents_10_BeforeMaximizeEventHandler BeforeMaximize;
        public event ExplorerEvents_10_BeforeMinimizeEventHandler BeforeMinimize;
        public event ExplorerEvents_10_BeforeMoveEventHandler BeforeMove;
        public event ExplorerEvents_10_BeforeSizeEventHandler BeforeSize;
        public event ExplorerEvents_10_BeforeItemCopyEventHandler BeforeItemCopy;
        public event ExplorerEvents_10_BeforeItemCutEventHandler BeforeItemCut;
        public event ExplorerEvents_10_BeforeItemPasteEventHandler BeforeItemPaste;

        public Selection Selection { get; private set; } = new OutlookSelection(new object[0]);
        public IntPtr Handle { get; set; }

        public void Select(params object[] items)
        {
            Selection = new OutlookSelection(items);
            SelectionChange?.Invoke();
        }

        public void RaiseActivate()
        {
            _app.SetActiveWindow(this);
            Activate?.Invoke();
        }

        public void RaiseDeactivate() => Deactivate?.Invoke();

        public void RaiseClose()
        {
            Close?.Invoke();
            _app.Explorers.Items.Remove(this);
        }
    }

    public class OutlookExplorers : OutlookList<Explorer>, Explorers
    {
        /// <summary>
        /// NewExplorer is never raised here, and only the explorer made at startup exists, while
        /// Outlook raises it for each new explorer window.
        /// </summary>
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
        public Explorer this[object Index] => At(Index);
    }

    public class OutlookSelection : OutlookList<object>, Selection
    {
        internal OutlookSelection(IEnumerable<object> items) { Items.AddRange(items); }
        public object this[object Index] => At(Index);
    }

    public class OutlookInspector : Inspector, IWin32Window
    {
        private readonly OutlookApplication _app;
        internal OutlookInspector(OutlookApplication app, object item) { _app = app; CurrentItem = item; }

        /// <summary>
        /// Only Activate, Deactivate, Close and BeforeSize are raised in this stub; Outlook also
        /// fires the maximize, minimize, move and page-change events.
        /// </summary>
        public event InspectorEvents_10_ActivateEventHandler Activate;
        public event InspectorEvents_10_DeactivateEventHandler Deactivate;
        public event InspectorEvents_10_CloseEventHandler Close;
        public event InspectorEvents_10_BeforeMaximizeEventHandler BeforeMaximize;
        public event InspectorEvents_10_BeforeMinimizeEventHandler BeforeMinimize;
        public event InspectorEvents_10_BeforeMoveEventHandler BeforeMove;
        public event InspectorEvents_10_BeforeSizeEventHandler BeforeSize;
        public event InspectorEvents_10_PageChangeEventHandler PageChange;

        public object CurrentItem { get; }
        public IntPtr Handle { get; set; }

        /// <summary>Raises BeforeSize; true when a handler cancelled the resize.</summary>
        public bool RaiseBeforeSize()
        {
            var cancel = false;
            BeforeSize?.Invoke(ref cancel);
            return cancel;
        }

        public void RaiseActivate()
        {
            _app.SetActiveWindow(this);
            Activate?.Invoke();
        }

        public void RaiseDeactivate() => Deactivate?.Invoke();

        public void RaiseClose()
        {
            Close?.Invoke();
            _app.Inspectors.Items.Remove(this);
            if (_app.ActiveWindow() == this) _app.SetActiveWindow(null);
        }
    }

    public class OutlookInspectors : OutlookList<Inspector>, Inspectors
    {
        private readonly OutlookApplication _app;
        internal OutlookInspectors(OutlookApplication app) { _app = app; }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
        public Inspector this[object Index] => At(Index);

        /// <summary>Opens a window for the item: its Open event (null when cancelled), NewInspector, Activate.</summary>
        public OutlookInspector Open(object item)
        {
            var outlookItem = item as OutlookItem;
            if (outlookItem != null && !outlookItem.RaiseOpen()) return null;
            var inspector = new OutlookInspector(_app, item);
            Items.Add(inspector);
            NewInspector?.Invoke(inspector);
            inspector.RaiseActivate();
            return inspector;
        }
    }
}
