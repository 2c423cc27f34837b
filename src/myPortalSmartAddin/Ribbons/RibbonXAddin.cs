/*
 * Serves the Outlook ribbon over COM. GetCustomUI hands Office embedded ribbon XML, and Office
 * then calls the public callbacks by name for labels, images, visibility, gallery items and
 * dynamic menus. The menus gather a person's phone numbers from one of these sources: the selected
 * contact, contacts found by searching contact folders in every store, the global address list, or
 * Exchange user properties. Each menu's buttons all route to TelButtonIMsoAction, which keeps only
 * dialable characters and places a call. The presence gallery shares a 0 to 8 index between its
 * callbacks, GalleryOnAction and Data_PropertyChanged, which invalidates the ribbon kept by
 * Ribbon_Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using myPortalSmartAddin.Helpers;
using myPortalSmartAddin.Ui;
using Gurock.SmartInspect;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using myPortalSmartAddin.DataEntities;
using myPortalSmartAddin.Properties;
using myPortalSmartAddin.RibbonLocalizations.ContactCard;
using myPortalSmartAddin.RibbonLocalizations.Explorer;
using myPortalSmartAddin.RibbonLocalizations.Other;
using myPortalSmartAddin.Wrapper;
using stdole;
using Color = System.Drawing.Color;
using Convert = System.Convert;
using Exception = System.Exception;




namespace myPortalSmartAddin.Ribbons
{
    /// <summary>
    /// Office reaches this object through COM. It asks GetCustomUI for the ribbon XML and then
    /// invokes the callbacks that XML names, such as ContactOptionsMenu_GetContent or
    /// TelButtonIMsoAction, by their method names. Renaming a public callback here therefore breaks
    /// the ribbon unless the embedded XML names it the same way.
    /// </summary>
    [ComVisible(true)]
    public class RibbonXAddin : IRibbonExtensibility
    {
        //ribbon
        private IRibbonUI MRibbon;

        //fields
        private Data _data;
        /// <summary>
        /// Rebuilt on every ContactOptionsMenu_GetContent call and filled with the selected
        /// contact's non-empty fields, keyed by their property names. Its phone keys decide whether
        /// that method falls back to the no-number menu.
        /// </summary>
        private Dictionary<string, string> _selectedContactDictionary;
        /// <summary>
        /// Holds the last phone list resolved for a right-clicked mail, keyed by the Key* constants
        /// below. contextMenuMailItem_GetContent sets it to null first, so a null after the lookups
        /// means neither local contacts nor the address list gave a number.
        /// </summary>
        private Hashtable _phoneNumberList;
        /// <summary>
        /// The three context-menu visibility callbacks show their menus only when _data.DevOptions
        /// contains this string, so the phone menus stay hidden until that option is set.
        /// </summary>
        private const string DevOptionRibbonContextMenus = "EnableRibbonContextMenus"; //Value in Data.DevOptions

        //Old properties http://schemas.microsoft.com/mapi/proptag/0x3A09 this is used in Extended MAPI and never really caught on so is not supported in .NET Framework
        //New properties http://schemas.microsoft.com/mapi/string/{FFF40746-E711-11CE-A1C7-00AA0004C8F6}/Home none of these were added to Outlook Contact only the old properties have been added so they should be used see here for the full property list http://schemas.microsoft.com/exchange/data-weblisting-and-language-independent
        private const string PropertyHomePhone = "http://schemas.microsoft.com/mapi/proptag/0x3A09001E";
        /// <summary>
        /// These property tags, together with PropertyHomePhone above, are read only by
        /// ResolveContactNumberFromGal through the address entry's PropertyAccessor. The results
        /// are stored under KeyBusinessPhone, KeyMobilePhone and KeyHomePhone.
        /// </summary>
        private const string PropertyMobilePhone = "http://schemas.microsoft.com/mapi/proptag/0x3A1C001E";
        private const string PropertyBusinessPhone = "http://schemas.microsoft.com/mapi/proptag/0x3A08001E";

        /// <summary>
        /// Hashtable keys shared by GetPhoneList, ResolveContactNumberFromGal and
        /// ConvertPhoneListToXmlMenu. The converter looks each key up by this exact string, so a
        /// producer that used another spelling would get no button for that number.
        /// </summary>
        private const string KeyBusinessPhone = "Business";
        private const string KeyBusinessPhone2 = "Business2";
        private const string KeyMobilePhone = "Mobile";
        private const string KeyHomePhone = "Home";
        private const string KeyCompanyPhone = "Company";
        private const string KeyCarPhone = "Car";

        //Property template on the Person class http://schemas.microsoft.com/exchange/weblisting/homePhone
        private const string KeyBusinessTel = "businessTel";
        private const string KeyMobileTel = "mobileTel";
        /// <summary>
        /// The KeyPr* names are the dictionary keys GetPhoneNumFromGal writes and
        /// ConvertPhoneFromGalToXml reads back. The converter checks ContainsKey before each
        /// button, so both sides must use the same constants.
        /// </summary>
        private const string KeyPrCallbackTel = "PrCallbackTel";
        private const string KeyPrBusinessTel = "PrBusinessTel";
        private const string KeyPrOfficeTel = "PrOfficeTel";
        private const string KeyPrHomeTel = "PrHomeTel";
        private const string KeyPrTelNumber = "PrTelNumber";
        private const string KeyPrBusiness2 = "PrBusiness2";
        private const string KeyPrOffice2 = "PrOffice2";
        private const string KeyPrMobileNumber = "PrMobileNumber";
        private const string KeyPrCellular = "PrCellular";
        private const string KeyPrRadio = "PrRadio";
        private const string KeyPrOther = "PrOther";
        private const string KeyPrPager = "PrPager";
        private const string KeyPrBeeper = "PrBeeper";
        private const string KeyPrAssistant = "PrAssistant";
        private const string KeyPrTtytdd = "PrTTYTDD";
        private const string KeyPrCompanyMain = "PrCompanyMain";

        //http://schemas.microsoft.com/exchange/weblisting/prCallbackTel
        //http://schemas.microsoft.com/mapi/proptag/0x3A02
        private const string PropertyCallbackTelephoneNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A02001F";
        //http://schemas.microsoft.com/exchange/weblisting/prBusinessTel
        //http://schemas.microsoft.com/mapi/proptag/0x3A08
        private const string PropertyBusinessTelNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A08001F";
        //http://schemas.microsoft.com/exchange/weblisting/prOfficeTel
        //http://schemas.microsoft.com/mapi/proptag/0x3A07
        private const string PropertyOfficeTelNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A07001F";
        //http://schemas.microsoft.com/exchange/weblisting/prHomeTel
        //http://schemas.microsoft.com/mapi/proptag/0x3A09
        private const string PropertyHomeTelNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A09001F";
        //http://schemas.microsoft.com/exchange/weblisting/prTelNumber
        //http://schemas.microsoft.com/mapi/proptag/0x3A1A
        private const string PropertyTelNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1A001F";
        //http://schemas.microsoft.com/exchange/weblisting/prBusiness2
        //http://schemas.microsoft.com/mapi/proptag/0x3A1B
        private const string PropertyBusiness2NumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1B001F";
        //http://schemas.microsoft.com/exchange/weblisting/prOffice2
        //http://schemas.microsoft.com/mapi/proptag/0x3A1B
        private const string PropertyOffice2NumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1B001F";
        //http://schemas.microsoft.com/exchange/weblisting/prMobileNumber
        //http://schemas.microsoft.com/mapi/proptag/0x3A1C
        private const string PropertyMobileNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1C001F";
        //http://schemas.microsoft.com/exchange/weblisting/prCellular
        //http://schemas.microsoft.com/mapi/proptag/0x3A1C
        private const string PropertyCellularNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1C001F";
        //http://schemas.microsoft.com/exchange/weblisting/prRadio
        //http://schemas.microsoft.com/mapi/proptag/0x3A1D
        private const string PropertyRadioNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1D001F";
        //http://schemas.microsoft.com/exchange/weblisting/prOther
        //http://schemas.microsoft.com/mapi/proptag/0x3A1F
        private const string PropertyOtherNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1F001F";
        //http://schemas.microsoft.com/exchange/weblisting/prPager
        //http://schemas.microsoft.com/mapi/proptag/0x3A21
        private const string PropertyPagerNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A21001F";
        //http://schemas.microsoft.com/exchange/weblisting/prBeeper
        //http://schemas.microsoft.com/mapi/proptag/0x3A1E
        private const string PropertyBeeperNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A1E001F";
        //http://schemas.microsoft.com/exchange/weblisting/prAssistant
        //http://schemas.microsoft.com/mapi/proptag/0x3A2E
        private const string PropertyAssistantNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A2E001F";
        //http://schemas.microsoft.com/exchange/weblisting/prHome2
        //http://schemas.microsoft.com/mapi/proptag/0x3A2F
        private const string PropertyHome2NumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A2F001F";
        //http://schemas.microsoft.com/exchange/weblisting/prTTYTDD
        //http://schemas.microsoft.com/mapi/proptag/0x3A4B
        private const string PropertyTtytddNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A4B001F";
        //http://schemas.microsoft.com/exchange/weblisting/prCompanyMain
        //http://schemas.microsoft.com/mapi/proptag/0x3A57
        private const string PropertyCompanyMainNumberW = "http://schemas.microsoft.com/mapi/proptag/0x3A57001E";

        //contact
        private ContactItem _myContactItem;

        /// <summary>
        /// Created on the first About click and kept for later clicks. A form shown with ShowDialog
        /// is hidden, not disposed, when the user closes it, which is what lets OnAboutButtonClick
        /// show the same instance again.
        /// </summary>
        private AboutWindowForm _aboutWindowForm;

        // resource management
        private ResourceManager _explorerRibbonResourceManager;
        /// <summary>
        /// The three managers are built by InitResourceManagement in the constructor and chosen by
        /// GetResourceString according to RibbonType. Every localized callback goes through them,
        /// so they must exist before Office asks for the first label.
        /// </summary>
        private ResourceManager _contactCardRibbonResourceManager;
        private ResourceManager _otherRibbonResourceManager;

        // ribbon scenario: GalleryControl
        private const int ItemCount = 9;
        /// <summary>
        /// The gallery shows nine presence states, indices 0 to 8. GetItemLabel, GetItemImage,
        /// GetCustomImage, PresenceGroupGetLabel and the bound check in GalleryOnAction all assume
        /// that range, so changing the count means changing those switches too.
        /// </summary>
        private const int ItemHeight = 24;
        private const int ItemWidth = 24;

        /// <summary>
        /// Set from the constructor argument. The lookups in this class reach the application
        /// through Globals.ThisAddIn.Application instead.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application OlApplication
        {
            get;
            set;
        }

        /// <summary>
        /// This collects the contacts found by DemoContactInstantSearch4, each once. It is never
        /// cleared.
        /// </summary>
        private readonly List<ContactItem> _outlookContactList = new List<ContactItem>();

        // Method for adding contacts to list
        private void AddContact(ContactItem contactToAdd)
        {
            // Adds a contact found by DemoContactInstantSearch4 unless one with the same EntryID
            // is already held, found by a linear scan over the list. A duplicate is released at
            // once, so the caller must not use the item it passed in after this returns. The list
            // keeps the first instance found for each EntryID.
            SiAuto.Main.EnterMethod(Level.Debug, this, "AddContact");

            try

            {
                // Add contacts to List; one already held is released instead of added again
                if (_outlookContactList.Exists(c => c.EntryID == contactToAdd.EntryID))
                    Marshal.ReleaseComObject(contactToAdd);
                else
                    _outlookContactList.Add(contactToAdd);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "AddContact");
            }
        }

        /// <summary>
        /// Fills _outlookContactList by walking every store through EnumerateStores2 and logs how
        /// long the walk took. It catches nothing itself, because EnumerateStores2 logs and
        /// swallows its own exceptions; the finally only closes the method trace.
        /// </summary>
        private void CheckOutlookContactItems(string emailAddressToSearch)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "CheckOutlookContactItems");

            try
            {
                    SiAuto.Main.LogMessage("Enumerating Stores....");

                    var sw = Stopwatch.StartNew();

                    // The whole walk runs on every call. Each right-click on a mail therefore pays
                    // for a search of all contact folders, even when the list already holds the
                    // sender from an earlier call.
                    EnumerateStores2(emailAddressToSearch);


                    sw.Stop();

                    SiAuto.Main.LogColored(Level.Message, Color.Blue, "Time Elapsed for Reading Contacts from Outlook: {0}",
                        sw.Elapsed);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "CheckOutlookContactItems");
            }
        }

        /// <summary>
        /// Walks every store the session knows and hands each root folder to
        /// EnumerateContactFoldersInStoreRibbon, which may set _myContactItem. The caller clears
        /// that field first and reads it afterwards. It differs from EnumerateStores2 only in the
        /// recursion it starts, and so in where a match is stored.
        /// </summary>
        private void EnumerateStoresRibbon(string emailAddressToSearch)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "EnumerateStoresRibbon");

            try
            {
                // Every store in the session is visited, whatever its type. The flags logged below
                // are for tracing only and do not filter the walk.
                var stores = Globals.ThisAddIn.Application.Session.Session.Stores;

                SiAuto.Main.LogMessage("--------------------------------------------------");

                SiAuto.Main.LogMessage("Found stores: {0} in EnumerateStores", stores.Count);

                SiAuto.Main.LogMessage("--------------------------------------------------");


                // The catch sits outside the loop. An exception while reading one store, or
                // anywhere in its folder recursion, ends the walk, and the stores after it are not
                // searched.
                foreach (Store store in stores)
                {
                    SiAuto.Main.LogMessage("-------------------- Store Info start------------------------------");

                    SiAuto.Main.LogMessage("Store DisplayName:{0}", store.DisplayName);

                    SiAuto.Main.LogMessage("Store ExchangeStoreType:{0}", store.ExchangeStoreType);

                    SiAuto.Main.LogMessage("Store FilePath:{0}", store.FilePath);

                    SiAuto.Main.LogMessage("Store IsCachedExchange:{0}", store.IsCachedExchange);

                    SiAuto.Main.LogMessage("Store IsDataFileStore:{0}", store.IsDataFileStore);

                    SiAuto.Main.LogMessage("Store IsInstantSearchEnabled:{0}", store.IsInstantSearchEnabled);

                    SiAuto.Main.LogMessage("Store IsOpen:{0}", store.IsOpen);

                    SiAuto.Main.LogMessage("Found store which is a DataFileStore with DisplayName: {0} with File Path:{1}",
                        store.DisplayName, store.FilePath);

                    SiAuto.Main.LogMessage(
                        "For each store found get its root folder and enumerate its Contact Folders");

                    // The root folder itself is never searched. Only contact folders below it are
                    // searched, starting with its direct children.
                    var rootFolder = store.GetRootFolder() as Folder;

                    EnumerateContactFoldersInStoreRibbon(rootFolder, store, emailAddressToSearch);

                    SiAuto.Main.LogMessage("------------------Store Info end--------------------------------");
                }
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "EnumerateStoresRibbon");
            }
        }

        /// <summary>
        /// Searches each child folder whose default item type is contact and then recurses into it.
        /// A child of any other type is logged and not descended, so contact folders nested beneath
        /// a mail or calendar folder are not reached. There is no catch here, so any exception
        /// travels up to EnumerateStoresRibbon.
        /// </summary>
        private void EnumerateContactFoldersInStoreRibbon(Folder folder, Store store, string emailAddressToSearch)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "EnumerateContactFoldersInStoreRibbon");

            try
            {
                var childFolders = folder.Folders;

                SiAuto.Main.LogMessage("Found {0} childFolders in folder with path:{1}", childFolders.Count,
                    folder.FolderPath);

                // The count check only skips the loop; an empty Folders collection would iterate
                // zero times anyway.
                if (childFolders.Count > 0)
                {
                    foreach (Folder childFolder in childFolders)
                    {
                        if (childFolder.DefaultItemType == OlItemType.olContactItem)
                        {
                            SiAuto.Main.LogMessage(
                                "Found ChildFolder with DefaultItemType: olContactItem with FolderPath: {0} and Description :{1}",
                                childFolder.FolderPath, childFolder.Description);

                            SiAuto.Main.LogMessage("---------------------------------------------------------------------------------------------------------------------------------------");

                            SiAuto.Main.LogMessage(
                                "Will search for email:{0} at childFolder with path:{1} and store DisplayName:{2}",
                                emailAddressToSearch, childFolder.FolderPath, store.DisplayName);

                            SiAuto.Main.LogMessage("---------------------------------------------------------------------------------------------------------------------------------------");

                            // The search runs before the recursion, and each match overwrites
                            // _myContactItem. When several folders hold the address, the one
                            // visited last in this depth-first order wins.
                            DemoContactInstantSearchRibbon(emailAddressToSearch, childFolder, store);

                            EnumerateContactFoldersInStoreRibbon(childFolder, store, emailAddressToSearch);
                        }
                        else
                        {
                            SiAuto.Main.LogMessage(
                                "Found ChildFolder with DefaultItemType (not Outlook.OlItemType.olContactItem): {0} with FolderPath: {1} and Description :{2}",
                                childFolder.DefaultItemType, childFolder.FolderPath, childFolder.Description);
                        }
                    }
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "EnumerateContactFoldersInStoreRibbon");
            }
        }

        /// <summary>
        /// Runs the same store walk as EnumerateStoresRibbon. The recursion it starts adds matches
        /// to _outlookContactList through AddContact instead of overwriting _myContactItem.
        /// </summary>
        private void EnumerateStores2(string emailAddressToSearch)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "EnumerateStores2");

            try
            {
                var stores = Globals.ThisAddIn.Application.Session.Session.Stores;

                SiAuto.Main.LogMessage("--------------------------------------------------");

                SiAuto.Main.LogMessage("Found stores: {0} in EnumerateStores", stores.Count);

                SiAuto.Main.LogMessage("--------------------------------------------------");


                foreach (Store store in stores)
                {
                    SiAuto.Main.LogMessage("-------------------- Store Info start------------------------------");

                    SiAuto.Main.LogMessage("Store DisplayName:{0}", store.DisplayName);

                    SiAuto.Main.LogMessage("Store ExchangeStoreType:{0}", store.ExchangeStoreType);

                    SiAuto.Main.LogMessage("Store FilePath:{0}", store.FilePath);

                    SiAuto.Main.LogMessage("Store IsCachedExchange:{0}", store.IsCachedExchange);

                    SiAuto.Main.LogMessage("Store IsDataFileStore:{0}", store.IsDataFileStore);

                    SiAuto.Main.LogMessage("Store IsInstantSearchEnabled:{0}", store.IsInstantSearchEnabled);

                    SiAuto.Main.LogMessage("Store IsOpen:{0}", store.IsOpen);

                    SiAuto.Main.LogMessage("Found store which is a DataFileStore with DisplayName: {0} with File Path:{1}",
                        store.DisplayName, store.FilePath);

                    SiAuto.Main.LogMessage(
                        "For each store found get its root folder and enumerate its Contact Folders");

                    var rootFolder = store.GetRootFolder() as Folder;

                    EnumerateContactFoldersInStore(rootFolder, store, emailAddressToSearch);

                    SiAuto.Main.LogMessage("------------------Store Info end--------------------------------");
                }
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "EnumerateStores2");
            }
        }

        /// <summary>
        /// Runs the same depth-first walk as EnumerateContactFoldersInStoreRibbon: only contact
        /// folders are searched and descended. Each searched folder contributes at most one contact
        /// to the list.
        /// </summary>
        private void EnumerateContactFoldersInStore(Folder folder, Store store, string emailAddressToSearch)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "EnumerateContactFoldersInStore");

            try
            {
                var childFolders = folder.Folders;

                SiAuto.Main.LogMessage("Found {0} childFolders in folder with path:{1}", childFolders.Count,
                    folder.FolderPath);

                if (childFolders.Count > 0)
                {
                    foreach (Folder childFolder in childFolders)
                    {
                        if (childFolder.DefaultItemType == OlItemType.olContactItem)
                        {
                            SiAuto.Main.LogMessage(
                                "Found ChildFolder with DefaultItemType: olContactItem with FolderPath: {0} and Description :{1}",
                                childFolder.FolderPath, childFolder.Description);

                            SiAuto.Main.LogMessage("---------------------------------------------------------------------------------------------------------------------------------------");

                            SiAuto.Main.LogMessage(
                                "Will search for email:{0} at childFolder with path:{1} and store DisplayName:{2}",
                                emailAddressToSearch, childFolder.FolderPath, store.DisplayName);

                            SiAuto.Main.LogMessage("---------------------------------------------------------------------------------------------------------------------------------------");

                            // Because a folder is searched before its subfolders, parent folders
                            // add their contact to the list first. This matters because
                            // ResolveContactNumberFromLocal takes the first match in list order.
                            DemoContactInstantSearch4(emailAddressToSearch, childFolder, store);

                            EnumerateContactFoldersInStore(childFolder, store, emailAddressToSearch);
                        }
                        else
                        {
                            SiAuto.Main.LogMessage(
                                "Found ChildFolder with DefaultItemType (not Outlook.OlItemType.olContactItem): {0} with FolderPath: {1} and Description :{2}",
                                childFolder.DefaultItemType, childFolder.FolderPath, childFolder.Description);
                        }
                    }
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "EnumerateContactFoldersInStore");
            }
        }


        private string AddQuotes(string schemaName)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "addQuotes");

            try
            {
                return "\"" + schemaName + "\"";
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "addQuotes");
            }
        }

        /// <summary>
        /// Looks in one folder for a contact whose first, second or third email address equals
        /// emailToMatch, and passes the first item found to AddContact. The search only runs in
        /// stores with instant search enabled; other stores add nothing. Exceptions are logged and
        /// dropped, so a failing folder contributes nothing and the caller carries on with the next
        /// folder.
        /// </summary>
        private void DemoContactInstantSearch4(string emailToMatch, Folder folder, Store store)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "DemoContactInstantSearch4");

            try
            {
                string filter;

                //By default, the Email 1 properties are indexed.
                string emailAddress1Schema =
                    AddQuotes("http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8084001f");
                //Default email property EMAIL1  --  PR_EMS_AB_PROXY_ADDRESSES

                string emailAddress2Schema =
                    AddQuotes("http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8094001f");
                //Default email2 property is EMAIL2  --  email2_address

                string emailAddress3Schema =
                    AddQuotes("http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80a4001f");
                //Default email2 property is EMAIL3  --  email2_address


                if (store.IsInstantSearchEnabled)

                {
                    // Single quotes are doubled so the address stays inside the quoted DASL
                    // literal; a value O'Neil@x becomes O''Neil@x. A null address is searched as
                    // the empty string.
                    var escapedEmail = (emailToMatch ?? string.Empty).Replace("'", "''");

                    filter = "@SQL=(" + emailAddress1Schema + " = '" + escapedEmail + "' OR " + emailAddress2Schema +
                             " = '" + escapedEmail + "' OR " + emailAddress3Schema + " = '" + escapedEmail + "')";


                    // GetTable with olUserItems returns the matching items as rows without opening
                    // each item. Its default columns include EntryID, which the loop uses to open
                    // the item.
                    var filteredContacts = folder.GetTable(filter, OlTableContents.olUserItems);

                    if (filteredContacts != null)
                    {
                        SiAuto.Main.LogMessage(
                            "Filter returned a table with {0} rows that match the search criteria({1}) in folder with name: {2} and path: {3} ",
                            filteredContacts.GetRowCount(), emailToMatch, folder.AddressBookName, folder.FolderPath);

                        // Only the first row whose EntryID resolves to an item is used. The break
                        // leaves any further matching rows in this folder unread.
                        while (!filteredContacts.EndOfTable)
                        {
                            var filteredContactsRow = filteredContacts.GetNextRow();

                            var entryId = filteredContactsRow["EntryID"];

                            // The item is handed on without a type check. If GetItemFromID throws,
                            // or AddContact cannot accept the item, this folder's search ends in
                            // the catch below.
                            var foundContitem = Globals.ThisAddIn.Application.Session.GetItemFromID(entryId);

                            if (foundContitem != null)
                            {
                                AddContact(foundContitem);

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "DemoContactInstantSearch4");
            }
        }

        /// <summary>
        /// Runs the same table search as DemoContactInstantSearch4, but stores the first item found
        /// in _myContactItem for ContextMenuContactCardRecipient_GetContent instead of adding it to
        /// the list. Nothing here keeps more than one match.
        /// </summary>
        private void DemoContactInstantSearchRibbon(string emailToMatch, Folder folder, Store store)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "DemoContactInstantSearchRibbon");

            try
            {
                //By default, the Email 1 properties are indexed.
                var emailAddress1Schema =
                    AddQuotes("http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8084001f"); //Default email property EMAIL1  --  PR_EMS_AB_PROXY_ADDRESSES
                var emailAddress2Schema =
                    AddQuotes("http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8094001f"); //Default email2 property is EMAIL2  --  email2_address
                var emailAddress3Schema =
                    AddQuotes("http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80a4001f"); //Default email2 property is EMAIL3  --  email2_address


                if (store.IsInstantSearchEnabled)

                {
                    var escapedEmail = (emailToMatch ?? string.Empty).Replace("'", "''");

                    var filter = "@SQL=(" + emailAddress1Schema + " = '" + escapedEmail + "' OR " + emailAddress2Schema +
                                 " = '" + escapedEmail + "' OR " + emailAddress3Schema + " = '" + escapedEmail + "')";


                    var filteredContacts = folder.GetTable(filter, OlTableContents.olUserItems);

                    if (filteredContacts != null)
                    {
                        SiAuto.Main.LogMessage(
                            "Filter returned a table with {0} rows that match the search criteria({1}) in folder with name: {2} and path: {3} ",
                            filteredContacts.GetRowCount(), emailToMatch, folder.AddressBookName, folder.FolderPath);

                        while (!filteredContacts.EndOfTable)
                        {
                            var filteredContactsRow = filteredContacts.GetNextRow();

                            var entryId = filteredContactsRow["EntryID"];

                            var foundContitem = Globals.ThisAddIn.Application.Session.GetItemFromID(entryId);

                            if (foundContitem != null)
                            {
                                // Overwrites any match found in a folder searched earlier in the
                                // same walk.
                                _myContactItem = foundContitem;

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "DemoContactInstantSearchRibbon");
            }
        }

        /// <summary>
        /// Returns the phone numbers of a locally stored contact for the given address or display
        /// name. It returns null when no contact matches, when the matching contact has no numbers,
        /// or when anything throws. It first refreshes _outlookContactList with a full store walk
        /// and then scans the whole list.
        /// </summary>
        private Hashtable ResolveContactNumberFromLocal(string emailAddressToSearch, string contactName)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "resolveContactNumberFromLocal");

            try
            {
                CheckOutlookContactItems(emailAddressToSearch);

                ContactItem theItem = null;

                foreach (var item in _outlookContactList)
                {
                    // A contact matches by SMTP address or by full name, and the first match in
                    // list order wins. The list is never cleared, so contacts found on earlier
                    // calls are also searched.
                    if (Globals.ThisAddIn.ContactSyncer.GetSmtpFrom(item) == emailAddressToSearch ||
                        item.FullName == contactName)
                    {
                        theItem = item;

                        break;
                    }
                }

                // GetPhoneList also returns null when all six fields are empty, so the caller
                // cannot tell an unknown sender from a contact without numbers. In either case the
                // caller goes on to the address list.
                return theItem != null ? GetPhoneList(theItem) : null;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return null;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "resolveContactNumberFromLocal");
            }
        }


        /// <summary>
        /// Finds an entry in the global address list by display name and reads its business, mobile
        /// and home numbers into a Hashtable keyed like GetPhoneList's. Each property has its own
        /// try, so a property the entry lacks only drops that one key. The result is null when the
        /// name check fails, when no property could be read, or when the lookup throws.
        /// </summary>
        private static Hashtable ResolveContactNumberFromGal(string contactName)
        {
            try
            {
                var sw = Stopwatch.StartNew();

                var hashAttr = new Hashtable();

                var gal = Globals.ThisAddIn.Application.Session.GetGlobalAddressList();

                // The AddressEntries indexer is asked for the entry by name, and whatever it
                // returns is checked against that name below. A throw here ends in the outer
                // catch, which returns null.
                AddressEntry contact = gal.AddressEntries[contactName];

                // The check is an ordinal, case-sensitive substring test on the returned name.
                // Searching for Smith, Anna accepts an entry named Smith, Anna (Sales) but rejects
                // one named Anna Smith or smith, anna.
                if (!contact.Name.Contains(contactName))
                {
                    return null;
                }
                sw.Stop();

                // The logged time covers only the lookup and the name check, not the property
                // reads below.
                SiAuto.Main.LogColored(Level.Message, Color.Blue, "Time Elapsed for GAL: {0}", sw.Elapsed);
                try
                {
                    var contactProperties = contact.PropertyAccessor;

                    string businessPhone =
                        contactProperties.GetProperty(PropertyBusinessPhone);

                    // GetProperty throws when the entry has no value for the tag. The catch turns
                    // that into a log entry and a missing Business key, and the two reads below
                    // still run.
                    hashAttr.Add(KeyBusinessPhone, businessPhone);
                }
                catch (Exception ex)
                {
                    SiAuto.Main.LogException(ex);
                }

                try
                {
                    var contactProperties = contact.PropertyAccessor;

                    string mobilePhone =
                        contactProperties.GetProperty(PropertyMobilePhone);

                    hashAttr.Add(KeyMobilePhone, mobilePhone);
                }
                catch (Exception ex)
                {
                    SiAuto.Main.LogException(ex);
                }

                try
                {
                    var contactProperties = contact.PropertyAccessor;

                    string homePhone =
                        contactProperties.GetProperty(PropertyHomePhone);

                    hashAttr.Add(KeyHomePhone, homePhone);
                }
                catch (Exception ex)
                {
                    SiAuto.Main.LogException(ex);
                }

                // The loop body is empty; each pass is the ReleaseComObject call in the condition.
                // That call returns the wrapper's remaining reference count, so a wrapper held
                // three times is released by three passes returning 2, 1 and 0. After the loop,
                // contact must not be used again.
                do
                {
                    // You *must* do some cleanup when you're through with the AddressEntry.
                    // See the MSDN documentation entitled "Considerations for Developing Outlook Solutions". 
                    // If you don't, you will get a memory leak.
                } while (Marshal.ReleaseComObject(contact) > 0);

                // An entry with none of the three numbers yields null rather than an empty table,
                // as GetPhoneList does, so callers only need to test for null.
                return hashAttr.Count == 0 ? null : hashAttr;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Copies the contact's business, second business, company main, home, mobile and car
        /// numbers into a Hashtable under the Key* constants, skipping empty fields. Each key is
        /// added at most once, so Add cannot hit a duplicate. Insertion order does not matter,
        /// because ConvertPhoneListToXmlMenu lays buttons out in its own fixed order. A property
        /// read that throws makes the whole result null.
        /// </summary>
        private static Hashtable GetPhoneList(ContactItem theItem)
        {
            var phoneList = new Hashtable();

            try
            {
                if (!string.IsNullOrEmpty(theItem.BusinessTelephoneNumber))
                {
                    phoneList.Add(KeyBusinessPhone, theItem.BusinessTelephoneNumber);
                }
                if (!string.IsNullOrEmpty(theItem.Business2TelephoneNumber))
                {
                    phoneList.Add(KeyBusinessPhone2, theItem.Business2TelephoneNumber);
                }
                if (!string.IsNullOrEmpty(theItem.CompanyMainTelephoneNumber))
                {
                    phoneList.Add(KeyCompanyPhone, theItem.CompanyMainTelephoneNumber);
                }
                if (!string.IsNullOrEmpty(theItem.HomeTelephoneNumber))
                {
                    phoneList.Add(KeyHomePhone, theItem.HomeTelephoneNumber);
                }
                if (!string.IsNullOrEmpty(theItem.MobileTelephoneNumber))
                {
                    phoneList.Add(KeyMobilePhone, theItem.MobileTelephoneNumber);
                }
                if (!string.IsNullOrEmpty(theItem.CarTelephoneNumber))
                {
                    phoneList.Add(KeyCarPhone, theItem.CarTelephoneNumber);
                }

                // An empty table becomes null, so that contextMenuMailItem_GetContent moves on to
                // the address list.
                return phoneList.Count == 0 ? null : phoneList;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Runs once, when the add-in creates its ribbon object and before Office asks for any
        /// callback. It stores the application and loads the resource managers the localized
        /// callbacks depend on. It upgrades settings when the flag asks for it, and subscribes to
        /// the shared Data object so presence changes repaint the ribbon.
        /// </summary>
        public RibbonXAddin(Microsoft.Office.Interop.Outlook.Application outlookApplication)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "RibbonXAddin");

            try
            {
                SiAuto.Main.LogMessage("myContacts for Outlook starting...");
                OlApplication = outlookApplication;
                // Must come before any localized callback, because GetResourceString dereferences
                // the managers created here.
                InitResourceManagement();

                //Fix for upgrade of user settings
                if (Settings.Default.MigrateSettings)
                {
                    // Upgrade copies the user's values from the settings of a previously installed
                    // version of the assembly into the current settings.
                    Settings.Default.Upgrade();
                }

                // Data.GetData supplies the object whose DevOptions gate the context menus and
                // whose CurrentPresenceStatus drives the presence gallery.
                _data = Data.GetData();

                // Without this subscription, a presence change made elsewhere would leave the
                // gallery icon stale until something else invalidated the ribbon.
                _data.PropertyChanged += Data_PropertyChanged;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "RibbonXAddin");
            }
        }

        /// <summary>
        /// Builds the dynamic menu for one selected contact, with one button for each non-empty
        /// home, second home, business, second business, mobile, car, other and assistant number.
        /// It returns the no-number menu when the contact has none of these. It returns an empty
        /// string when the selection is not exactly one IPM.Contact item, when a COM call fails, or
        /// when a dictionary key is missing (after logging it).
        /// </summary>
        public string ContactOptionsMenu_GetContent(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ContactOptionsMenu_GetContent");
            try
            {
                var retval = string.Empty;
                var selection = control.Context as Selection;

                if (selection != null)
                {
                    if (selection.Count == 1)
                    {
                        // OutlookItem wraps whatever item type was selected, so MessageClass can
                        // be read without a cast. The comparison is exact, so an item whose class
                        // adds a suffix to IPM.Contact does not get this menu.
                        dynamic myItem = new OutlookItem(selection[1]);

                        if (myItem.MessageClass == "IPM.Contact")
                        {
                        // The selection is enumerated again to get a typed ContactItem. When the
                        // single item is not a ContactItem, FirstOrDefault gives null and every
                        // block below is skipped.
                        var contactList = selection.OfType<ContactItem>();

                        var myContactItem = contactList.FirstOrDefault();

                        try
                        {
                            // A new dictionary per call keeps entries from a previously selected
                            // contact out of this menu. It also lets each Add below succeed, since
                            // every key is added at most once per call.
                            _selectedContactDictionary = new Dictionary<string, string>();

                            var phoneMenu =
                                "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";

                            // The identity and address fields are only recorded in the dictionary.
                            // They produce no buttons and do not count as numbers for the fallback
                            // test below.
                            if (myContactItem != null)
                            if (!string.IsNullOrEmpty(myContactItem.EntryID))
                            {
                                _selectedContactDictionary.Add("EntryID", myContactItem.EntryID);
                            }

                            if (myContactItem != null)
                            if (!string.IsNullOrEmpty(myContactItem.FullName))
                            {
                                _selectedContactDictionary.Add("FullName", myContactItem.FullName);
                            }

                            if (myContactItem != null)
                            if (!string.IsNullOrEmpty(myContactItem.CompanyName))
                            {
                                _selectedContactDictionary.Add("CompanyName", myContactItem.CompanyName);
                            }

                            if (myContactItem != null)
                            if (!string.IsNullOrEmpty(myContactItem.BusinessAddress))
                            {
                                _selectedContactDictionary.Add("BusinessAddress", myContactItem.BusinessAddress);
                            }

                            if (myContactItem != null)
                            if (!string.IsNullOrEmpty(myContactItem.HomeAddress))
                            {
                                _selectedContactDictionary.Add("HomeAddress", myContactItem.HomeAddress);
                            }

                            if (myContactItem != null)
                                if (!string.IsNullOrEmpty(myContactItem.HomeTelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("HomeTelephoneNumber",
                                        myContactItem.HomeTelephoneNumber);

                                    if (_selectedContactDictionary.ContainsKey("HomeTelephoneNumber"))
                                        if (!string.IsNullOrEmpty(_selectedContactDictionary["HomeTelephoneNumber"]))
                                        {
                                            // Label and tag both carry the raw number followed by
                                            // a space. A home number +1 555 0100 gives the label
                                            // Home: +1 555 0100 and the same tag, and
                                            // TelButtonIMsoAction later reduces the tag to
                                            // +15550100 before dialing.
                                            phoneMenu = phoneMenu +
                                                         "<button id=\"homeTelButton\" imageMso=\"AutoDial\"  label=\"Home: " +
                                                         _selectedContactDictionary["HomeTelephoneNumber"] +
                                                         " \" tag=\"" +
                                                         _selectedContactDictionary["HomeTelephoneNumber"] +
                                                         " \" onAction=\"TelButtonIMsoAction\" />";
                                        }
                                }

                            if (myContactItem != null)
                            {
                                if (!string.IsNullOrEmpty(myContactItem.Home2TelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("Home2TelephoneNumber",
                                        myContactItem.Home2TelephoneNumber);

                                    if (_selectedContactDictionary.ContainsKey("Home2TelephoneNumber"))
                                        if (!string.IsNullOrEmpty(_selectedContactDictionary["Home2TelephoneNumber"]))
                                        {
                                            phoneMenu = phoneMenu +
                                                         "<button id=\"homeTel2Button\" imageMso=\"AutoDial\"  label=\"Home2: " +
                                                         _selectedContactDictionary["Home2TelephoneNumber"] +
                                                         " \" tag=\"" +
                                                         _selectedContactDictionary["Home2TelephoneNumber"] +
                                                         " \" onAction=\"TelButtonIMsoAction\" />";
                                        }
                                }
                            }

                            if (myContactItem != null)
                            {
                                if (!string.IsNullOrEmpty(myContactItem.BusinessTelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("BusinessTelephoneNumber",
                                        myContactItem.BusinessTelephoneNumber);

                                    if (_selectedContactDictionary.ContainsKey("BusinessTelephoneNumber"))
                                        if (!string.IsNullOrEmpty(_selectedContactDictionary["BusinessTelephoneNumber"]))
                                        {
                                            phoneMenu = phoneMenu +
                                                         "<button id=\"BusinessTelButton\" imageMso=\"AutoDial\"  label=\"Business: " +
                                                         _selectedContactDictionary["BusinessTelephoneNumber"] +
                                                         " \" tag=\"" +
                                                         _selectedContactDictionary["BusinessTelephoneNumber"] +
                                                         " \" onAction=\"TelButtonIMsoAction\" />";
                                        }
                                }
                            }

                            if (myContactItem != null)
                            {
                                if (!string.IsNullOrEmpty(myContactItem.Business2TelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("Business2TelephoneNumber",
                                        myContactItem.Business2TelephoneNumber);

                                    if (_selectedContactDictionary.ContainsKey("Business2TelephoneNumber"))
                                        if (!string.IsNullOrEmpty(_selectedContactDictionary["Business2TelephoneNumber"])
                                            )
                                        {
                                            phoneMenu = phoneMenu +
                                                         "<button id=\"Business2TelButton\" imageMso=\"AutoDial\"  label=\"Business2: " +
                                                         _selectedContactDictionary["Business2TelephoneNumber"] +
                                                         " \" tag=\"" +
                                                         _selectedContactDictionary["Business2TelephoneNumber"] +
                                                         " \" onAction=\"TelButtonIMsoAction\" />";
                                        }
                                }
                            }

                            if (myContactItem != null)
                            {
                                if (!string.IsNullOrEmpty(myContactItem.MobileTelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("MobileTelephoneNumber",
                                        myContactItem.MobileTelephoneNumber);

                                    if (_selectedContactDictionary.ContainsKey("MobileTelephoneNumber"))
                                        if (!string.IsNullOrEmpty(_selectedContactDictionary["MobileTelephoneNumber"]))
                                        {
                                            phoneMenu = phoneMenu +
                                                         "<button id=\"MobileTelButton\" imageMso=\"AutoDial\"  label=\"Mobile: " +
                                                         _selectedContactDictionary["MobileTelephoneNumber"] +
                                                         " \" tag=\"" +
                                                         _selectedContactDictionary["MobileTelephoneNumber"] +
                                                         " \" onAction=\"TelButtonIMsoAction\" />";
                                        }
                                }
                            }

                            if (myContactItem != null)
                                if (!string.IsNullOrEmpty(myContactItem.CarTelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("CarTelephoneNumber",
                                        myContactItem.CarTelephoneNumber);

                                    if (_selectedContactDictionary.ContainsKey("CarTelephoneNumber"))
                                        if (!string.IsNullOrEmpty(_selectedContactDictionary["CarTelephoneNumber"]))
                                        {
                                            phoneMenu = phoneMenu +
                                                         "<button id=\"CarTelButton\" imageMso=\"AutoDial\"  label=\"Car: " +
                                                         _selectedContactDictionary["CarTelephoneNumber"] +
                                                         " \" tag=\"" +
                                                         _selectedContactDictionary["CarTelephoneNumber"] +
                                                         " \" onAction=\"TelButtonIMsoAction\" />";
                                        }
                                }

                            if (myContactItem != null)
                            {
                                if (!string.IsNullOrEmpty(myContactItem.OtherTelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("OtherTelephoneNumber",
                                        myContactItem.OtherTelephoneNumber);

                                    if (_selectedContactDictionary.ContainsKey("OtherTelephoneNumber"))
                                        if (!string.IsNullOrEmpty(_selectedContactDictionary["OtherTelephoneNumber"]))
                                        {
                                            phoneMenu = phoneMenu +
                                                         "<button id=\"OtherTelButton\" imageMso=\"AutoDial\"  label=\"Other: " +
                                                         _selectedContactDictionary["OtherTelephoneNumber"] +
                                                         " \" tag=\"" +
                                                         _selectedContactDictionary["OtherTelephoneNumber"] +
                                                         " \" onAction=\"TelButtonIMsoAction\" />";
                                        }
                                }
                            }

                            if (myContactItem != null)
                            {
                                if (!string.IsNullOrEmpty(myContactItem.AssistantTelephoneNumber))
                                {
                                    _selectedContactDictionary.Add("AssistantTelephoneNumber",
                                        myContactItem.AssistantTelephoneNumber);

                                    // fix for CTD when both Assisatnt and Other are empty
                                    if (myContactItem != null)
                                        if (_selectedContactDictionary.ContainsKey("AssistantTelephoneNumber"))
                                            if (
                                                !string.IsNullOrEmpty(
                                                    _selectedContactDictionary["AssistantTelephoneNumber"]))
                                            {
                                                phoneMenu = phoneMenu +
                                                             "<button id=\"AssistantTelButton\" imageMso=\"AutoDial\"  label=\"Assistant: " +
                                                             _selectedContactDictionary["AssistantTelephoneNumber"] +
                                                             " \" tag=\"" +
                                                             _selectedContactDictionary["AssistantTelephoneNumber"] +
                                                             " \" onAction=\"TelButtonIMsoAction\" />";
                                            }
                                }
                            }


                            // The closing tag is added before the emptiness test. When none of the
                            // eight phone keys was added, the menu would have no buttons, so the
                            // no-number menu, whose single button explains the gap, is returned
                            // instead.
                            retval = phoneMenu + "</menu>";

                            //fix for empty contact card
                            if (!_selectedContactDictionary.ContainsKey("AssistantTelephoneNumber") &&
                                !_selectedContactDictionary.ContainsKey("OtherTelephoneNumber") &&
                                !_selectedContactDictionary.ContainsKey("CarTelephoneNumber") &&
                                !_selectedContactDictionary.ContainsKey("MobileTelephoneNumber") &&
                                !_selectedContactDictionary.ContainsKey("Business2TelephoneNumber") &&
                                !_selectedContactDictionary.ContainsKey("BusinessTelephoneNumber") &&
                                !_selectedContactDictionary.ContainsKey("HomeTelephoneNumber") &&
                                !_selectedContactDictionary.ContainsKey("Home2TelephoneNumber")
                            )
                            {
                                return ReturnNoPhoneNumberFoundXmlMenu();
                            }

                            return retval;
                        }
                        catch (KeyNotFoundException ex)
                        {
                            // Reached only from the dictionary indexers above. The method then
                            // falls through to return retval, which is still the empty string
                            // because it is only assigned after the last button.
                            SiAuto.Main.LogException(ex);
                        }
                        }
                    }
                }

                // Empty string for no selection, more than one selected item, or an item that is
                // not a contact.
                return retval;
            }
            catch (COMException ex)
            {
                // Only COM errors are caught here; any other exception type leaves the callback.
                SiAuto.Main.LogException(ex);
                return string.Empty;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ContactOptionsMenu_GetContent");
            }
        }
        /// <summary>
        /// Shows the contact context menu only for a single selected IPM.Contact item, and only
        /// while the dev option is set. A COM error while reading the selection returns true, so
        /// the menu stays visible.
        /// </summary>
        public bool ContextMenuContactItem_GetVisible(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ContextMenuContactItem_GetVisible");
            try
            {
                var selection = control.Context as Selection;

                if (selection != null)
                {
                    if (selection.Count == 1)
                    {
                        dynamic myItem = new OutlookItem(selection[1]);

                        if ((myItem.MessageClass == "IPM.Contact") && (_data.DevOptions.Contains(DevOptionRibbonContextMenus)))
                        {
                            return true;
                        }
                    }

                    return false;
                }

                return false;
            }
            catch (COMException ex)
            {
                SiAuto.Main.LogException(ex);
                return true;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ContextMenuContactItem_GetVisible");
            }
        }

        /// <summary>
        /// Office calls this once per ribbon type. The add-in answers for the main Explorer window
        /// and for the contact card with the matching XML embedded in the assembly. Any other
        /// ribbon id gets an empty string, which means no customization for that ribbon. A resource
        /// that cannot be found yields null from GetResourceText.
        /// </summary>
        public string GetCustomUI(string ribbonId)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetCustomUI");

            try
            {
                switch (ribbonId)
                {
                    case "Microsoft.Outlook.Explorer":
                        // GetResourceText matches resource names ignoring case, so this string
                        // only has to agree with the embedded file's manifest name apart from
                        // case.
                        return GetResourceText("myPortalSmartAddin.Ribbons.Explorer.xml");
                    case "Microsoft.Mso.IMLayerUI":
                        return GetResourceText("myPortalSmartAddin.Ribbons.ContactCard.xml");
                    default:
                        return string.Empty;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetCustomUI");
            }
        }

        /// <summary>
        /// Office calls this onLoad callback with the ribbon handle. It is kept here for
        /// GalleryOnAction and Data_PropertyChanged, and copied to the add-in so code elsewhere can
        /// invalidate the same ribbon. Until Office calls this, MRibbon is null.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbon)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Ribbon_Load");

            try
            {
                MRibbon = ribbon;
                Globals.ThisAddIn.MRibbon = ribbon;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Ribbon_Load");
            }
        }

        //ribbon events

        #region Ribbon Callbacks

        private void InitResourceManagement()
        {
            // Creates one ResourceManager per resource base name in this assembly. Nothing is read
            // yet; each manager loads the resources for a culture on the first GetString that
            // needs them.
            SiAuto.Main.EnterMethod(Level.Debug, this, "InitResourceManagement");

            try
            {
                _explorerRibbonResourceManager = new ResourceManager(
                    "myPortalSmartAddin.RibbonLocalizations.Explorer.ExplorerRibbon",
                    System.Reflection.Assembly.GetExecutingAssembly());
                _contactCardRibbonResourceManager = new ResourceManager(
                    "myPortalSmartAddin.RibbonLocalizations.ContactCard.ContactCardRibbon",
                    System.Reflection.Assembly.GetExecutingAssembly());
                _otherRibbonResourceManager = new ResourceManager(
                    "myPortalSmartAddin.RibbonLocalizations.Other.OtherRibbon",
                    System.Reflection.Assembly.GetExecutingAssembly());
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InitResourceManagement");
            }
        }

        /// <summary>
        /// Answers the getLabel callback by looking up the key formed from the control id and
        /// _Label; SettingsButton, for example, reads SettingsButton_Label from the Explorer
        /// resources. Only the two contact-card ids use the contact-card resources. Every unlisted
        /// id, including new ones, falls to the Explorer resources. A missing key makes GetString
        /// return null.
        /// </summary>
        public string GetLocalizedLabel(IRibbonControl control)
        {
            switch (control.Id)
            {
                #region Explorer Ribbon

                // Ribbon label maps to the resource file
                case "mainExplorerTab":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "SettingsGroup":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "SettingsButton":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "CheckForUpdatesGroup":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "CheckForUpdatesButton":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "AboutGroup":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "AboutButton":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "contactOptionsMenu":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "singleMailSelectOptionsMenu":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                // A new control on the contact-card ribbon needs a case here; otherwise the
                // default sends its key to the Explorer resources, where it will not be found.
                case "ContextMenuContactCardRecipientOptionsMenu":
                    return GetResourceString(control.Id, "Label", RibbonType.ContactCard);
                case "ContextMenuContactCardOverflowDropDownMenu":
                    return GetResourceString(control.Id, "Label", RibbonType.ContactCard);
                case "SynchronizeNowButton":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                case "SyncNowGroup":
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);
                default:
                    return GetResourceString(control.Id, "Label", RibbonType.Explorer);

                #endregion
            }
        }

        /// <summary>
        /// Every id, including mainExplorerTab, reads the id plus _Title from the Explorer
        /// resources; the switch has a single outcome.
        /// </summary>
        public string GetLocalizedTitle(IRibbonControl control)
        {
            var returnValue = "";

            switch (control.Id)
            {
                case "mainExplorerTab":
                default:
                    returnValue = GetResourceString(control.Id, "Title", RibbonType.Explorer);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the id plus _Description from the Explorer resources for every control.
        /// </summary>
        public string GetLocalizedDescription(IRibbonControl control)
        {
            var returnValue = "";

            switch (control.Id)
            {
                default:
                    returnValue = GetResourceString(control.Id, "Description", RibbonType.Explorer);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// The listed ids fall through to the default, so every control reads the id plus
        /// _Screentip from the Explorer resources. The case labels do not change the result.
        /// </summary>
        public string GetLocalizedScreentip(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "SettingsButton":
                case "CheckForUpdatesButton":
                case "AboutButton":
                case "SynchronizeNowButton":
                default:
                    return GetResourceString(control.Id, "Screentip", RibbonType.Explorer);
            }
        }

        /// <summary>
        /// Works like GetLocalizedScreentip: every control reads the id plus _Supertip from the
        /// Explorer resources.
        /// </summary>
        public string GetLocalizedSupertip(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "SettingsButton":
                case "CheckForUpdatesButton":
                case "AboutButton":
                case "SynchronizeNowButton":
                default:
                    return GetResourceString(control.Id, "Supertip", RibbonType.Explorer);
            }
        }

        /// <summary>
        /// Builds the key as id, underscore and attribute, so AboutButton with attribute Label
        /// becomes AboutButton_Label, and reads it from the manager for the given ribbon type.
        /// Explorer and contact-card strings use the thread's current UI culture. The Other
        /// strings, used by the update dialogs, use the culture name the add-in reports. The
        /// default branch reads the project's general resources.
        /// </summary>
        private string GetResourceString(string id, string attribute, RibbonType ribbonType)
        {
            switch (ribbonType)
            {
                case RibbonType.ContactCard:
                    return _contactCardRibbonResourceManager.GetString(string.Format("{0}_{1}", id, attribute));
                case RibbonType.Explorer:
                    return _explorerRibbonResourceManager.GetString(string.Format("{0}_{1}", id, attribute));
                case RibbonType.Other:
                    // The culture name comes from Globals.ThisAddIn.GetUiCultureNoDependencies. A
                    // name CultureInfo does not accept throws here, and the exception reaches the
                    // caller.
                    return _otherRibbonResourceManager.GetString(string.Format("{0}_{1}", id, attribute),
                        new System.Globalization.CultureInfo(Globals.ThisAddIn.GetUiCultureNoDependencies()));

                default:
                    return Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", id, attribute));
            }
        }

        /// <summary>
        /// Converts the bitmap for a known control id into the IPictureDisp Office expects; the
        /// four menu ids share one contacts icon. For presenceGallery the icon follows the current
        /// presence state. Any id not listed returns null.
        /// </summary>
        public IPictureDisp GetCustomImage(IRibbonControl control)
        {
            IPictureDisp imgDisp = null;

            switch (control.Id)
            {
                case "AboutButton":
                    imgDisp = ImageConverter.Convert(Resources.aboutToolStripButton_Image);
                    break;
                case "SettingsButton":
                    imgDisp = ImageConverter.Convert(Resources.advancedToolStripButton_Image);
                    break;
                case "CheckForUpdatesButton":
                    imgDisp = ImageConverter.Convert(Resources.checkForUpdates2);
                    break;
                case "SynchronizeNowButton":
                    imgDisp = ImageConverter.Convert(Resources.syncNow64);
                    break;
                case "contactOptionsMenu":
                    imgDisp = ImageConverter.Convert(Resources.myContacts_64x641);
                    break;
                case "singleMailSelectOptionsMenu":
                    imgDisp = ImageConverter.Convert(Resources.myContacts_64x641);
                    break;
                case "ContextMenuContactCardRecipientOptionsMenu":
                    imgDisp = ImageConverter.Convert(Resources.myContacts_64x641);
                    break;
                case "ContextMenuContactCardOverflowDropDownMenu":
                    imgDisp = ImageConverter.Convert(Resources.myContacts_64x641);
                    break;
                case "presenceGallery":
                    // The state is kept as text and parsed here. "3" selects the break icon, and a
                    // number outside 0 to 8 selects the not-connected icon. A null state parses as
                    // 0, while text that is not a number makes Convert.ToInt32 throw.
                    switch (Convert.ToInt32(_data.CurrentPresenceStatus._state))
                    {
                        case 0:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_InOffice);
                            break;
                        case 1:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_InMeeting);
                            break;
                        case 2:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_Sick);
                            break;
                        case 3:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_Break);
                            break;
                        case 4:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_OutOfOffice);
                            break;
                        case 5:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_OnVacation);
                            break;
                        case 6:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_Lunch);
                            break;
                        case 7:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_AtHome);
                            break;
                        case 8:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_DoNotDisturb);
                            break;
                        default:
                            imgDisp = ImageConverter.Convert(Resources.ic_status_NotConnected);
                            break;
                    }

                    break;
            }

            return imgDisp;
        }

        /// <summary>
        /// Every control wired to this callback is disabled.
        /// </summary>
        public Boolean GetEnabled(IRibbonControl control)
        {
            return false;
        }

        /// <summary>
        /// Every control wired to this callback is hidden.
        /// </summary>
        public Boolean GetVisible(IRibbonControl control)
        {
            return false;
        }

        /// <summary>
        /// Tells Office how many gallery items to request. Indices 0 to ItemCount minus one are
        /// then passed to GetItemLabel and GetItemImage.
        /// </summary>
        public int GetItemCount(IRibbonControl control)
        {
            return ItemCount;
        }

        /// <summary>
        /// Item height for the gallery, paired with GetItemWidth below.
        /// </summary>
        public int GetItemHeight(IRibbonControl control)
        {
            return ItemHeight;
        }

        public int GetItemWidth(IRibbonControl control)
        {
            return ItemWidth;
        }

        /// <summary>
        /// The index order must match GetItemImage, the presenceGallery branch of GetCustomImage,
        /// PresenceGroupGetLabel and GalleryOnAction; index 6 is Lunch in all of them. Only 0 to 8
        /// are requested while ItemCount is 9.
        /// </summary>
        public string GetItemLabel(IRibbonControl control, int index)
        {
            switch (index)
            {
                case 0:
                    return "In Office";
                case 1:
                    return "In Meeting";
                case 2:
                    return "Sick";
                case 3:
                    return "Break";
                case 4:
                    return "Out Of Office";
                case 5:
                    return "Vacation";
                case 6:
                    return "Lunch";
                case 7:
                    return "At Home";
                case 8:
                    return "Do Not Disturb";
                default:
                    return "State Not Available";
            }
        }

        /// <summary>
        /// Every gallery item gets the same fixed screentip, whatever its index.
        /// </summary>
        public string GetItemScreenTip(IRibbonControl control, int index)
        {
            return "This is a screentip for the item.";
        }

        public string GetItemSuperTip(IRibbonControl control, int index)
        {
            return "This is a supertip for the item.";
        }

        /// <summary>
        /// Unknown control ids fall back to the same key tip as presenceGallery.
        /// </summary>
        public string GetKeyTip(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "presenceGallery":
                    return "GL";
                case "button1":
                    return "A1";
                default:
                    return "GL";
            }
        }

        /// <summary>
        /// Tooltips for the gallery and its button; any other id gets the fallback text.
        /// </summary>
        public string GetScreenTip(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "presenceGallery":
                    return "Click to open a gallery of choices.";
                case "button1":
                    return "This is a screentip for the button.";
                default:
                    return "There is a problem.";
            }
        }

        /// <summary>
        /// presenceGallery's label is fixed here, while the text for the current state comes from
        /// PresenceGroupGetLabel. Unknown ids get the fallback label.
        /// </summary>
        public string GetLabel(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "presenceGallery":
                    return "Change Presence";
                case "button1":
                    return "Button in Gallery";
                default:
                    return "Select a Device";
            }
        }

        /// <summary>
        /// Images and labels are shown for every control bound to this callback and to GetShowLabel
        /// below.
        /// </summary>
        public bool GetShowImage(IRibbonControl control)
        {
            return true;
        }

        public bool GetShowLabel(IRibbonControl control)
        {
            return true;
        }

        /// <summary>
        /// Returns the bitmap for gallery item itemIndex, in the same 0 to 8 order as GetItemLabel.
        /// An index outside that range gets the not-connected icon.
        /// </summary>
        public System.Drawing.Bitmap GetItemImage(IRibbonControl control, int itemIndex)
        {
            switch (itemIndex)
            {
                case 0:
                    return Resources.ic_status_InOffice;
                case 1:
                    return Resources.ic_status_InMeeting;
                case 2:
                    return Resources.ic_status_Sick;
                case 3:
                    return Resources.ic_status_Break;
                case 4:
                    return Resources.ic_status_OutOfOffice;
                case 5:
                    return Resources.ic_status_OnVacation;
                case 6:
                    return Resources.ic_status_Lunch;
                case 7:
                    return Resources.ic_status_AtHome;
                case 8:
                    return Resources.ic_status_DoNotDisturb;
                default:
                    return Resources.ic_status_NotConnected;
            }
        }

        /// <summary>
        /// Only presenceGallery is drawn large; every other control bound to this callback is
        /// regular size.
        /// </summary>
        public RibbonControlSize GetSize(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "presenceGallery":
                    return RibbonControlSize.RibbonControlSizeLarge;
                default:
                    return RibbonControlSize.RibbonControlSizeRegular;
            }
        }

        /// <summary>
        /// Handles a pick in the presence gallery. It stores the index as text in _data,
        /// invalidates the ribbon so the gallery icon and labels are fetched again, and tells the
        /// server the new state. An index outside 0 to 8 resets the local state to 0 and returns
        /// without informing the server.
        /// </summary>
        public void GalleryOnAction(IRibbonControl control, string selectedId, int selectedIndex)
        {
            // The upper bound 8 is ItemCount minus one, the last index the gallery offers.
            if (selectedIndex < 0 || selectedIndex > 8)
            {
                selectedIndex = 0;
                _data.CurrentPresenceStatus._state = selectedIndex.ToString();
                MRibbon.Invalidate();
                return;
            }

            // Picking Lunch, index 6, stores "6" here and sends "7" to the server. The local state
            // and the repaint come before the server call, so the icon changes whatever
            // SetPresence then does.
            _data.CurrentPresenceStatus._state = selectedIndex.ToString();
            MRibbon.Invalidate();
            // presence states on the server are numbered from 1
            Globals.ThisAddIn.Session.SetPresence((selectedIndex + 1).ToString());
        }

        /// <summary>
        /// Short text for the current state, parsed from _data in the same way as GetCustomImage.
        /// Several labels differ from the gallery's: index 4 is Gone Out here but Out Of Office in
        /// GetItemLabel.
        /// </summary>
        public string PresenceGroupGetLabel(IRibbonControl control)
        {
            switch (Convert.ToInt32(_data.CurrentPresenceStatus._state))
            {
                case 0:
                    return "Office";
                case 1:
                    return "Meeting";
                case 2:
                    return "Sick";
                case 3:
                    return "Break";
                case 4:
                    return "Gone Out";
                case 5:
                    return "Holiday";
                case 6:
                    return "Lunch";
                case 7:
                    return "Home";
                case 8:
                    return "Do Not Disturb";
                default:
                    return "State Not Available";
            }
        }

        /// <summary>
        /// Receives clicks from controls bound to it and does nothing.
        /// </summary>
        public void ButtonOnAction(IRibbonControl control)
        {
        }

        /// <summary>
        /// The main Explorer tab is visible in every case.
        /// </summary>
        public bool MainExplorer_GetVisible(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "MainExplorer_GetVisible");
            try
            {
                return true;
            }
            catch (COMException ex)
            {
                SiAuto.Main.LogException(ex);
                return true;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "MainExplorer_GetVisible");
            }
        }

        /// <summary>
        /// In an inspector window the tab shows only for a mail that has been sent, so new and
        /// draft messages hide it, as does every other item type. Outside an inspector it is always
        /// visible. A COM error shows the tab.
        /// </summary>
        public bool MyTabInspector_GetVisible(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "MyTabInspector_GetVisible");
            try
            {
                if (control.Context is Inspector)
                {
                    // Assigning Context to an Inspector without a cast compiles because Context is
                    // dynamic here; the is check above ensures the conversion succeeds.
                    Inspector inspector = control.Context;

                    if (inspector.CurrentItem is MailItem)
                    {
                        var message = inspector.CurrentItem as MailItem;

                        return message.Sent;
                    }
                    else
                        return false;
                }
                else
                    return true;
            }
            catch (COMException ex)
            {
                SiAuto.Main.LogException(ex);
                return true;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "MyTabInspector_GetVisible");
            }
        }


        /// <summary>
        /// The backstage tab is always hidden.
        /// </summary>
        public bool MyBackstageTab_GetVisible(IRibbonControl control)
        {
            return false;
        }

        /// <summary>
        /// Creates the options form on first use and stores it on the add-in, where
        /// ReturnNoPhoneNumberFoundXmlMenu and NoPhoneFoundButtonSmAction also read it. It then
        /// flips the form between shown and hidden according to the form's own visibility flag.
        /// </summary>
        private void ToggleAppOptionsForm()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ToggleAppOptionsForm");

            try
            {
                if (Globals.ThisAddIn.AppOptionsForm == null)
                {
                    Globals.ThisAddIn.AppOptionsForm = new ApplicationOptionsForm();
                }

                if (!Globals.ThisAddIn.AppOptionsForm.AppOptionsFormVisible)
                {
                    Globals.ThisAddIn.AppOptionsForm.ShowForm();
                }
                else
                {
                    Globals.ThisAddIn.AppOptionsForm.HideForm();
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ToggleAppOptionsForm");
            }
        }

        /// <summary>
        /// The settings button toggles the options form, so a second click hides the form that the
        /// first click showed.
        /// </summary>
        public void OnSettingsButtonClick(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "OnSettingsButtonClick");

            try
            {
                ToggleAppOptionsForm();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "OnSettingsButtonClick");
            }
        }

        /// <summary>
        /// Shows the same About form instance on every click. ShowDialog is modal, so this callback
        /// does not return until the user closes the form.
        /// </summary>
        public void OnAboutButtonClick(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "onAboutButtonClick");

            try
            {
                if (_aboutWindowForm == null)
                {
                    _aboutWindowForm = new AboutWindowForm();
                }

                if (!_aboutWindowForm.Visible)
                {
                    _aboutWindowForm.ShowDialog();
                }
                else
                {
                    _aboutWindowForm.Hide();
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "onAboutButtonClick");
            }
        }

        /// <summary>
        /// Starts a contact check only while the user is logged in; otherwise it logs and returns.
        /// GetSyncNowEnabled also disables the button while logged out or while a sync runs. This
        /// check covers clicks that arrive before the ribbon has been refreshed.
        /// </summary>
        public void OnSyncNowButtonClick(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "OnSyncNowButtonClick");
            try
            {
                SiAuto.Main.LogMessage("OnSyncNowButton (Ribbon) button clicked");

                if (!Globals.ThisAddIn.Data.LoggedIn)
                {
                    SiAuto.Main.LogMessage("Not Logged in syncNowButton_Click will skip StartCheckingContacts");
                    return;
                }

                Globals.ThisAddIn.StartCheckingContacts();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "OnSyncNowButtonClick");
            }
        }

        /// <summary>
        /// Subscribes the result handler before starting the check, so the result is delivered to
        /// AutoUpdaterOnCheckForUpdateEvent. That handler removes its own subscription when it
        /// finishes, so each click adds one subscription and each handled result removes one.
        /// </summary>
        public void OnCheckForUpdatesClick(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "onCheckForUpdatesClick");

            try
            {
                AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
                Globals.ThisAddIn.CheckForUpdates();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "onCheckForUpdatesClick");
            }
        }

        /// <summary>
        /// Reports the update check in message boxes owned by the active Outlook window. Null
        /// arguments show the Message3 error box. An available update asks Yes or No and downloads
        /// on Yes; otherwise the Message2 box is shown. The finally removes the subscription made
        /// by OnCheckForUpdatesClick even when a dialog throws.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "AutoUpdaterOnCheckForUpdateEvent");
            // logStep numbers the trace messages 0, 1 and 2, so a log shows how far the handler
            // got before any exception.
            int logStep = 0;
            SiAuto.Main.LogMessage("AutoUpdaterOnCheckForUpdateEvent: {0}", logStep++);

            try
            {
                // Wrapping the active Outlook window gives the message boxes below an owner
                // window.
                var ow = new OutlookWin32Window(Globals.ThisAddIn.Application.ActiveWindow());

                SiAuto.Main.LogMessage("AutoUpdaterOnCheckForUpdateEvent: {0}", logStep++);

                if (args != null)
                {
                    if (args.IsUpdateAvailable)
                    {
                        // The Message resource is a format string: {0} receives the version
                        // offered by the update and {1} the installed one. Both the message and
                        // the title come from the Other resources in the add-in's chosen culture.
                        var dialogResult =
                            MessageBoxEx.Show(ow,
                                string.Format(
                                    GetResourceString("UpdateMessageBox", "Message", RibbonType.Other),
                                    args.CurrentVersion,
                                    args.InstalledVersion),
                                GetResourceString("UpdateMessageBox", "Title", RibbonType.Other),
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Information);

                        SiAuto.Main.LogMessage("AutoUpdaterOnCheckForUpdateEvent: {0}", logStep++);
                        if (dialogResult.Equals(DialogResult.Yes))
                        {

                            // A failed download is logged and shown with the exception's type name
                            // as the title. The handler still unsubscribes in the finally.
                            try
                            {
                                AutoUpdater.DownloadUpdate();
                            }
                            catch (Exception exception)
                            {
                                SiAuto.Main.LogException(exception);
                                MessageBoxEx.Show(ow, exception.Message, exception.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                    else
                    {
                        MessageBoxEx.Show(ow,
                            GetResourceString("UpdateMessageBox", "Message2", RibbonType.Other),
                            GetResourceString("UpdateMessageBox", "Title2", RibbonType.Other),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                }
                else
                {
                    MessageBoxEx.Show(ow,
                        GetResourceString("UpdateMessageBox", "Message3", RibbonType.Other),
                        GetResourceString("UpdateMessageBox", "Title3", RibbonType.Other),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                AutoUpdater.CheckForUpdateEvent -= AutoUpdaterOnCheckForUpdateEvent;

                SiAuto.Main.LeaveMethod(Level.Debug, this, "AutoUpdaterOnCheckForUpdateEvent");
            }
        }

        /// <summary>
        /// Shows the mail context menu for one selected item of message class IPM.Note while the
        /// dev option is set. Any other selection hides it, and a COM error shows it.
        /// </summary>
        public bool ContextMenuMailItem_GetVisible(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ContextMenuMailItem_GetVisible");
            try
            {
                var selection = control.Context as Selection;
                if (selection !=null)
                {
                    if (selection.Count == 1)
                    {
                        dynamic myItem = new OutlookItem(selection[1]);

                        if (selection.Count == 1)
                        {
                            if ((myItem.MessageClass == "IPM.Note") && (_data.DevOptions.Contains(DevOptionRibbonContextMenus)))
                            {
                                return true;
                            }
                        }


                        return false;
                    }
                    else return false;
                }

                return false;
            }
            catch (COMException ex)
            {
                SiAuto.Main.LogException(ex);
                return true;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ContextMenuMailItem_GetVisible");
            }
        }

        /// <summary>
        /// Builds the phone menu for one selected IPM.Note. It tries local contacts matched by the
        /// sender's address or name, then the global address list by sender name, and finally
        /// returns the no-number menu. An Exchange sender's primary SMTP address is used for the
        /// local match; for other senders the plain sender address is used. Anything other than a
        /// single IPM.Note, or a COM error, gives an empty string.
        /// </summary>
        public string contextMenuMailItem_GetContent(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "contextMenuMailItem_GetContent");
            try
            {
                var retval = string.Empty;
                // Cleared first so the list from a previous right-click cannot reach this menu.
                _phoneNumberList = null;

                var selection = control.Context as Selection;

                if (selection != null)
                {
                    if (selection.Count == 1)
                    {
                        dynamic myItem = new OutlookItem(selection[1]);

                        if (myItem.MessageClass == "IPM.Note")
                        {
                            SiAuto.Main.LogMessage(
                                ">>>>>>>>>>>>>> Start of MessageClass IPM.Note <<<<<<<<<<<<<<<<<<");

                            SiAuto.Main.LogMessage(
                                "Right click on single email item pressed");

                            // The selection is enumerated again to get a typed MailItem. An
                            // IPM.Note that is not a MailItem leaves singleMail null, skips both
                            // lookups and ends in the no-number menu.
                            var singleMail = selection.OfType<MailItem>().FirstOrDefault();

                            if (singleMail != null)
                            {
                                var senderEmailAddress = singleMail.SenderEmailAddress;

                                SiAuto.Main.LogMessage("Sender Email Address: {0}",
                                    senderEmailAddress);


                                // GetExchangeUser returns null when the sender's address entry is
                                // not an Exchange user, which selects the plain-address branch
                                // below.
                                var exUser = singleMail.Sender.GetExchangeUser();

                                if (exUser != null)
                                {
                                    SiAuto.Main.LogMessage(
                                        "ExchangeUser found not null User alias: {0} AddressEntryUserType: {1} User CompanyName: {2} User FirstName: {3} User LastName: {3}",
                                        exUser.Alias,
                                        exUser.AddressEntryUserType, exUser.CompanyName, exUser.FirstName,
                                        exUser.LastName);


                                    // The primary SMTP address is used because, for an Exchange
                                    // sender, SenderEmailAddress holds the Exchange address form
                                    // rather than an SMTP address that contact email fields could
                                    // match.
                                    string primarySmtpAddress =
                                        singleMail.Sender.GetExchangeUser().PrimarySmtpAddress;

                                    SiAuto.Main.LogMessage("Primary SMTP Address of user: {0}", primarySmtpAddress);

                                    if (!string.IsNullOrEmpty(exUser.BusinessTelephoneNumber))
                                    {
                                        SiAuto.Main.LogMessage(
                                            "Exchange user BusinessTelephoneNumber: {0}",
                                            exUser.BusinessTelephoneNumber);
                                    }

                                    if (!string.IsNullOrEmpty(exUser.MobileTelephoneNumber))
                                    {
                                        SiAuto.Main.LogMessage(
                                            "Exchange user BusinessTelephoneNumber: {0}",
                                            exUser.MobileTelephoneNumber);
                                    }

                                    var sw = Stopwatch.StartNew();

                                    // Matches either the SMTP address or the display name shown on
                                    // the mail, so a contact saved under the same full name is
                                    // found even when its address differs.
                                    _phoneNumberList = ResolveContactNumberFromLocal(
                                        primarySmtpAddress,
                                        singleMail.SenderName);

                                    sw.Stop();

                                    SiAuto.Main.LogColored(Level.Message, Color.Blue, "Time Elapsed for ResolveContactNumberFromLocal: {0}", sw.Elapsed);

                                    // Logging only; the list itself is returned through
                                    // ConvertPhoneListToXmlMenu.
                                    EnumeratePhoneList(_phoneNumberList);

                                    if (_phoneNumberList != null)
                                    {
                                        return ConvertPhoneListToXmlMenu(_phoneNumberList);
                                    }
                                }
                                else if (!string.IsNullOrEmpty(senderEmailAddress))
                                {
                                    // A non-Exchange sender with an address: the plain sender
                                    // address goes into the same local lookup.
                                    var sw = Stopwatch.StartNew();

                                    _phoneNumberList = ResolveContactNumberFromLocal(
                                        senderEmailAddress, singleMail.SenderName);

                                    sw.Stop();

                                    SiAuto.Main.LogColored(Level.Message, Color.Blue, "Time Elapsed for ResolveContactNumberFromLocal( second if ): {0}", sw.Elapsed);

                                    EnumeratePhoneList(_phoneNumberList);

                                    if (_phoneNumberList != null)
                                    {
                                        return ConvertPhoneListToXmlMenu(
                                            _phoneNumberList);
                                    }
                                }
                            }

                            // Reached when the local lookup found nothing, or was skipped because
                            // the sender had neither an Exchange user nor an address. The address
                            // list is then searched by display name alone.
                            if (_phoneNumberList == null)
                            {
                                if (singleMail != null)
                                {
                                    _phoneNumberList =
                                        ResolveContactNumberFromGal(singleMail.SenderName);
                                }

                                EnumeratePhoneList(_phoneNumberList);

                                if (_phoneNumberList != null)
                                {
                                    return ConvertPhoneListToXmlMenu(_phoneNumberList);
                                }
                            }

                            // Neither source produced a number, so the menu shows its single
                            // explanatory button.
                            if (_phoneNumberList == null)
                            {
                                return ReturnNoPhoneNumberFoundXmlMenu();
                            }
                            SiAuto.Main.LogMessage(
                                ">>>>>>>>>>>>>> End of MessageClass IPM.Note <<<<<<<<<<<<<<<<<<");
                        }
                    }
                }

                // Empty for anything other than exactly one IPM.Note item.
                return retval;
            }
            catch (COMException ex)
            {
                // Only COM errors are caught; other exception types leave the callback.
                SiAuto.Main.LogException(ex);
                return string.Empty;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "contextMenuMailItem_GetContent");
            }
        }

        /// <summary>
        /// Writes each key and number to the log for tracing; a null list writes nothing.
        /// </summary>
        private void EnumeratePhoneList(Hashtable phoneList)
        {
            if (phoneList != null)
            {
                foreach (DictionaryEntry pair in phoneList)
                {
                    SiAuto.Main.LogMessage("HashTable Entry {0}, {1}", pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Returns a menu with one CancelRequest-icon button labelled with the localized no-number
        /// text; clicking it runs NoPhoneFoundButtonSmAction. The text is read through
        /// Globals.ThisAddIn.AppOptionsForm, so that form object has to exist when this is called.
        /// </summary>
        private string ReturnNoPhoneNumberFoundXmlMenu()
        {
            var
                emailNoNumberMenu = "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";

            var noPhoneNumberFoundMessage =
                Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "NoPhoneNumberFoundMessage");

            emailNoNumberMenu = emailNoNumberMenu +
                                "<button id=\"NoPhoneFoundButtonSM\" imageMso=\"CancelRequest\"  label=\"" +
                                noPhoneNumberFoundMessage +
                                "  \" onAction=\"NoPhoneFoundButtonSmAction\" />" +
                                "</menu>";

            SiAuto.Main.LogMessage("no numbers found: " + emailNoNumberMenu);

            return emailNoNumberMenu;
        }

        /// <summary>
        /// Turns a Hashtable from GetPhoneList or ResolveContactNumberFromGal into menu XML. It
        /// adds one dial button per non-empty value, in the fixed order business, business 2,
        /// company, home, mobile, car. Keys outside these six are logged but get no button. A null
        /// table gives an empty string.
        /// </summary>
        private string ConvertPhoneListToXmlMenu(Hashtable phoneList)
        {
            if (phoneList != null)
            {
                var phoneMenu =
                    "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";

                foreach (DictionaryEntry pair in phoneList)
                {
                    SiAuto.Main.LogMessage("HashTable Entry {0}, {1}", pair.Key, pair.Value);
                }

                // Values are cast to string, so every value stored under these keys must be a
                // string or null. A null or empty value is skipped, like a missing key.
                if (phoneList.ContainsKey(KeyBusinessPhone))
                    if (!string.IsNullOrEmpty((string)phoneList[KeyBusinessPhone]))
                    {
                        // The SM suffix keeps these button ids distinct from those built by the
                        // contact-card converters. Label and tag carry the number followed by a
                        // space, which TelButtonIMsoAction strips before dialing.
                        phoneMenu = phoneMenu +
                                     "<button id=\"businessTelButtonSM\" imageMso=\"AutoDial\"  label=\"Business: " +
                                     phoneList[KeyBusinessPhone] +
                                     " \" tag=\"" + phoneList[KeyBusinessPhone] +
                                     " \" onAction=\"TelButtonIMsoAction\" />";
                    }

                if (phoneList.ContainsKey(KeyBusinessPhone2))
                    if (!string.IsNullOrEmpty((string)phoneList[KeyBusinessPhone2]))
                    {
                        phoneMenu = phoneMenu +
                                     "<button id=\"business2TelButtonSM\" imageMso=\"AutoDial\"  label=\"Business 2: " +
                                     phoneList[KeyBusinessPhone2] +
                                     " \" tag=\"" + phoneList[KeyBusinessPhone2] +
                                     " \" onAction=\"TelButtonIMsoAction\" />";
                    }

                if (phoneList.ContainsKey(KeyCompanyPhone))
                    if (!string.IsNullOrEmpty((string)phoneList[KeyCompanyPhone]))
                    {
                        phoneMenu = phoneMenu +
                                     "<button id=\"companyTelButtonSM\" imageMso=\"AutoDial\"  label=\"Company: " +
                                     phoneList[KeyCompanyPhone] +
                                     " \" tag=\"" + phoneList[KeyCompanyPhone] +
                                     " \" onAction=\"TelButtonIMsoAction\" />";
                    }

                if (phoneList.ContainsKey(KeyHomePhone))
                    if (!string.IsNullOrEmpty((string)phoneList[KeyHomePhone]))
                    {
                        phoneMenu = phoneMenu +
                                     "<button id=\"homeTelButtonSM\" imageMso=\"AutoDial\"  label=\"Home: " +
                                     phoneList[KeyHomePhone] +
                                     " \" tag=\"" + phoneList[KeyHomePhone] +
                                     " \" onAction=\"TelButtonIMsoAction\" />";
                    }

                if (phoneList.ContainsKey(KeyMobilePhone))
                    if (!string.IsNullOrEmpty((string)phoneList[KeyMobilePhone]))
                    {
                        phoneMenu = phoneMenu +
                                     "<button id=\"mobileTelButtonSM\" imageMso=\"AutoDial\"  label=\"Mobile: " +
                                     phoneList[KeyMobilePhone] +
                                     " \" tag=\"" + phoneList[KeyMobilePhone] +
                                     " \" onAction=\"TelButtonIMsoAction\" />";
                    }

                if (phoneList.ContainsKey(KeyCarPhone))
                    if (!string.IsNullOrEmpty((string)phoneList[KeyCarPhone]))
                    {
                        phoneMenu = phoneMenu +
                                     "<button id=\"carTelButtonSM\" imageMso=\"AutoDial\"  label=\"Car: " +
                                     phoneList[KeyCarPhone] + " \" tag=\"" +
                                     phoneList[KeyCarPhone] +
                                     " \" onAction=\"TelButtonIMsoAction\" />";
                    }


                // With no usable value, the result is a menu element with no buttons. The caller's
                // null check, not this method, is what routes to the no-number menu.
                return phoneMenu + "</menu>";
            }
            else return string.Empty;
        }

        /// <summary>
        /// Shows an error box explaining that no number was found for the sender. The box is titled
        /// with the product name from AssemblyDetails and parented to the active Outlook window,
        /// and its text comes from the options form's Status resources.
        /// </summary>
        public void NoPhoneFoundButtonSmAction(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "NoPhoneFoundButtonSmAction");

            try
            {
                var ow = new OutlookWin32Window(Globals.ThisAddIn.Application.ActiveWindow());

                MessageBoxEx.Show(ow,
                    Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status",
                        "NoPhoneNumberSenderMessage"),
                    AssemblyDetails.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "NoPhoneFoundButtonSmAction");
            }
        }


        /// <summary>
        /// The action shared by every dial button built in this class. The number travels in the
        /// button's tag; it is reduced to dialable characters and handed to the add-in session's
        /// MkCall. An empty tag does nothing, while a tag with no dialable character is passed on
        /// as an empty string.
        /// </summary>
        public void TelButtonIMsoAction(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "TelButtonIMsoAction");

            try
            {
                SiAuto.Main.LogMessage("control ID : {0}", control.Id);
                SiAuto.Main.LogMessage("control Tag : {0}", control.Tag);
                if (!string.IsNullOrEmpty(control.Tag))
                {
                    // A tag of +1 (555) 010-0 followed by a space reaches MkCall as +15550100.
                    Globals.ThisAddIn.Session.MkCall(RemoveWhiteSpaceFromPhoneNumber(control.Tag));
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "TelButtonIMsoAction");
            }
        }

        /// <summary>
        /// Shows the contact-card menu only for cards whose address type is Outlook, and only while
        /// the dev option is set. Unlike the other visibility callbacks, any exception here hides
        /// the menu.
        /// </summary>
        public bool contextMenuContactCardRecipient_GetVisible(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "contextMenuContactCardRecipient_GetVisible");
            try
            {
                var card = control.Context as IMsoContactCard;

                if (card != null)
                {
                    if (card.AddressType ==
                        MsoContactCardAddressType.msoContactCardAddressTypeOutlook)
                    {
                        if (_data.DevOptions.Contains(DevOptionRibbonContextMenus))
                        {
                            return true;
                        }
                    }


                    return false;
                }

                return false;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return false;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "contextMenuContactCardRecipient_GetVisible");
            }
        }

        /// <summary>
        /// Builds the contact-card phone menu from the first source that yields numbers. It tries
        /// the Outlook contact behind the card's address entry, then the Exchange user's phone
        /// properties, then a search of all contact folders by the user's primary SMTP address.
        /// Non-Outlook cards, and every path without a number, get the no-number menu. Only
        /// KeyNotFoundException is caught.
        /// </summary>
        public string ContextMenuContactCardRecipient_GetContent(IRibbonControl control)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ContextMenuContactCardRecipient_GetContent");

            try
            {
                // Get a handle to the current card
                var card = control.Context as IMsoContactCard;

                if (card != null)
                {

                    SiAuto.Main.LogMessage("Right Click on contextMenuContactCardRecipient");

                    SiAuto.Main.LogMessage("Card AddressType: {0}",
                        card.AddressType.ToString());

                    if (card.AddressType ==
                        MsoContactCardAddressType.msoContactCardAddressTypeOutlook)
                    {
                        // GetPhoneNumFromCab returns null after an exception and an empty
                        // dictionary when there is no contact, so both cases are checked.
                        var phoneListFromCab = GetPhoneNumFromCab(card);

                        if (phoneListFromCab != null && phoneListFromCab.Count > 0)
                        {
                            return ConvertPhoneFromCabToXml(phoneListFromCab);
                        }

                        // GetPhoneNumFromGal always returns a dictionary, empty when the card is
                        // not an Exchange user, so only the count is tested.
                        var phoneListFromGal = GetPhoneNumFromGal(card);

                        if (phoneListFromGal.Count > 0)
                        {
                            return ConvertPhoneFromGalToXml(phoneListFromGal);
                        }

                        //Fix for Exchange 2003 users first check if exchange 2013 ExUser has been found

                        var exchUser = GetOutlookExchangeUser(card);

                        // Cleared before the walk because EnumerateStoresRibbon only assigns on a
                        // match; otherwise a contact left from an earlier card would be shown for
                        // this one.
                        _myContactItem = null;

                        if (exchUser != null)
                        {
                            var smtpAddressString = exchUser.PrimarySmtpAddress;

                            // The walk searches every contact folder in every store, which makes
                            // this last fallback the slowest path.
                            EnumerateStoresRibbon(smtpAddressString);

                            if (_myContactItem != null)
                            {
                                return ConvertContactItemToXml(_myContactItem);
                            }

                            return ReturnNoPhoneNumberFoundXmlMenu();
                        }
                        else
                            return ReturnNoPhoneNumberFoundXmlMenu();
                    }
                    else
                        return ReturnNoPhoneNumberFoundXmlMenu();
                }
                else
                    return ReturnNoPhoneNumberFoundXmlMenu();
            }
            catch (KeyNotFoundException ex)
            {
                SiAuto.Main.LogException(ex);
                return ReturnNoPhoneNumberFoundXmlMenu();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ContextMenuContactCardRecipient_GetContent");
            }
        }

        /// <summary>
        /// Renders up to fifteen dial buttons straight from a contact's phone fields. It uses the
        /// same order and button ids as ConvertPhoneFromCabToXml, so a contact looks the same
        /// whichever path found it. A contact with no numbers gives a menu with no buttons.
        /// </summary>
        private static string ConvertContactItemToXml(ContactItem contactItem)
        {


            var phoneMenu =
                "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";

            if (!string.IsNullOrEmpty(contactItem.AssistantTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"assistantTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Assistant: " +
                            contactItem.AssistantTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.AssistantTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.CallbackTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"callbackTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Callback: " +
                            contactItem.CallbackTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.CallbackTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.PrimaryTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"primaryTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary: " +
                            contactItem.PrimaryTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.PrimaryTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.BusinessTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"businessTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Business: " +
                            contactItem.BusinessTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.BusinessTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.Business2TelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"business2TelButtonIMso\" imageMso=\"AutoDial\"  label=\"Business 2: " +
                            contactItem.Business2TelephoneNumber +
                            " \" tag=\"" +
                            contactItem.Business2TelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.CarTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"carTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Car: " +
                            contactItem.CarTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.CarTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.CompanyMainTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"companyMainButtonIMso\" imageMso=\"AutoDial\"  label=\"Company: " +
                            contactItem.CompanyMainTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.CompanyMainTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.HomeTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"homeTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Home: " +
                            contactItem.HomeTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.HomeTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.Home2TelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"home2TelButtonIMso\" imageMso=\"AutoDial\"  label=\"Home 2: " +
                            contactItem.Home2TelephoneNumber +
                            " \" tag=\"" +
                            contactItem.Home2TelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.ISDNNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"isdnTelButtonIMso\" imageMso=\"AutoDial\"  label=\"IDSN: " +
                            contactItem.ISDNNumber +
                            " \" tag=\"" +
                            contactItem.ISDNNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.MobileTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"mobileTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Mobile: " +
                            contactItem.MobileTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.MobileTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.OtherTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"otherTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Other: " +
                            contactItem.OtherTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.OtherTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.TTYTDDTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"TTYTDDOtherTelButtonIMso\" imageMso=\"AutoDial\"  label=\"TTYTDD: " +
                            contactItem.TTYTDDTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.TTYTDDTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.TelexNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"telexTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Telex: " +
                            contactItem.TelexNumber +
                            " \" tag=\"" +
                            contactItem.TelexNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            if (!string.IsNullOrEmpty(contactItem.RadioTelephoneNumber))
            {
                phoneMenu = phoneMenu +
                            "<button id=\"radioTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Radio: " +
                            contactItem.RadioTelephoneNumber +
                            " \" tag=\"" +
                            contactItem.RadioTelephoneNumber +
                            " \" onAction=\"TelButtonIMsoAction\" />";
            }

            return phoneMenu + "</menu>";
        }

        /// <summary>
        /// Renders the dictionary from GetPhoneNumFromCab, whose keys are contact property names.
        /// The fixed order is assistant, callback, primary, business, business 2, car, company,
        /// home, home 2, ISDN, mobile, other, TTY/TDD, telex, radio. Missing or empty keys are
        /// skipped.
        /// </summary>
        private static string ConvertPhoneFromCabToXml(Dictionary<string, string> phonesFromCab)
        {
            var phoneMenu =
                "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";

            if (phonesFromCab.ContainsKey("AssistantTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["AssistantTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"assistantTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Assistant: " +
                                phonesFromCab["AssistantTelephoneNumber"] +
                                " \" tag=\"" +
                                phonesFromCab["AssistantTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("CallbackTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["CallbackTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"callbackTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Callback: " +
                                phonesFromCab["CallbackTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["CallbackTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("PrimaryTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["PrimaryTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"primaryTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary: " +
                                phonesFromCab["PrimaryTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["PrimaryTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("BusinessTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["BusinessTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"businessTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Business: " +
                                phonesFromCab["BusinessTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["BusinessTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("Business2TelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["Business2TelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"business2TelButtonIMso\" imageMso=\"AutoDial\"  label=\"Business 2: " +
                                phonesFromCab["Business2TelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["Business2TelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("CarTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["CarTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"carTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Car: " +
                                phonesFromCab["CarTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["CarTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("CompanyMainTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["CompanyMainTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"companyMainButtonIMso\" imageMso=\"AutoDial\"  label=\"Company: " +
                                phonesFromCab["CompanyMainTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["CompanyMainTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("HomeTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["HomeTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"homeTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Home: " +
                                phonesFromCab["HomeTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["HomeTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("Home2TelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["Home2TelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"home2TelButtonIMso\" imageMso=\"AutoDial\"  label=\"Home 2: " +
                                phonesFromCab["Home2TelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["Home2TelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("ISDNNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["ISDNNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"isdnTelButtonIMso\" imageMso=\"AutoDial\"  label=\"IDSN: " +
                                phonesFromCab["ISDNNumber"] + " \" tag=\"" +
                                phonesFromCab["ISDNNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("MobileTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["MobileTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"mobileTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Mobile: " +
                                phonesFromCab["MobileTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["MobileTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("OtherTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["OtherTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"otherTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Other: " +
                                phonesFromCab["OtherTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["OtherTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("TTYTDDTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["TTYTDDTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"TTYTDDOtherTelButtonIMso\" imageMso=\"AutoDial\"  label=\"TTYTDD: " +
                                phonesFromCab["TTYTDDTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["TTYTDDTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("TelexNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["TelexNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"telexTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Telex: " +
                                phonesFromCab["TelexNumber"] + " \" tag=\"" +
                                phonesFromCab["TelexNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromCab.ContainsKey("RadioTelephoneNumber"))
                if (!string.IsNullOrEmpty(phonesFromCab["RadioTelephoneNumber"]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"radioTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Radio: " +
                                phonesFromCab["RadioTelephoneNumber"] + " \" tag=\"" +
                                phonesFromCab["RadioTelephoneNumber"] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            return phoneMenu + "</menu>";
        }

        /// <summary>
        /// Renders the dictionary from GetPhoneNumFromGal as dial buttons, in the fixed order of
        /// the blocks below; the Pr keys are labelled Primary plus the kind of number. An absent or
        /// empty key is skipped. The caller only reaches this method when the dictionary has
        /// entries.
        /// </summary>
        private static string ConvertPhoneFromGalToXml(Dictionary<string, string> phonesFromGal)
        {
            //http://schemas.microsoft.com/exchange/weblisting/prOffice
            var phoneMenu =
                "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";

            if (phonesFromGal.ContainsKey(KeyBusinessTel))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyBusinessTel]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"businessTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Business: " +
                                phonesFromGal[KeyBusinessTel] + " \" tag=\"" +
                                phonesFromGal[KeyPrBusinessTel] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyMobileTel))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyMobileTel]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"mobileTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Mobile: " +
                                phonesFromGal[KeyMobileTel] + " \" tag=\"" +
                                phonesFromGal[KeyMobileTel] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrCallbackTel))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrCallbackTel]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prCallbackTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Callback: " +
                                phonesFromGal[KeyPrCallbackTel] + " \" tag=\"" +
                                phonesFromGal[KeyPrCallbackTel] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrBusinessTel))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrBusinessTel]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prBusinessTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Business: " +
                                phonesFromGal[KeyPrBusinessTel] + " \" tag=\"" +
                                phonesFromGal[KeyPrBusinessTel] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrOfficeTel))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrOfficeTel]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prOfficeTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Office: " +
                                phonesFromGal[KeyPrOfficeTel] + " \" tag=\"" +
                                phonesFromGal[KeyPrOfficeTel] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrHomeTel))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrHomeTel]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prHomeTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Home: " +
                                phonesFromGal[KeyPrHomeTel] + " \" tag=\"" +
                                phonesFromGal[KeyPrHomeTel] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrTelNumber))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrTelNumber]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Tel: " +
                                phonesFromGal[KeyPrTelNumber] + " \" tag=\"" +
                                phonesFromGal[KeyPrTelNumber] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrBusiness2))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrBusiness2]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prBusiness2TelButtonIMso\" imageMso=\"AutoDial\"  label=\" Primary Business 2: " +
                                phonesFromGal[KeyPrBusiness2] + " \" tag=\"" +
                                phonesFromGal[KeyPrBusiness2] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrOffice2))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrOffice2]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prOffice2TelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Office 2: " +
                                phonesFromGal[KeyPrOffice2] + " \" tag=\"" +
                                phonesFromGal[KeyPrOffice2] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrMobileNumber))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrMobileNumber]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prMobileTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Mobile: " +
                                phonesFromGal[KeyPrMobileNumber] + " \" tag=\"" +
                                phonesFromGal[KeyPrMobileNumber] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrCellular))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrCellular]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prCellularTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Cellular: " +
                                phonesFromGal[KeyPrCellular] + " \" tag=\"" +
                                phonesFromGal[KeyPrCellular] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrRadio))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrRadio]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prRadioTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Radio: " +
                                phonesFromGal[KeyPrRadio] + " \" tag=\"" +
                                phonesFromGal[KeyPrRadio] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrOther))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrOther]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prOtherTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Other: " +
                                phonesFromGal[KeyPrOther] + " \" tag=\"" +
                                phonesFromGal[KeyPrOther] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrPager))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrPager]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prPagerTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Pager: " +
                                phonesFromGal[KeyPrPager] + " \" tag=\"" +
                                phonesFromGal[KeyPrPager] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrBeeper))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrBeeper]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prBeeperTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Beeper: " +
                                phonesFromGal[KeyPrBeeper] + " \" tag=\"" +
                                phonesFromGal[KeyPrBeeper] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrAssistant))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrAssistant]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prAssistantTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Assistant: " +
                                phonesFromGal[KeyPrAssistant] + " \" tag=\"" +
                                phonesFromGal[KeyPrAssistant] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrTtytdd))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrTtytdd]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prTTYTDDTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary TTYTDD: " +
                                phonesFromGal[KeyPrTtytdd] + " \" tag=\"" +
                                phonesFromGal[KeyPrTtytdd] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            if (phonesFromGal.ContainsKey(KeyPrCompanyMain))
                if (!string.IsNullOrEmpty(phonesFromGal[KeyPrCompanyMain]))
                {
                    phoneMenu = phoneMenu +
                                "<button id=\"prCompanyTelButtonIMso\" imageMso=\"AutoDial\"  label=\"Primary Company: " +
                                phonesFromGal[KeyPrCompanyMain] + " \" tag=\"" +
                                phonesFromGal[KeyPrCompanyMain] +
                                " \" onAction=\"TelButtonIMsoAction\" />";
                }

            return phoneMenu + "</menu>";
        }

        /// <summary>
        /// Resolves the card's address, an address entry id for Outlook cards, and reads up to
        /// fifteen phone fields from the contact item behind that entry. The fields go into a
        /// dictionary keyed by property name. GetContact yields null for an entry without a contact
        /// item, and that gives an empty dictionary, as does a non-Outlook card. Any exception
        /// returns null.
        /// </summary>
        private Dictionary<string, string> GetPhoneNumFromCab(IMsoContactCard card)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "getPhoneNumFromCAB");

            var tempPhoneDictionary = new Dictionary<string, string>();

            try
            {
                if (card.AddressType ==
                    MsoContactCardAddressType.msoContactCardAddressTypeOutlook)
                {
                    AddressEntry addressEntry =
                        card.Application.Session.GetAddressEntryFromID(card.Address);

                    SiAuto.Main.LogMessage(
                        "Outlook.AddressEntry: Name {0}  AddressEntryUserType {1} DisplayType {2} ",
                        addressEntry.Name, addressEntry.AddressEntryUserType,
                        addressEntry.DisplayType);

                    var contactItem = addressEntry.GetContact();

                    if (contactItem != null)
                    {
                        if (!string.IsNullOrEmpty(contactItem.AssistantTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("AssistantTelephoneNumber:{0}",
                                contactItem.AssistantTelephoneNumber);

                            tempPhoneDictionary.Add("AssistantTelephoneNumber",
                                contactItem.AssistantTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.CallbackTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("CallbackTelephoneNumber:{0}",
                                contactItem.CallbackTelephoneNumber);

                            tempPhoneDictionary.Add("CallbackTelephoneNumber", contactItem.CallbackTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.PrimaryTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("PrimaryTelephoneNumber:{0}",
                                contactItem.PrimaryTelephoneNumber);

                            tempPhoneDictionary.Add("PrimaryTelephoneNumber", contactItem.PrimaryTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.BusinessTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("BusinessTelephoneNumber:{0}",
                                contactItem.BusinessTelephoneNumber);

                            tempPhoneDictionary.Add("BusinessTelephoneNumber",
                                contactItem.BusinessTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.Business2TelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("Business2TelephoneNumber:{0}",
                                contactItem.Business2TelephoneNumber);

                            tempPhoneDictionary.Add("Business2TelephoneNumber",
                                contactItem.Business2TelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.CarTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("CarTelephoneNumber:{0}", contactItem.CarTelephoneNumber);

                            tempPhoneDictionary.Add("CarTelephoneNumber", contactItem.CarTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.CompanyMainTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("CompanyMainTelephoneNumber:{0}",
                                contactItem.CompanyMainTelephoneNumber);

                            tempPhoneDictionary.Add("CompanyMainTelephoneNumber",
                                contactItem.CompanyMainTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.HomeTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("HomeTelephoneNumber:{0}",
                                contactItem.HomeTelephoneNumber);

                            tempPhoneDictionary.Add("HomeTelephoneNumber", contactItem.HomeTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.Home2TelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("Home2TelephoneNumber:{0}",
                                contactItem.Home2TelephoneNumber);

                            tempPhoneDictionary.Add("Home2TelephoneNumber", contactItem.Home2TelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.ISDNNumber))
                        {
                            SiAuto.Main.LogMessage("ISDNNumber:{0}", contactItem.ISDNNumber);

                            tempPhoneDictionary.Add("ISDNNumber",
                                contactItem.ISDNNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.MobileTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("MobileTelephoneNumber:{0}",
                                contactItem.MobileTelephoneNumber);

                            tempPhoneDictionary.Add("MobileTelephoneNumber",
                                contactItem.MobileTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.OtherTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("OtherTelephoneNumber:{0}", contactItem.OtherTelephoneNumber);

                            tempPhoneDictionary.Add("OtherTelephoneNumber", contactItem.OtherTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.TTYTDDTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("TTYTDDTelephoneNumber:{0}",
                                contactItem.TTYTDDTelephoneNumber);

                            tempPhoneDictionary.Add("TTYTDDTelephoneNumber",
                                contactItem.TTYTDDTelephoneNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.TelexNumber))
                        {
                            SiAuto.Main.LogMessage("TelexNumber:{0}", contactItem.TelexNumber);

                            tempPhoneDictionary.Add("TelexNumber", contactItem.TelexNumber);
                        }

                        if (!string.IsNullOrEmpty(contactItem.RadioTelephoneNumber))
                        {
                            SiAuto.Main.LogMessage("RadioTelephoneNumber:{0}", contactItem.RadioTelephoneNumber);

                            tempPhoneDictionary.Add("RadioTelephoneNumber", contactItem.RadioTelephoneNumber);
                        }

                        return tempPhoneDictionary;
                    }
                    else
                        return tempPhoneDictionary;
                }

                return tempPhoneDictionary;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return null;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "getPhoneNumFromCAB");
            }
        }

        /// <summary>
        /// Reads seventeen phone properties from the card's Exchange user, each through its own
        /// getter, which returns an empty string on failure. Non-empty values are kept under the
        /// KeyPr* keys. A card that is not an Exchange user gives an empty dictionary; this method
        /// never returns null.
        /// </summary>
        private Dictionary<string, string> GetPhoneNumFromGal(IMsoContactCard card)
        {
            var exUser = GetOutlookExchangeUser(card);

            var tempPhoneDictionary = new Dictionary<string, string>();


            if (exUser != null)
            {
                //http://schemas.microsoft.com/exchange/weblisting/prCallbackTel

                string prCallBackTelWString = GetPrCallbackTelNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prCallBackTelWString))
                {
                    SiAuto.Main.LogMessage("PrCallbackTel:{0}", prCallBackTelWString);

                    tempPhoneDictionary.Add(KeyPrCallbackTel, prCallBackTelWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prBusinessTel 

                string prBusinesTelWString = GetPrBusinessTelNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prBusinesTelWString))
                {
                    SiAuto.Main.LogMessage("PrBusinessTel:{0}", prBusinesTelWString);

                    tempPhoneDictionary.Add(KeyPrBusinessTel, prBusinesTelWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prOfficeTel 

                string prOfficeTelWString = GetPrOfficeTelNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prOfficeTelWString))
                {
                    SiAuto.Main.LogMessage("PrOfficeTel:{0}", prOfficeTelWString);

                    tempPhoneDictionary.Add(KeyPrOfficeTel, prOfficeTelWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prHomeTel 

                string prHomeTelWString = GetPrHomeTelNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prHomeTelWString))
                {
                    SiAuto.Main.LogMessage("PrHomeTel:{0}", prHomeTelWString);

                    tempPhoneDictionary.Add(KeyPrHomeTel, prHomeTelWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prTelNumber 

                string prTelWString = GetPrTelNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prTelWString))
                {
                    SiAuto.Main.LogMessage("PrTelNumber:{0}", prTelWString);

                    tempPhoneDictionary.Add(KeyPrTelNumber, prTelWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prBusiness2 

                string prBusiness2WString = GetPrBusiness2NumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prBusiness2WString))
                {
                    SiAuto.Main.LogMessage("PrBusiness2:{0}", prBusiness2WString);

                    tempPhoneDictionary.Add(KeyPrBusiness2, prBusiness2WString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prOffice2 

                string prOffice2WString = GetPrOffice2NumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prOffice2WString))
                {
                    SiAuto.Main.LogMessage("PrOffice2:{0}", prOffice2WString);

                    tempPhoneDictionary.Add(KeyPrOffice2, prOffice2WString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prMobileNumber 

                string prMobileNumberWString = GetPrMobileNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prMobileNumberWString))
                {
                    SiAuto.Main.LogMessage("PrMobileNumber:{0}", prMobileNumberWString);

                    tempPhoneDictionary.Add(KeyPrMobileNumber, prMobileNumberWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prCellular 

                string prCellularWstring = GetPrCellularNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prCellularWstring))
                {
                    SiAuto.Main.LogMessage("PrCellular:{0}", prCellularWstring);

                    tempPhoneDictionary.Add(KeyPrCellular, prCellularWstring);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prRadio

                string prRadioWString = GetPrRadioNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prRadioWString))
                {
                    SiAuto.Main.LogMessage("PrRadio:{0}", prRadioWString);

                    tempPhoneDictionary.Add(KeyPrRadio, prRadioWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prOther 

                string prOtherWString = GetPrOtherNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prOtherWString))
                {
                    SiAuto.Main.LogMessage("PrOther:{0}", prOtherWString);

                    tempPhoneDictionary.Add(KeyPrOther, prOtherWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prPager 

                string prPagerWString = GetPrPagerNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prPagerWString))
                {
                    SiAuto.Main.LogMessage("PrPager:{0}", prPagerWString);

                    tempPhoneDictionary.Add(KeyPrPager, prPagerWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prBeeper 

                string prBeeperWString = GetPrBeeperNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prBeeperWString))
                {
                    SiAuto.Main.LogMessage("PrBeeper:{0}", prBeeperWString);

                    tempPhoneDictionary.Add(KeyPrBeeper, prBeeperWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prAssistant 

                string prAssistantWString = GetPrAssistantNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prAssistantWString))
                {
                    SiAuto.Main.LogMessage("PrAssistant:{0}", prAssistantWString);

                    tempPhoneDictionary.Add(KeyPrAssistant, prAssistantWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prHome2 

                string prHome2WString = GetPrHome2NumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prHome2WString))
                {
                    SiAuto.Main.LogMessage("PrHome2:{0}", prHome2WString);

                    tempPhoneDictionary.Add("PrHome2", prHome2WString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prTTYTDD 

                string prTtytddWString = GetPrTtytddNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prTtytddWString))
                {
                    SiAuto.Main.LogMessage("PrTTYTDD:{0}", prTtytddWString);

                    tempPhoneDictionary.Add(KeyPrTtytdd, prTtytddWString);
                }

                //http://schemas.microsoft.com/exchange/weblisting/prCompanyMain  

                string prCompanyMainWString = GetPrCompanyMainNumberWFromExchangeUser(exUser);

                if (!string.IsNullOrEmpty(prCompanyMainWString))
                {
                    SiAuto.Main.LogMessage("PrCompanyMain:{0}", prCompanyMainWString);

                    tempPhoneDictionary.Add(KeyPrCompanyMain, prCompanyMainWString);
                }
            }

            return tempPhoneDictionary;
        }

        /// <summary>
        /// Returns the Exchange user behind an Outlook contact card. It returns null when the card
        /// is not an Outlook address, when its entry is neither a local nor a remote Exchange user,
        /// or when GetExchangeUser gives nothing. exUser is only set on the line before it is
        /// returned, so the catch also returns null.
        /// </summary>
        private ExchangeUser GetOutlookExchangeUser(IMsoContactCard card)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetOutlookExchangeUser");

            ExchangeUser exUser = null;

            try
            {
                if (card.AddressType ==
                    MsoContactCardAddressType.msoContactCardAddressTypeOutlook)
                {
                    // For Outlook cards, card.Address holds an address entry id, which is why
                    // GetAddressEntryFromID can resolve it.
                    AddressEntry addressEntry =
                        Globals.ThisAddIn.Application.Session.GetAddressEntryFromID(card.Address);

                    if (addressEntry.AddressEntryUserType ==
                        OlAddressEntryUserType.olExchangeUserAddressEntry ||
                        addressEntry.AddressEntryUserType ==
                        OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                    {
                        exUser = addressEntry.GetExchangeUser();

                        if (exUser != null)
                        {
                            return exUser;
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)

            {
                SiAuto.Main.LogException(ex);

                return exUser;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetOutlookExchangeUser");
            }
        }


        /// <summary>
        /// Reads the callback number through the Exchange user's property accessor. Like every
        /// getter below, it returns an empty string for a null user or when GetProperty throws,
        /// which it does when the user has no value for the tag. That lets GetPhoneNumFromGal
        /// filter with IsNullOrEmpty.
        /// </summary>
        private string GetPrCallbackTelNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrCallbackTelNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    // GetProperty's result is converted to string at run time. A value of another
                    // type throws and ends in the catch with the empty string.
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyCallbackTelephoneNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrCallbackTelNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Business number for KeyPrBusinessTel, with the same empty-string result on a null user
        /// or a failed read.
        /// </summary>
        private string GetPrBusinessTelNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrBusinessTelNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyBusinessTelNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrBusinessTelNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Office number, stored by GetPhoneNumFromGal under KeyPrOfficeTel; empty on a null user
        /// or a failed read.
        /// </summary>
        private string GetPrOfficeTelNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrOfficeTelNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyOfficeTelNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrOfficeTelNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Home number for KeyPrHomeTel. A missing property is logged as an exception and yields an
        /// empty string.
        /// </summary>
        private string GetPrHomeTelNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrHomeTelNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyHomeTelNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrHomeTelNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// General telephone number for KeyPrTelNumber, with the same empty-on-failure result.
        /// </summary>
        private string GetPrTelNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrTelNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyTelNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrTelNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Second business number for KeyPrBusiness2, read through PropertyBusiness2NumberW.
        /// </summary>
        private string GetPrBusiness2NumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrBusiness2NumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyBusiness2NumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrBusiness2NumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Second office number for KeyPrOffice2, read through PropertyOffice2NumberW; empty on
        /// failure.
        /// </summary>
        private string GetPrOffice2NumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrOffice2NumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyOffice2NumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrOffice2NumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Mobile number for KeyPrMobileNumber, read through PropertyMobileNumberW.
        /// </summary>
        private string GetPrMobileNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrMobileNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyMobileNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrMobileNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Cellular number for KeyPrCellular, read through PropertyCellularNumberW.
        /// </summary>
        private string GetPrCellularNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrCellularNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyCellularNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrCellularNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Radio number for KeyPrRadio; empty when the user has none.
        /// </summary>
        private string GetPrRadioNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrRadioNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyRadioNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrRadioNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Other number for KeyPrOther; empty when the user has none.
        /// </summary>
        private string GetPrOtherNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrOtherNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyOtherNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrOtherNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Pager number for KeyPrPager; empty on a null user or a failed read.
        /// </summary>
        private string GetPrPagerNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrPagerNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyPagerNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrPagerNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Beeper number for KeyPrBeeper; empty on a null user or a failed read.
        /// </summary>
        private string GetPrBeeperNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrBeeperNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyBeeperNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrBeeperNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Assistant number for KeyPrAssistant; empty when the user has none.
        /// </summary>
        private string GetPrAssistantNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrAssistantNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyAssistantNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrAssistantNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Second home number, which GetPhoneNumFromGal stores under the literal key PrHome2.
        /// </summary>
        private string GetPrHome2NumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrHome2NumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyHome2NumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrHome2NumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// TTY/TDD number for KeyPrTtytdd; empty on failure.
        /// </summary>
        private string GetPrTtytddNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrTtytddNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyTtytddNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrTtytddNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Company main number for KeyPrCompanyMain, read through PropertyCompanyMainNumberW.
        /// </summary>
        private string GetPrCompanyMainNumberWFromExchangeUser(ExchangeUser exUser)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPrCompanyMainNumberWFromExchangeUser");

            string theNumber = string.Empty;

            try
            {
                if (exUser != null)
                {
                    theNumber = exUser.PropertyAccessor.GetProperty(PropertyCompanyMainNumberW);
                }

                return theNumber;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);

                return theNumber;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPrCompanyMainNumberWFromExchangeUser");
            }
        }

        /// <summary>
        /// Returns the text of the embedded resource whose manifest name equals resourceName,
        /// ignoring case. It returns null when no resource has that name and an empty string when
        /// reading fails. The linear scan over all manifest names is what makes the match
        /// case-insensitive, since GetManifestResourceStream itself matches names exactly.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "GetResourceText");

            try
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();

                string[] resourceNames = asm.GetManifestResourceNames();

                for (int i = 0; i < resourceNames.Length; ++i)
                {
                    if (string.Compare(resourceName, resourceNames[i],
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Disposing the reader also closes the resource stream. The first matching
                        // name returns, so of two names differing only in case, only the first
                        // listed is ever read.
                        using (var resourceReader =
                            new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                        {
                            if (resourceReader != null)
                            {
                                return resourceReader.ReadToEnd();
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return string.Empty;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "GetResourceText");
            }
        }

        /// <summary>
        /// Despite its name, this keeps only the characters IsDialableDigit accepts (digits, plus,
        /// star and hash) and drops everything else; +44 (0)20 123-4 becomes +440201234. Null or
        /// empty input returns an empty string.
        /// </summary>
        private string RemoveWhiteSpaceFromPhoneNumber(string sNumber)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "RemoveWhiteSpaceFromPhoneNumber");

            try
            {
                var retval = string.Empty;

                if (string.IsNullOrEmpty(sNumber))
                {
                    return retval;
                }

                int len = sNumber.Length;

                // Characters are tested one at a time as one-character strings, and the kept
                // characters stay in their original order.
                for (int i = 0; i < len; i++)
                {
                    var sTemp = sNumber.Substring(i, 1);

                    if (IsDialableDigit(sTemp))
                        retval += sTemp;
                }

                return retval;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "RemoveWhiteSpaceFromPhoneNumber");
            }
        }


        /// <summary>
        /// Returns true only for a one-character string that is a digit 0 to 9, +, * or #. Longer
        /// strings, letters, spaces and punctuation return false.
        /// </summary>
        private bool IsDialableDigit(string sTemp)
        {
            if (sTemp == "0")
                return true;
            if (sTemp == "1")
                return true;
            if (sTemp == "2")
                return true;
            if (sTemp == "3")
                return true;
            if (sTemp == "4")
                return true;
            if (sTemp == "5")
                return true;
            if (sTemp == "6")
                return true;
            if (sTemp == "7")
                return true;
            if (sTemp == "8")
                return true;
            if (sTemp == "9")
                return true;
            if (sTemp == "+")
                return true;
            if (sTemp == "*")
                return true;
            if (sTemp == "#")
                return true;
            else
                return false;
        }

        #endregion

        /// <summary>
        /// Repaints the ribbon when the presence state in _data changes, so Office asks the gallery
        /// icon and label callbacks again; other property names are ignored. The null check covers
        /// changes that arrive before Office has called Ribbon_Load.
        /// </summary>
        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentPresenceStatus":
                    if (MRibbon != null)
                    {
                        MRibbon.Invalidate();
                    }
                    break;
            }
        }

        /// <summary>
        /// Selects which resource manager GetResourceString reads; Other also switches to the
        /// add-in's explicit UI culture.
        /// </summary>
        private enum RibbonType
        {
            ContactCard,
            Explorer,
            Other,
        }

        /// <summary>
        /// Enables the sync button only when a ContactSyncer exists, no sync is running and the
        /// user is logged in. Office keeps the answer until the control or ribbon is invalidated,
        /// so the button's state only changes after such an invalidation.
        /// </summary>
        public bool GetSyncNowEnabled(IRibbonControl control)
        {
            if (Globals.ThisAddIn.ContactSyncer != null)
            {
                if (Globals.ThisAddIn.ContactSyncer.SyncInProgress || !Globals.ThisAddIn.Data.LoggedIn)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
