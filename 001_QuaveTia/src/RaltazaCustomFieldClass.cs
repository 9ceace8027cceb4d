/*
 * A creatable COM coclass whose instances pass every call to the unmanaged object named by the
 * Guid, including the Value property and the Put setters. The runtime creates that object when the
 * class is built with new. Event subscription goes through the _IRaltazaCustomFieldEvents_Event
 * interface. The ComSourceInterfaces string lists the event interfaces separated by nulls and ends
 * with a double null.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using RaltazaCOMAPI;
namespace QuaveTia
{
	/// <summary>
	/// COM coclass wrapper; every member is extern InternalCall, so calls go straight to the
	/// registered COM object and no managed logic runs here. Events are raised through
	/// _IRaltazaCustomFieldEvents.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("894270DD-F851-4813-8525-EA8C70805ADD")]
	[ComSourceInterfaces("QuaveTia._IRaltazaCustomFieldEvents\0\0")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[DefaultMember("Value")]
	[ComImport]
	public class RaltazaCustomFieldClass : IRaltazaCustomField, RaltazaCustomField, _IRaltazaCustomFieldEvents_Event
	{
		/// <summary>
		/// Getter of the default Value property, at DispId 0 and also named by DefaultMember. The
		/// returned VARIANT is unmarshaled into a boxed managed object, and an empty VARIANT
		/// becomes null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[SpecialName]
		public virtual extern object get_Value();

		/// <summary>
		/// Setter paired with get_Value on DispId 0. The value is passed by reference as a VARIANT
		/// but marked In only, so changes the callee makes are not copied back to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[SpecialName]
		public virtual extern void set_Value([In] [MarshalAs(UnmanagedType.Struct)] ref object pVal);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetToMax();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern void SetToMin();

		[DispId(15)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutWithoutVerification([In] [MarshalAs(UnmanagedType.Struct)] ref object pNewVal);

		/// <summary>
		/// Takes the field type and attribute enums. The Put members that follow, at DispIds 51 to
		/// 63, each set one property in a separate COM call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(50)]
		public virtual extern void Init([In] tagFieldTypeEnum Type, [In] tagFieldAttributeEnum Attribs);

		[DispId(51)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutName([MarshalAs(UnmanagedType.BStr)] [In] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(52)]
		public virtual extern void PutID([In] int pVal);

		[DispId(53)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutAttributes([In] tagFieldAttributeEnum pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(54)]
		public virtual extern void PutDescription([MarshalAs(UnmanagedType.BStr)] [In] string pVal);

		[DispId(55)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutType([In] tagFieldTypeEnum pVal);

		/// <summary>
		/// Size and precision are sent as 16-bit short values, so callers converting from int must
		/// stay within -32768 to 32767.
		/// </summary>
		[DispId(56)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutSize([In] short pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(57)]
		public virtual extern void PutPrecision([In] short pVal);

		[DispId(58)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutPresentationType([In] tagFieldPresentationTypeEnum pVal);

		[DispId(59)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutPresentationMask([MarshalAs(UnmanagedType.BStr)] [In] string pVal);

		/// <summary>
		/// The session crosses as a COM interface pointer rather than a VARIANT.
		/// </summary>
		[DispId(60)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutSession([MarshalAs(UnmanagedType.Interface)] [In] RaltazaSession pVal);

		/// <summary>
		/// PutMaxValue and PutMinValue pass their bounds as VARIANTs, so any boxed value or string
		/// can be supplied; which values are accepted is decided on the COM side.
		/// </summary>
		[DispId(61)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void PutMaxValue([MarshalAs(UnmanagedType.Struct)] [In] ref object pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(62)]
		public virtual extern void PutMinValue([MarshalAs(UnmanagedType.Struct)] [In] ref object pVal);

		[DispId(63)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void InitFromField([MarshalAs(UnmanagedType.Interface)] [In] IRaltazaField pVal);
	}
}
