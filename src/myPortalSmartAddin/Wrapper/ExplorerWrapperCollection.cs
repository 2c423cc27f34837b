/*
 * Delegate for the event raised when an explorer wrapper closes, with the wrapper given by a Guid.
 */
using System;

namespace myPortalSmartAddin.Wrapper
{
    internal delegate void ExplorerWrapperClosedEventHandler(Guid id);
}
