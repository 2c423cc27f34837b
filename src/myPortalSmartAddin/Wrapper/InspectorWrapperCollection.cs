/*
 * Delegate for the event raised when an inspector wrapper closes, with the wrapper given by a
 * Guid.
 */
using System;

namespace myPortalSmartAddin.Wrapper
{
    internal delegate void InspectorWrapperClosedEventHandler(Guid id);
}
