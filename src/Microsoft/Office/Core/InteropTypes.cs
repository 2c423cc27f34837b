/*
 * Declares COM interop views of the Office ribbon, language-settings and contact-card interfaces,
 * plus the enums their members return or take. Each interface is ComImport with a fixed Guid, so
 * the runtime binds it by that interface id to an object Office supplies rather than to a managed
 * class. Each member is an InternalCall stub that the runtime routes through COM. Strings are
 * marshalled as BSTR and object results as IDispatch. Enum members are the integers that cross the
 * COM boundary, so renumbering one changes what the other side receives.
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Security;


    /// <summary>
    /// Interop declaration: only these members are declared, and each one's DispId has to match
    /// the Office type library for late-bound calls.
    /// </summary>
    [Guid("000C0395-0000-0000-C000-000000000046")]
    [ComImport]
    public interface IRibbonControl
    {
        [DispId(1)]
        string Id { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)]
        dynamic Context { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(3)]
        string Tag { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)][return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [Guid("000C03A7-0000-0000-C000-000000000046")]
    [ComImport]
    public interface IRibbonUI
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void Invalidate();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void InvalidateControl([In, MarshalAs(UnmanagedType.BStr)] string ControlID);
    }

    [ComImport]
    [Guid("000C0396-0000-0000-C000-000000000046")]
    public interface IRibbonExtensibility
    {
        /// <summary>
        /// Office passes the ribbon id as a BSTR and reads the returned BSTR as the ribbon markup
        /// to load for that id.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCustomUI([In, MarshalAs(UnmanagedType.BStr)] string RibbonID);
    }

    /// <summary>
    /// Because this interface extends _IMsoDispObj and is ComImport, its declared member order
    /// follows the base members and fixes their call slots, so members must not be reordered.
    /// </summary>
    [ComImport]
    [Guid("000C03F0-0000-0000-C000-000000000046")]
    public interface IMsoContactCard : _IMsoDispObj
    {
        [DispId(1610743808)]
        dynamic Application { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743808)][return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(1)]
        string Address { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(2)]
        MsoContactCardAddressType AddressType { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
    }

    [Guid("000C0353-0000-0000-C000-000000000046")]
    [ComImport]
    public interface LanguageSettings : _IMsoDispObj
    {
        /// <summary>
        /// IndexerName gives the indexer the metadata name LanguageID, while C# callers still write
        /// settings[id] with an MsoAppLanguageID and get an int back.
        /// </summary>
        [DispId(1)]
        [IndexerName("LanguageID")]
        int this[[In] MsoAppLanguageID Id] { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
    }

    public enum RibbonControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1
    }



    public enum MsoAppLanguageID
    {
        msoLanguageIDInstall = 1,
        msoLanguageIDUI = 2,
        msoLanguageIDHelp = 3,
        msoLanguageIDExeMode = 4,
        msoLanguageIDUIPrevious = 5
    }
    
    [Guid("EC67AF3B-F2DF-4A52-9B85-E06A7FF28DB7")]

    public enum MsoContactCardAddressType
    {
        msoContactCardAddressTypeUnknown = 0,
        msoContactCardAddressTypeOutlook = 1,
        msoContactCardAddressTypeSMTP = 2,
        msoContactCardAddressTypeIM = 3,
    }

}
