using System;
using System.Data;
using System.IO;

namespace OblaLor.Tools
{
	[Obsolete]
	public class TextToDataSet
	{
		public TextToDataSet()
		{			
		}
		
		/// <summary>
		/// Converts a single-lined header text file into a single-tabled <c>DataSet</c>.
		/// 
		/// <remarks>
		/// This is obsolete.  Use the _DIFXmlHelper and _XmlToDataSetConverter
		/// classes instead.
		/// </remarks>
		/// </summary>
		/// <param name="File">full path of the text file to convert</param>
		/// <param name="TableName">the name of the table</param>
		/// <param name="delimiter">the delimiter string to split later</param>
		/// <returns>the new converted <c>DataSet</c></returns>
		public static DataSet Convert(String File, String TableName, String delimiter)
		{
			DataSet ds = new DataSet();
			// The reader is never disposed, so the file stays open until finalization.
			StreamReader sr = new StreamReader(File);

			// get the first line of the txt file
			String[] Columns = sr.ReadLine().Split(delimiter.ToCharArray());
			ds.Tables.Add(TableName);

			// Avoid duplicated column names, such as '#' and blank space column
			foreach(String column in Columns)
			{
				bool fDone = false;
				String strColumn2 = "";
				int i = 0;
				while(!fDone)
				{
					// remove invalid characters
					{
						string temp = column + strColumn2;
						// Each name is stripped of #, ' and & before the duplicate check. For
						// example, "#" becomes the empty name, and a second empty column becomes
						// "_1", then "_2".
						temp = temp.Replace("#", "");
						temp = temp.Replace("'", "");
						temp = temp.Replace("&", "");

						if (! ds.Tables[TableName].Columns.Contains(temp))
						{
							ds.Tables[TableName].Columns.Add(temp);
							fDone = true;
						}
						else
						{
							i++;
							strColumn2 = "_" + i.ToString();
						}
					}
				}
			}

			string strOrg = sr.ReadToEnd();			

			// Gets remaining lines and split into rows
			string[] lines = strOrg.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

			// put the rows in
			foreach(String aLine in lines)
			{
				String[] TempLine = aLine.Split(delimiter.ToCharArray());
				// A line with more fields than columns throws. A line with fewer fields leaves the
				// remaining columns null.
				ds.Tables[TableName].Rows.Add(TempLine);
			}

			return ds;
		}
	}
}
