using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace stdole
{
    /// <summary>
    /// TypeIdentifier matches this local type to the stdole interface by Guid, so the Guid must not
    /// change.
    /// </summary>
    [ComImport]
    [DefaultMember("Handle")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
    [TypeIdentifier]
    public interface IPictureDisp
    {
        [DispId(0x00000000)]
        int Handle
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000000)]
            get;
        }
    }
}
