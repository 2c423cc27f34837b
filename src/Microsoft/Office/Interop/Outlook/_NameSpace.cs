/*
 * Declares the COM interface that gives managed code Outlook's namespace object: its session,
 * accounts, stores and Exchange connection mode, plus lookups of items, recipients and address
 * entries by entry ID, and the global address list. Each member is bound by its DispId, and calls
 * go to the COM object. Strings cross as BSTRs, and results come back as COM interface pointers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The Guid is Outlook's _NameSpace one; keep the Guid and each DispId exactly as Outlook
    /// defines them.
    /// </summary>
    [ComImport]
    [Guid("00063002-0000-0000-C000-000000000046")]
    public interface _NameSpace
    {
        [DispId(61451)]
        NameSpace Session
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(61451)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The item comes back as a plain IDispatch object, so callers cast it to the item type
        /// they expect. EntryIDStore may be left out, and it is passed as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8457)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetItemFromID([In][MarshalAs(UnmanagedType.BStr)] string EntryIDItem, [In][Optional][MarshalAs(UnmanagedType.Struct)] object EntryIDStore);

        /// <summary>
        /// The entry ID goes across as a BSTR, and the interface that comes back is wrapped as a
        /// Recipient.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8455)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Recipient GetRecipientFromID([In][MarshalAs(UnmanagedType.BStr)] string EntryID);

        [DispId(64193)]
        OlExchangeConnectionMode ExchangeConnectionMode
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(64193)]
            get;
        }

        [DispId(64208)]
        Microsoft.Office.Interop.Outlook.Accounts Accounts
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(64208)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(64216)]
        Microsoft.Office.Interop.Outlook.Stores Stores
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(64216)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64260)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AddressEntry GetAddressEntryFromID([In][MarshalAs(UnmanagedType.BStr)] string ID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64261)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AddressList GetGlobalAddressList();
    }
}
