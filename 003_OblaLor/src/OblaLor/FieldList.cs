/*
 * Keeps Field objects in an ArrayList and looks them up by FieldName rather than by reference.
 * IndexOf and Contains are overridden so that passing a name string finds the matching field. The
 * string indexer builds on IndexOf. AdjustAuditInfo appends the four audit columns that are not
 * already present, reading their values from the N49Session instance.
 */
using System;
using System.Collections;

namespace OblaLor
{
	/// <summary>
	/// Summary description for FieldList.
	/// </summary>
	public class FieldList : ArrayList
	{
		public FieldList()
		{
		}

		/// <summary>
		/// Returns the position of the first field whose FieldName equals value.ToString(),
		/// comparing case-sensitively, or -1. Each item is cast to Field as the loop runs, so a
		/// non-Field element in the list throws.
		/// </summary>
		public override int IndexOf(object value)
		{
			bool bFound = false;
			int index = 0;
			foreach(Field oField in this)
			{
				if(oField.FieldName.Equals(value.ToString()))
				{
					bFound = true;
					break;
				}
				index += 1;
			}
			if(bFound == false)
				return -1;
			else return index;
			
		}

		/// <summary>
		/// Uses the same name comparison as IndexOf, so Contains("AUDTDATE") is true for any Field
		/// with that exact name.
		/// </summary>
		public override bool Contains(object item)
		{
			bool bFound = false;
			foreach(Field field in this)
			{
				if(field.FieldName.Equals(item.ToString()))
				{
					bFound = true;
					break;
				}
			}
			return bFound;
		}

		public new Field this[int index]
		{
			get
			{
				return (Field) base[index];
			}
			set
			{
				base[index] = value;
			}
		}

		/// <summary>
		/// The getter throws when no field has the name. The setter does not check: a missing name
		/// gives index -1, and ArrayList rejects that index.
		/// </summary>
		public Field this[string index]
		{
			get
			{
				int iIndex = this.IndexOf(index);
				if(iIndex < 0)
					throw new Exception("FieldList::[string] Could not locate field: " + index);
				return (Field) base[iIndex];
			}
			set
			{
				base[IndexOf(index)] = value;
			}
		}

		/// <summary>
		/// Only absent names are added, so audit fields the caller already set keep their values
		/// and calling this twice adds nothing the second time. All four are typed String.
		/// </summary>
		public void AdjustAuditInfo()
		{
			Field oField;
			//Adding audit info
			
			//Audit date
			if(!this.Contains("AUDTDATE"))
			{
				oField = new Field();	//Update Date
				oField.FieldType = TypeCode.String;
				oField.FieldName = "AUDTDATE";
				oField.FieldValue = OblaLor.Tools.DateFormatter.DateTimeToAccpacDate(N49Session.GetInstance().Session.SessionDate);	//Today's date yyyymmdd
				this.Add(oField); 
			}

			//Audit time
			if(!this.Contains("AUDTTIME"))
			{
				oField = new Field();	//Update Time
				oField.FieldType = TypeCode.String;
				oField.FieldName = "AUDTTIME";
				oField.FieldValue = OblaLor.Tools.DateFormatter.DateTimeToAccpacTime(N49Session.GetInstance().Session.SessionDate);	//Current time hhmmsshh
				this.Add(oField); 
			}

			//User
			if(!this.Contains("AUDTUSER"))
			{
				oField = new Field();	//User that is doing the update
				oField.FieldType = TypeCode.String;
				oField.FieldName = "AUDTUSER";
				oField.FieldValue = N49Session.GetInstance().Session.UserID;
				this.Add(oField); 
			}

			//Data Set
			if(!this.Contains("AUDTORG"))
			{
				oField = new Field();	//Company ID
				oField.FieldType = TypeCode.String;
				oField.FieldName = "AUDTORG";
				oField.FieldValue = N49Session.GetInstance().Session.CompanyID;
				this.Add(oField); 
			}
		}
	}
}
