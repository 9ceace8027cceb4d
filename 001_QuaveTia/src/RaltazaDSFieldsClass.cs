/*
 * A COM collection of RaltazaDSField objects. Items can be read by VARIANT key, by integer
 * position or by integer ID, and enumerated with foreach. The whole collection can be refreshed or
 * flushed as a batch, optionally limited by a set of field IDs.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace QuaveTia
{
	[Guid("9965BE97-BF98-11D3-848E-00C04F0E1B46")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	public class RaltazaDSFieldsClass : IRaltazaDSFields, RaltazaDSFields, IEnumerable
	{
		/// <summary>
		/// The index is a VARIANT, so it can carry a number or a string; which kinds are accepted
		/// is decided on the COM side.
		/// </summary>
		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern RaltazaDSField get_Item([In] [MarshalAs(UnmanagedType.Struct)] ref object pIndex);

		/// <summary>
		/// DispId -4 is the standard new-enum member. The custom marshaler wraps the returned
		/// IEnumVARIANT as an IEnumerator, which lets IEnumerable and foreach work.
		/// </summary>
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		public virtual extern IEnumerator GetEnumerator();

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern RaltazaDSField get_FieldByIndex([In] int Index);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern RaltazaDSField get_FieldByID([In] int ID);

		/// <summary>
		/// FieldIDs is optional. When it is left out, Type.Missing is passed, which marshals as a
		/// VT_ERROR VARIANT holding DISP_E_PARAMNOTFOUND, the usual COM signal for a missing
		/// argument.
		/// </summary>
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void RefreshValues([Optional] [In] [MarshalAs(UnmanagedType.Struct)] ref object FieldIDs);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern void FlushValues([In] bool Verify, [Optional] [In] [MarshalAs(UnmanagedType.Struct)] ref object FieldIDs);
	}
}
