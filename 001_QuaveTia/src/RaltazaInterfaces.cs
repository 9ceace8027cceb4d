using RaltazaCOMAPI;
namespace QuaveTia
{
	/// <summary>
	/// The COM interfaces that the Raltaza*Class coclass wrappers implement; each declares the
	/// members its class implements, and the coclass interfaces add nothing of their own.
	/// </summary>
	public interface IRaltazaCustomField
	{
		object get_Value();
		void set_Value(ref object pVal);
		void SetToMax();
		void SetToMin();
		void PutWithoutVerification(ref object pNewVal);
		void Init(tagFieldTypeEnum Type, tagFieldAttributeEnum Attribs);
		void PutName(string pVal);
		void PutID(int pVal);
		void PutAttributes(tagFieldAttributeEnum pVal);
		void PutDescription(string pVal);
		void PutType(tagFieldTypeEnum pVal);
		void PutSize(short pVal);
		void PutPrecision(short pVal);
		void PutPresentationType(tagFieldPresentationTypeEnum pVal);
		void PutPresentationMask(string pVal);
		void PutSession(RaltazaSession pVal);
		void PutMaxValue(ref object pVal);
		void PutMinValue(ref object pVal);
		void InitFromField(IRaltazaField pVal);
	}

	/// <summary>
	/// Event source of a custom field; the class raises no events through .NET, so none are declared.
	/// </summary>
	public interface _IRaltazaCustomFieldEvents_Event
	{
	}

	public interface RaltazaCustomField : IRaltazaCustomField, _IRaltazaCustomFieldEvents_Event
	{
	}

	public interface IRaltazaDSField
	{
		object get_Value();
		void set_Value(ref object pVal);
		void SetToMax();
		void SetToMin();
		void PutWithoutVerification(ref object pNewVal);
		void RefreshValue();
		void FlushValue(bool Verify);
		void PutUnconditional(ref object Value, bool Verify);
	}

	public interface RaltazaDSField : IRaltazaDSField
	{
	}

	public interface IRaltazaDSFields
	{
		RaltazaDSField get_Item(ref object pIndex);
		RaltazaDSField get_FieldByIndex(int Index);
		RaltazaDSField get_FieldByID(int ID);
		void RefreshValues(ref object FieldIDs);
		void FlushValues(bool Verify, ref object FieldIDs);
	}

	public interface RaltazaDSFields : IRaltazaDSFields
	{
	}

	public interface IRaltazaDSKey
	{
		object get_FieldValues();
		void set_FieldValues(ref object pVal);
	}

	public interface RaltazaDSKey : IRaltazaDSKey
	{
	}

	public interface IRaltazaDSKeys
	{
		RaltazaDSKey Item(int Index);
	}

	public interface RaltazaDSKeys : IRaltazaDSKeys
	{
	}

	public interface IRaltazaDSLocator
	{
		RaltazaDataSources GetDataSources(object pCaller);
		RaltazaDataSources GetDataSourcesExceptMe(object pCaller);
		RaltazaDataSource GetDataSourceByName(object pCaller, string bstrName);
	}

	public interface RaltazaDSLocator : IRaltazaDSLocator
	{
	}

	/// <summary>
	/// A data source that a locator finds by name (an OCX's UIDSControls hands these out too).
	/// </summary>
	public interface RaltazaDataSource
	{
	}

	public interface RaltazaDataSources
	{
	}
}
