/*
 * A creatable and aggregatable COM locator. Its three methods each take the caller as an IUnknown
 * and return data source objects built on the COM side.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace QuaveTia
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("5F7FA9A5-AD93-11D3-8ED1-000094847112")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FAggregatable)]
	[ComImport]
	public class RaltazaDSLocatorClass : IRaltazaDSLocator, RaltazaDSLocator
	{
		/// <summary>
		/// These methods are flagged nonbrowsable, so type-library browsers hide them, but they
		/// stay callable. pCaller is marshaled as a raw IUnknown pointer.
		/// </summary>
		[TypeLibFunc(TypeLibFuncFlags.FNonBrowsable)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern RaltazaDataSources GetDataSources([In] [MarshalAs(UnmanagedType.IUnknown)] object pCaller);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		[TypeLibFunc(TypeLibFuncFlags.FNonBrowsable)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern RaltazaDataSources GetDataSourcesExceptMe([In] [MarshalAs(UnmanagedType.IUnknown)] object pCaller);

		/// <summary>
		/// The name is sent as a BSTR, and a null string becomes a null BSTR.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[TypeLibFunc(TypeLibFuncFlags.FNonBrowsable)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern RaltazaDataSource GetDataSourceByName([In] [MarshalAs(UnmanagedType.IUnknown)] object pCaller, [In] [MarshalAs(UnmanagedType.BStr)] string bstrName);
	}
}
