/*
 * Declares COM interop interfaces for Outlook address entries, address lists and attachments, and
 * the delegate types that Explorer, Inspector, collection and item events invoke. The interfaces
 * are ComImport with fixed Guids and DispIds, so calls reach the live Outlook objects. An
 * AddressList yields AddressEntries, which is indexed to get an AddressEntry. An entry then gives
 * its contact, Exchange user or property accessor. Delegates with a ref bool Cancel marshal the
 * flag in and out, so a value a handler writes is seen by the event source after the handler
 * returns.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// The interface extends IEnumerable, so a foreach over the entries uses the enumerator the COM
	/// object exposes.
	/// </summary>
	[Guid("0006304A-0000-0000-C000-000000000046")]
	[ComImport]
	public interface AddressEntries : IEnumerable
	{
		/// <summary>
		/// The index is marshalled as a VARIANT, so an int or a string can be passed, and the COM
		/// side decides how to look it up.
		/// </summary>
		[DispId(0)]
		AddressEntry this[[In][MarshalAs(UnmanagedType.Struct)] object Index] { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0)][return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	[Guid("0006304B-0000-0000-C000-000000000046")]
	[ComImport]
	public interface AddressEntry
	{
		[DispId(14592)]
		OlDisplayType DisplayType { [MethodImpl(MethodImplOptions.InternalCall)][DispId(14592)] get; }
		/// <summary>
		/// Name is read and written through the same DispId; the setter sends the new value in as a
		/// BSTR.
		/// </summary>
		[DispId(12289)]
		string Name { [MethodImpl(MethodImplOptions.InternalCall)][DispId(12289)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(12289)][param: In][param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// GetContact and GetExchangeUser each return an interface pointer to a different view of
		/// the same entry.
		/// </summary>
		[DispId(64240)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ContactItem GetContact();

		[DispId(64241)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ExchangeUser GetExchangeUser();

		[DispId(64242)]
		OlAddressEntryUserType AddressEntryUserType { [MethodImpl(MethodImplOptions.InternalCall)][DispId(64242)] get; }

		/// <summary>
		/// PropertyAccessor gives access to the entry's properties through a separate COM object.
		/// </summary>
		[DispId(64253)]
		PropertyAccessor PropertyAccessor { [MethodImpl(MethodImplOptions.InternalCall)][DispId(64253)][return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	[Guid("00063049-0000-0000-C000-000000000046")]
	[ComImport]
	public interface AddressList
	{
		[DispId(256)]
		AddressEntries AddressEntries { [MethodImpl(MethodImplOptions.InternalCall)][DispId(256)][return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	/// <summary>
	/// The Quit handler takes no arguments, so it cannot cancel the quit.
	/// </summary>
	public delegate void ApplicationEvents_11_QuitEventHandler();

	[Guid("00063007-0000-0000-C000-000000000046")]
	[ComImport]
	public interface Attachment
	{
		[DispId(12289)]
		string DisplayName { [DispId(12289), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(12289), MethodImpl(MethodImplOptions.InternalCall)][param: MarshalAs(UnmanagedType.BStr), In] set; }

		/// <summary>
		/// SaveAsFile sends the target path as a BSTR, and the COM object writes the attachment
		/// there.
		/// </summary>
		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SaveAsFile([In][MarshalAs(UnmanagedType.BStr)] string Path);
	}

	public delegate void ExplorerEvents_10_ActivateEventHandler();
	/// <summary>
	/// NewFolder arrives as a plain IDispatch object rather than a typed MAPIFolder, so a handler
	/// must cast it before use.
	/// </summary>
	public delegate void ExplorerEvents_10_BeforeFolderSwitchEventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object NewFolder, [In][Out] ref bool Cancel);
	public delegate void ExplorerEvents_10_BeforeItemCopyEventHandler([In][Out] ref bool Cancel);
	public delegate void ExplorerEvents_10_BeforeItemCutEventHandler([In][Out] ref bool Cancel);
	/// <summary>
	/// ClipboardContent is a VARIANT passed by reference, while Target is the folder being pasted
	/// into.
	/// </summary>
	public delegate void ExplorerEvents_10_BeforeItemPasteEventHandler([In][MarshalAs(UnmanagedType.Struct)] ref object ClipboardContent, [In][MarshalAs(UnmanagedType.Interface)] MAPIFolder Target, [In][Out] ref bool Cancel);
	public delegate void ExplorerEvents_10_BeforeMaximizeEventHandler([In][Out] ref bool Cancel);
	public delegate void ExplorerEvents_10_BeforeMinimizeEventHandler([In][Out] ref bool Cancel);
	public delegate void ExplorerEvents_10_BeforeMoveEventHandler([In][Out] ref bool Cancel);
	/// <summary>
	/// [Out][In] and [In][Out] mean the same thing, since attribute order does not matter.
	/// </summary>
	public delegate void ExplorerEvents_10_BeforeSizeEventHandler([Out][In] ref bool Cancel);
	/// <summary>
	/// NewView is marshalled as a VARIANT object, unlike NewFolder, which is IDispatch.
	/// </summary>
	public delegate void ExplorerEvents_10_BeforeViewSwitchEventHandler([In][MarshalAs(UnmanagedType.Struct)] object NewView, [In][Out] ref bool Cancel);
	public delegate void ExplorerEvents_10_CloseEventHandler();
	public delegate void ExplorerEvents_10_DeactivateEventHandler();
	public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
	public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
	public delegate void ExplorerEvents_10_ViewSwitchEventHandler();
	/// <summary>
	/// The handler receives the newly created Explorer as an interface pointer.
	/// </summary>
	public delegate void ExplorersEvents_NewExplorerEventHandler([In][MarshalAs(UnmanagedType.Interface)] Explorer Explorer);
	public delegate void InspectorEvents_10_ActivateEventHandler();
	public delegate void InspectorEvents_10_BeforeMaximizeEventHandler([Out][In] ref bool Cancel);
	public delegate void InspectorEvents_10_BeforeMinimizeEventHandler([Out][In] ref bool Cancel);
	public delegate void InspectorEvents_10_BeforeMoveEventHandler([Out][In] ref bool Cancel);
	public delegate void InspectorEvents_10_BeforeSizeEventHandler([Out][In] ref bool Cancel);
	public delegate void InspectorEvents_10_CloseEventHandler();
	public delegate void InspectorEvents_10_DeactivateEventHandler();
	/// <summary>
	/// ActivePageName is passed by reference as a BSTR, in and out, so a handler can name another page.
	/// </summary>
	public delegate void InspectorEvents_10_PageChangeEventHandler([In][Out][MarshalAs(UnmanagedType.BStr)] ref string ActivePageName);
	/// <summary>
	/// The handler receives the newly created Inspector as an interface pointer.
	/// </summary>
	public delegate void InspectorsEvents_NewInspectorEventHandler([In][MarshalAs(UnmanagedType.Interface)] Inspector Inspector);
	/// <summary>
	/// Open and Write both expose a Cancel flag that is marshalled in and out.
	/// </summary>
	public delegate void ItemEvents_10_OpenEventHandler([In][Out] ref bool Cancel);
	public delegate void ItemEvents_10_WriteEventHandler([In][Out] ref bool Cancel);
}
