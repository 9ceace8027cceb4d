/*
 * Builds a SELECT statement from the parameters' column names, with optional DISTINCT, WHERE and
 * ORDER BY. Column names are quoted, and a lone "*" selects every column. The database type is
 * read from a new connection; for DB2, the table name is prefixed with the connection's Location.
 * DISTINCT is fixed at construction, while OrderBy and Ascending are set before GetQueryString is
 * called.
 */
using System;

using BrataVio;

namespace OblaLor.QueryBuilder
{
	public class SimpleSelectQuery : N49AbstractQuery
	{
		private bool m_bDistinct;
		private string m_strOrderByFieldName;
		/// <summary>
		/// Defaults to false, so an ORDER BY without Ascending set sorts DESC.
		/// </summary>
		private bool m_bOrderByAsc;

		public SimpleSelectQuery()
		{
			m_bDistinct = false;
		}

		public SimpleSelectQuery(bool bDistinct)
		{
			m_bDistinct = bDistinct;
		}

		public string OrderBy
		{
			get
			{
				return m_strOrderByFieldName;
			}
			set
			{
				m_strOrderByFieldName = value;
			}
		}

		public bool Ascending
		{
			get
			{
				return m_bOrderByAsc;
			}
			set
			{
				m_bOrderByAsc = value;
			}

		}

		public override string GetQueryString(string strTableName, DataParamList Params, WhereConditionList WhereConditions)
		{
			DatabaseType eDBType;
			

			N49Connection oConn = N49ConnectionFactory.Create(N49ConnectionType.AccpacConnection, null);
			eDBType = oConn.DBType;
			 
			
			if ( strTableName == string.Empty )
			{
				throw new Exception ("Table name cannot be blank.");
			}

			string strQuery = cSELECT;
			
			if ( m_bDistinct )
			{
				strQuery += cDISTINCT;
			}

			for ( int i = 0; i < Params.Count; i++ )
			{
				
				DataParam dataparam = Params[i];
				if ( i > 0 )
				{
					strQuery += ", ";
				}

				string strFieldName;
					strFieldName = dataparam.ColumnName;
					if(dataparam.ColumnName.Equals(string.Empty))
					{
						throw new Exception("Simple Select Statement: Column Name is blank");
					}
					// "*" is allowed only as the only column; with it, the select list is just " *
					// ".
					if(strFieldName == "*")
					{
						if (Params.Count > 1)
						{
							throw new Exception("Column Name is * but there are more than one columns");
						}
						strQuery += " * ";
					}
					else
					{
						strQuery += "\"";
						// Embedded double quotes are doubled, so a"b becomes "a""b".
						strQuery += strFieldName.Replace("\"", "\"\"");
						strQuery += "\"";
					}
			
				
			}

			strQuery += cFROM;
			// For DB2 the table is qualified, as Location.table.
			if (eDBType == DatabaseType.DB2)
			{
				strQuery += oConn.Location;
				strQuery += "." ;
			}			
			strQuery += strTableName;
			
			// A null or empty condition list adds no WHERE clause.
			if ( WhereConditions != null  && WhereConditions.Count > 0 )
			{
				WhereStatement whereStatement = new WhereStatement(WhereConditions);
				strQuery += whereStatement.ToString();
			}

			// A null OrderBy means no ordering; the field name is appended as given, without
			// quoting.
			if ( m_strOrderByFieldName != null )
			{
				strQuery = strQuery + cORDERBY + m_strOrderByFieldName;
				if ( m_bOrderByAsc )
				{
					strQuery += cASCENDING;
				}
				else
				{
					strQuery += cDESCENDING;
				}

			}
			return strQuery;
		}
	} // SimpleSelectQuery
}
