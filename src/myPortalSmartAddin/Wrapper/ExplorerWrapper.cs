/*
 * Wraps one Outlook explorer window. The constructor gives it a fresh Guid, subscribes protected
 * virtual hooks to fifteen explorer events, then calls Initialize. Subclasses override those
 * hooks; in this class only SelectionChange has a body, and it raises InvalidateControl with the
 * id mainExplorerTab. When Outlook closes the explorer, Explorer_Close runs the Close hook,
 * detaches the handlers, drops the Explorer reference and raises Closed with the Guid so listeners
 * can tell which wrapper ended.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using System;

namespace myPortalSmartAddin.Wrapper
{
    internal class ExplorerWrapper
    {
        // Event Signatures
        public event ExplorerWrapperClosedEventHandler Closed;
        /// <summary>
        /// Raised from SelectionChange; the args carry the id of the control that listeners should
        /// refresh.
        /// </summary>
        public event EventHandler<InvalidateEventArgs> InvalidateControl;

        // Public Properties
        public Guid Id { get; private set; }

        // Private Properties
        private Outlook.Explorer Explorer { get; set; }

        /// <summary>
        /// Order matters: Explorer must be set before HookEvents casts it, and the handlers are
        /// attached before Initialize, so a subclass's setup runs with events already live.
        /// </summary>
        public ExplorerWrapper(Outlook.Explorer explorer)
        {
            Id = Guid.NewGuid();
            Explorer = explorer;
            HookEvents(true);
            Initialize();
        }

        private void HookEvents(bool attach)
        {
            // The interop Explorer exposes these events through the ExplorerEvents_10_Event
            // interface, so the cast is needed to subscribe.
            var events = (Outlook.ExplorerEvents_10_Event)Explorer;
            if (attach)
            {
                events.Activate += Activate;
                events.Deactivate += Deactivate;
                events.SelectionChange += SelectionChange;
                events.FolderSwitch += FolderSwitch;
                events.BeforeFolderSwitch += BeforeFolderSwitch;
                events.ViewSwitch += ViewSwitch;
                events.BeforeViewSwitch += BeforeViewSwitch;
                events.BeforeMaximize += BeforeMaximize;
                events.BeforeMinimize += BeforeMinimize;
                events.BeforeMove += BeforeMove;
                events.BeforeSize += BeforeSize;
                events.BeforeItemCopy += BeforeItemCopy;
                events.BeforeItemCut += BeforeItemCut;
                events.BeforeItemPaste += BeforeItemPaste;
                events.Close += Explorer_Close;
            }
            else
            {
                // Removal mirrors the attach list one for one; a handler left attached would keep
                // this wrapper referenced from the COM event source.
                events.Activate -= Activate;
                events.Deactivate -= Deactivate;
                events.SelectionChange -= SelectionChange;
                events.FolderSwitch -= FolderSwitch;
                events.BeforeFolderSwitch -= BeforeFolderSwitch;
                events.ViewSwitch -= ViewSwitch;
                events.BeforeViewSwitch -= BeforeViewSwitch;
                events.BeforeMaximize -= BeforeMaximize;
                events.BeforeMinimize -= BeforeMinimize;
                events.BeforeMove -= BeforeMove;
                events.BeforeSize -= BeforeSize;
                events.BeforeItemCopy -= BeforeItemCopy;
                events.BeforeItemCut -= BeforeItemCut;
                events.BeforeItemPaste -= BeforeItemPaste;
                events.Close -= Explorer_Close;
            }
        }

        /// <summary>
        /// Close runs first while Explorer is still set, and HookEvents(false) needs Explorer for
        /// its cast, so it must come before the reference is nulled; reversed, the unsubscribe
        /// would hit a null reference.
        /// </summary>
        private void Explorer_Close()
        {
            Close();
            HookEvents(false);
            Explorer = null;
            // Closed may have no subscribers, hence the null check; listeners receive only the
            // Guid, not the wrapper.
            if (Closed != null)
            {
                Closed(Id);
            }
        }

        // react to SelectionChanged and invalidate the control
        // https://msdn.microsoft.com/en-us/library/microsoft.office.tools.ui.control_methods.aspx
        private void RaiseInvalidateControl(string controlId)
        {
            // Skipped when nobody has subscribed; otherwise sends this wrapper as sender with the
            // given control id.
            if (InvalidateControl != null)
            {
                InvalidateControl(
                    this,
                    new InvalidateEventArgs(controlId));
            }
        }

        /// <summary>
        /// Called once at the end of the constructor, after all handlers are attached.
        /// </summary>
        protected virtual void Initialize()
        { }

        protected virtual void PageChange(ref string activePageName)
        { }
        /// <summary>
        /// Each Before* hook receives cancel by ref; an override that sets it to true stops the
        /// window action, and the base leaves it as passed.
        /// </summary>
        protected virtual void BeforeSize(ref bool cancel)
        {}
        protected virtual void BeforeMove(ref bool cancel)
        {}
        protected virtual void BeforeMinimize(ref bool cancel)
        {}
        protected virtual void BeforeMaximize(ref bool cancel)
        {}
        protected virtual void Deactivate()
        { }

        protected virtual void Activate()
        { }
        protected virtual void Close()
        {}
        protected virtual void ViewSwitch()
        { }
        /// <summary>
        /// Each selection change asks listeners to invalidate the mainExplorerTab control, so its
        /// state can be re-read for the new selection.
        /// </summary>
        protected virtual void SelectionChange()
        {
            RaiseInvalidateControl("mainExplorerTab");
        }
        protected virtual void FolderSwitch()
        { }
        protected virtual void BeforeViewSwitch(Object newView, ref bool cancel)
        { }
        /// <summary>
        /// clipboardContent is passed by ref, so an override can change what gets pasted into
        /// target, or cancel the paste entirely.
        /// </summary>
        protected virtual void BeforeItemPaste(ref Object clipboardContent, 
            Outlook.MAPIFolder target, ref bool cancel)
        { }
        protected virtual void BeforeItemCut(ref bool cancel)
        { }
        protected virtual void BeforeItemCopy(ref bool cancel)
        { }
        protected virtual void BeforeFolderSwitch(Object newFolder, ref bool cancel)
        { }            
    }    

    // http://stackoverflow.com/questions/16203821/passing-custom-eventargs-in-events
    public class InvalidateEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and exposed only through the read-only ControlId, so the id
        /// cannot change after the event is raised.
        /// </summary>
        private readonly string _mControlId;

        public InvalidateEventArgs(string controlId)
        {
            _mControlId = controlId;
        }

        public string ControlId
        {
            get
            {
                return _mControlId;
            }
        }
    }
}
