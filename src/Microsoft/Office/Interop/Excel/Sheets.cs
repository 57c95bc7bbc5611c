/*
 * Exposes a workbook's sheet collection as an enumerable COM interface whose only member fetches
 * one sheet by index.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208D7-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Sheets : IEnumerable
    {
        /// <summary>
        /// The index travels as a VARIANT and the sheet comes back untyped as an IDispatch object,
        /// so it must be cast before use.
        /// </summary>
        [DispId(170)]
        object this[[MarshalAs(UnmanagedType.Struct), In] object Index]
        {
            [DispId(170)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
