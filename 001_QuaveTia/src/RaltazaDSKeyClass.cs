/*
 * A COM key object whose field values are read and written as one VARIANT through FieldValues. Its
 * contents can be enumerated with foreach.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace QuaveTia
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("273DE0D7-C772-11D3-8494-00C04F0E1B46")]
	[ComImport]
	public class RaltazaDSKeyClass : IRaltazaDSKey, RaltazaDSKey, IEnumerable
	{
		/// <summary>
		/// The getter and setter share DispId 3 and form one property. The setter passes its
		/// VARIANT by reference but In only.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern object get_FieldValues();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(3)]
		public virtual extern void set_FieldValues([In] [MarshalAs(UnmanagedType.Struct)] ref object pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public virtual extern IEnumerator GetEnumerator();
	}
}
