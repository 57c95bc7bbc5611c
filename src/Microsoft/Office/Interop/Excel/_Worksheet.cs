/*
 * Exposes an Excel worksheet's Range lookup, giving a Range for a cell or a block of cells.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208D8-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Worksheet
    {
        /// <summary>
        /// IndexerName gives this indexer the COM name Range; Cell1 names a cell or area, and the
        /// optional Cell2 widens it to the rectangle both span.
        /// </summary>
        [DispId(197)]
        [IndexerName("Range")]
        Range this[[MarshalAs(UnmanagedType.Struct), In] object Cell1, [MarshalAs(UnmanagedType.Struct), Optional, In] object Cell2]
        {
            [DispId(197)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
