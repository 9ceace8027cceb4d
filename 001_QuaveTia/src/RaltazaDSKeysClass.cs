/*
 * A COM collection of RaltazaDSKey objects, read by integer position or enumerated with foreach
 * through the DispId -4 custom marshaler.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace QuaveTia
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("273DE0D9-C772-11D3-8494-00C04F0E1B46")]
	[DefaultMember("Item")]
	[ComImport]
	public class RaltazaDSKeysClass : IRaltazaDSKeys, RaltazaDSKeys, IEnumerable
	{
		/// <summary>
		/// Item is a plain method, not an indexer. DefaultMember and DispId 0 make it the default
		/// member, so late-bound callers can index the object directly.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		public virtual extern RaltazaDSKey Item([In] int Index);

		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern IEnumerator GetEnumerator();
	}
}
