/*
 * A COM coclass whose members are all sent by DispId to the unmanaged object. Unlike
 * RaltazaCustomFieldClass it declares no event source interface and no FCanCreate flag. It shares
 * DispIds 0, 10, 11 and 15 with that class.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace QuaveTia
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3484F377-BE19-11D3-848C-00C04F0E1B46")]
	[DefaultMember("Value")]
	[ComImport]
	public class RaltazaDSFieldClass : IRaltazaDSField, RaltazaDSField
	{
		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[SpecialName]
		public virtual extern object get_Value();

		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		public virtual extern void set_Value([In] [MarshalAs(UnmanagedType.Struct)] ref object pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		public virtual extern void SetToMax();

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetToMin();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		public virtual extern void PutWithoutVerification([In] [MarshalAs(UnmanagedType.Struct)] ref object pNewVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(52)]
		public virtual extern void RefreshValue();

		/// <summary>
		/// FlushValue and PutUnconditional take a managed bool with no MarshalAs attribute, so it
		/// crosses to COM as a VARIANT_BOOL, the default for COM method parameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(54)]
		public virtual extern void FlushValue([In] bool Verify);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(55)]
		public virtual extern void PutUnconditional([In] [MarshalAs(UnmanagedType.Struct)] ref object Value, [In] bool Verify);
	}
}
