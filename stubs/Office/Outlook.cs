// Stand-in declarations of the Outlook object model (the host's COM interfaces and enums), written for
// this add-in: only the types and members its code calls. They compile into the add-in next to the
// project's own interop declarations in src/Microsoft. Plain interfaces, so the stand-in Outlook
// (stubs/Outlook) implements them; members COM hands out as IDispatch results are typed dynamic.
using System;
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public interface Application : ApplicationEvents_11_Event
    {
        string Version { get; }
        NameSpace Session { get; }
        LanguageSettings LanguageSettings { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        object ActiveWindow();
    }

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public interface NameSpace : _NameSpace { }

    public interface Accounts : IEnumerable
    {
        int Count { get; }
        Account this[object Index] { get; }
    }

    public interface Account
    {
        string UserName { get; }
        Store DeliveryStore { get; }
        OlAccountType AccountType { get; }
        Recipient CurrentUser { get; }
        string SmtpAddress { get; }
    }

    public interface Stores : IEnumerable
    {
        int Count { get; }
        Store this[object Index] { get; }
    }

    public interface Store
    {
        string DisplayName { get; }
        OlExchangeStoreType ExchangeStoreType { get; }
        string FilePath { get; }
        bool IsCachedExchange { get; }
        bool IsDataFileStore { get; }
        bool IsInstantSearchEnabled { get; }
        bool IsOpen { get; }
        MAPIFolder GetRootFolder();
    }

    public interface MAPIFolder
    {
        string Name { get; }
        string Description { get; }
        string FolderPath { get; }
        string AddressBookName { get; }
        OlItemType DefaultItemType { get; }
        Folders Folders { get; }
        PropertyAccessor PropertyAccessor { get; }
        Table GetTable(object Filter, object TableContents);
    }

    public interface Folder : MAPIFolder { }

    public interface Folders : IEnumerable
    {
        int Count { get; }
    }

    public interface Table
    {
        bool EndOfTable { get; }
        Row GetNextRow();
        int GetRowCount();
    }

    public interface Row
    {
        dynamic this[object Index] { get; }
    }

    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
        string BinaryToString(object Value);
    }

    public interface Recipient
    {
        string Address { get; }
        AddressEntry AddressEntry { get; }
        bool Resolve();
    }

    public interface ExchangeUser : AddressEntry
    {
        string Alias { get; }
        string CompanyName { get; }
        string FirstName { get; }
        string LastName { get; }
        string PrimarySmtpAddress { get; }
        string BusinessTelephoneNumber { get; }
        string MobileTelephoneNumber { get; }
    }

    public interface Attachments : IEnumerable { }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Explorers : ExplorersEvents_Event, IEnumerable
    {
        int Count { get; }
        Explorer this[object Index] { get; }
    }

    public interface ExplorersEvents_Event
    {
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public interface Explorer : ExplorerEvents_10_Event
    {
        Selection Selection { get; }
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_ActivateEventHandler Activate;
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        event ExplorerEvents_10_ViewSwitchEventHandler ViewSwitch;
        event ExplorerEvents_10_BeforeViewSwitchEventHandler BeforeViewSwitch;
        event ExplorerEvents_10_DeactivateEventHandler Deactivate;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_CloseEventHandler Close;
        event ExplorerEvents_10_BeforeMaximizeEventHandler BeforeMaximize;
        event ExplorerEvents_10_BeforeMinimizeEventHandler BeforeMinimize;
        event ExplorerEvents_10_BeforeMoveEventHandler BeforeMove;
        event ExplorerEvents_10_BeforeSizeEventHandler BeforeSize;
        event ExplorerEvents_10_BeforeItemCopyEventHandler BeforeItemCopy;
        event ExplorerEvents_10_BeforeItemCutEventHandler BeforeItemCut;
        event ExplorerEvents_10_BeforeItemPasteEventHandler BeforeItemPaste;
    }

    public interface Inspectors : InspectorsEvents_Event, IEnumerable
    {
        int Count { get; }
        Inspector this[object Index] { get; }
    }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Inspector : InspectorEvents_10_Event
    {
        object CurrentItem { get; }
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_DeactivateEventHandler Deactivate;
        event InspectorEvents_10_CloseEventHandler Close;
        event InspectorEvents_10_BeforeMaximizeEventHandler BeforeMaximize;
        event InspectorEvents_10_BeforeMinimizeEventHandler BeforeMinimize;
        event InspectorEvents_10_BeforeMoveEventHandler BeforeMove;
        event InspectorEvents_10_BeforeSizeEventHandler BeforeSize;
        event InspectorEvents_10_PageChangeEventHandler PageChange;
    }

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_WriteEventHandler Write;
    }

    /// <summary>
    /// Every ContactItem property here is get-only. In Outlook, properties such as FirstName,
    /// CompanyName, Email1Address and the telephone numbers can also be set.
    /// </summary>
    public interface ContactItem : ItemEvents_10_Event
    {
        Application Application { get; }
        string MessageClass { get; }
        string EntryID { get; }
        DateTime LastModificationTime { get; }
        string FirstName { get; }
        string MiddleName { get; }
        string LastName { get; }
        string FullName { get; }
        string CompanyAndFullName { get; }
        string Title { get; }
        string CompanyName { get; }
        string Department { get; }
        string IMAddress { get; }
        string BusinessAddress { get; }
        string BusinessAddressStreet { get; }
        string BusinessAddressCity { get; }
        string BusinessAddressCountry { get; }
        string HomeAddress { get; }
        string Email1Address { get; }
        string Email1AddressType { get; }
        string Email2Address { get; }
        string Email2AddressType { get; }
        string Email3Address { get; }
        string Email3AddressType { get; }
        string AssistantTelephoneNumber { get; }
        string BusinessTelephoneNumber { get; }
        string Business2TelephoneNumber { get; }
        string BusinessFaxNumber { get; }
        string CallbackTelephoneNumber { get; }
        string CarTelephoneNumber { get; }
        string CompanyMainTelephoneNumber { get; }
        string HomeTelephoneNumber { get; }
        string Home2TelephoneNumber { get; }
        string HomeFaxNumber { get; }
        string ISDNNumber { get; }
        string MobileTelephoneNumber { get; }
        string OtherTelephoneNumber { get; }
        string OtherFaxNumber { get; }
        string PrimaryTelephoneNumber { get; }
        string RadioTelephoneNumber { get; }
        string TelexNumber { get; }
        string TTYTDDTelephoneNumber { get; }
        bool HasPicture { get; }
        Attachments Attachments { get; }
        PropertyAccessor PropertyAccessor { get; }
    }

    /// <summary>
    /// Sender is get-only here, while Outlook's MailItem.Sender can also be set.
    /// </summary>
    public interface MailItem : ItemEvents_10_Event
    {
        string MessageClass { get; }
        bool Sent { get; }
        AddressEntry Sender { get; }
        string SenderName { get; }
        string SenderEmailAddress { get; }
    }

    public interface AppointmentItem : ItemEvents_10_Event { }

    public interface JournalItem : ItemEvents_10_Event { }

    public interface PostItem : ItemEvents_10_Event { }

    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olJournalItem = 4, olPostItem = 6 }

    public enum OlTableContents { olUserItems = 0, olHiddenItems = 1 }

    public enum OlExchangeConnectionMode { olNoExchange = 0, olOffline = 100, olCachedConnectedFull = 700, olOnline = 800 }

    public enum OlExchangeStoreType { olPrimaryExchangeMailbox = 0, olExchangeMailbox = 1, olNotExchange = 3 }

    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2 }

    public enum OlDisplayType { olUser = 0, olDistList = 1, olRemoteUser = 6 }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olExchangeRemoteUserAddressEntry = 5,
        olOutlookContactAddressEntry = 10,
        olSmtpAddressEntry = 30
    }
}
