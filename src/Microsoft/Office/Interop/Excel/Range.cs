/*
 * Declares the part of Excel's cell-range COM interface this program calls: reading and writing
 * values, reaching the columns and font, resizing, and autofitting. Every member is dispatched
 * through IDispatch by its DispId. Columns and the Resize indexer return further Range objects, so
 * calls can chain from one range to the next before values or formatting are applied.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("00020846-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Range : IEnumerable
    {
        [DispId(237)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object AutoFit();
        /// <summary>
        /// Value appears as a get/set method pair sharing DispId 6, because the COM property takes
        /// an optional data-type argument that a plain C# property cannot carry.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Value([MarshalAs(UnmanagedType.Struct), In, Optional] object RangeValueDataType);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void set_Value([MarshalAs(UnmanagedType.Struct), In, Optional] object RangeValueDataType, [MarshalAs(UnmanagedType.Struct), In, Optional] object p1);

        [DispId(241)]
        Range Columns
        {
            [DispId(241)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// Gives the Font interface, through which the range's text can be made bold.
        /// </summary>
        [DispId(146)]
        Microsoft.Office.Interop.Excel.Font Font
        {
            [DispId(146)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// IndexerName exposes this indexer under the COM name Resize; both the row and column
        /// counts are optional VARIANTs.
        /// </summary>
        [DispId(256)]
        [IndexerName("Resize")]
        Range this[[MarshalAs(UnmanagedType.Struct), Optional, In] object RowSize, [MarshalAs(UnmanagedType.Struct), Optional, In] object ColumnSize]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(256)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            get;
        }
    }
}
