/*
 * Declares the late-bound Excel interface that exposes the Workbooks collection and the Visible
 * flag. The accessors have no bodies and are marked runtime-implemented, so the CLR forwards each
 * call to Excel through IDispatch by its DispId.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Application carries this same Guid, so both name one COM interface.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208D5-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Application
    {
        [DispId(572)]
        Workbooks Workbooks
        {
            [DispId(572)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Excel starts hidden; setting this true shows it to the user.
        /// </summary>
        [DispId(558)]
        bool Visible
        {
            [DispId(558)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(558)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
    }
}
