/*
 * Exposes Excel's workbook collection as an enumerable COM interface whose only member adds a new
 * workbook.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208DB-0000-0000-C000-000000000046"), DefaultMember("_Default"), TypeIdentifier]
    public interface Workbooks : IEnumerable
    {
        /// <summary>
        /// LCIDConversion(1) makes the marshaler insert the thread's locale ID as the second COM
        /// argument, after the optional Template.
        /// </summary>
        [DispId(181)]
        [LCIDConversion(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        Workbook Add([MarshalAs(UnmanagedType.Struct), Optional, In] object Template);
    }
}
