/*
 * Finds the current fiscal year and period by checking today's date against the period start and
 * end dates in every CSFSC row. It also reads the lowest and highest fiscal years from the same
 * table. Both lookups run once in the constructor over one connection made there, and the results
 * are then exposed through read-only properties. After both lookups, a period of 0 becomes 1 and a
 * year outside the min–max range becomes the max year. PeriodsCount and FiscalYears query the
 * table again on each call.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;


namespace OblaLor.Tools
{
    /// <summary>
    /// Data from Accpac's Fiscal Calendar Object
    /// </summary>
    [Obsolete("Use AccpacCOMAPI.AccpacFiscalCalendar")]
    public class AccpacFiscalCalendarMgr:Entity
    {
        #region Class Variables
        /// <summary>
        /// Created in each constructor and used by every query in the class.
        /// </summary>
        BrataVio.N49Connection m_conn;

        /// <summary>
        /// Both stay 0 when no period contains today; the constructor then corrects them.
        /// </summary>
        private int m_nCurrentYear = 0;
        private int m_nCurrentPeriod = 0;
        private int m_nMaxYear;
        private int m_nMinYear;

        #endregion

        #region Constructor

        public AccpacFiscalCalendarMgr()
        {
            m_conn = BrataVio.N49ConnectionFactory.Create(BrataVio.N49ConnectionType.AccpacConnection, null);

            //Gets the current year/ period
            GetFscYearPeriod();
            GetMinMaxYear();

            // These checks run only after both lookups, because the year check needs the min and
            // max. Example: if today is in no period, year and period are still 0; with years 2005
            // to 2010 the result is period 1 of 2010.
            if (m_nCurrentPeriod == 0) m_nCurrentPeriod = 1;

            if (m_nCurrentYear < m_nMinYear || m_nCurrentYear > m_nMaxYear)
                m_nCurrentYear = m_nMaxYear;

        }

        /// <summary>
        /// Runs the same steps as the parameterless constructor.
        /// </summary>
        public AccpacFiscalCalendarMgr(string strAccpacVersion)
        {
            m_conn = BrataVio.N49ConnectionFactory.Create(BrataVio.N49ConnectionType.AccpacConnection, null);

            //Gets the current year/ period
            GetFscYearPeriod();
            GetMinMaxYear();

            if (m_nCurrentPeriod == 0) m_nCurrentPeriod = 1;

            if (m_nCurrentYear < m_nMinYear || m_nCurrentYear > m_nMaxYear)
                m_nCurrentYear = m_nMaxYear;
            
        }

        #endregion

        #region Properties
        public int CurrentYear
        {
            get
            {
                return m_nCurrentYear;
            }
        }

        public int CurrentPeriod
        {
            get
            {
                return m_nCurrentPeriod;
            }
        }

        public int MaxYear
        {
            get
            {
                return m_nMaxYear;
            }
        }

        public int MinYear
        {
            get
            {
                return m_nMinYear;
            }
        }

        #endregion

        #region Class Methods

        public int PeriodsCount(int nYear)
        {
            int nCount = 0;

            // Reads the period count of the given year from the first row the query returns.
            string strQuery = "SELECT PERIODS FROM CSFSC WHERE FSCYEAR='" + nYear.ToString() + "'";

            IDataSet dsData = m_conn.OpenQuery(strQuery);
            nCount = Convert.ToInt32(dsData["PERIODS"]);

            return nCount;

        }

        /// <summary>
        /// Returns every FSCYEAR value in query order; the query has no ORDER BY, so the database
        /// decides the order.
        /// </summary>
        public object[] FiscalYears()
        {
            string strQuery = " SELECT FSCYEAR FROM CSFSC ";

            IDataSet dsData = m_conn.OpenQuery(strQuery);
            // The array is sized from RecordCount before the rows are read, so it has one slot per
            // row.
            object[] arrObj = new object[dsData.RecordCount];
            int nCount = 0;
            dsData.MoveFirst();
            while (!dsData.EOF())
            {
                arrObj[nCount++] = dsData["FSCYEAR"];
                dsData.MoveNext();
            }
            return arrObj;
         }
        
       #endregion
       #region Class Functions
        //Gets the current year and period from the database based on the current system time
        private void GetFscYearPeriod()
        {
            DateTime dtToday = DateTime.Today;

            string strQuery = " SELECT FSCYEAR,PERIODS,BGNDATE1,BGNDATE2,BGNDATE3,BGNDATE4,BGNDATE5,BGNDATE6,BGNDATE7,BGNDATE8," +
                        "        BGNDATE9,BGNDATE10,BGNDATE11,BGNDATE12,BGNDATE13," +
                        "        ENDDATE1,ENDDATE2,ENDDATE3,ENDDATE4,ENDDATE5,ENDDATE6,ENDDATE7,ENDDATE8," +
                        "        ENDDATE9,ENDDATE10,ENDDATE11,ENDDATE12,ENDDATE13 ";

            strQuery += " FROM CSFSC ";

            // One set of 13 slots is reused for every row; only the first PERIODS entries are
            // filled and compared, so values left from an earlier row are never checked.
            Period[] Periods = new Period[13];
            for (int i = 0; i < 13; i++)
			{
                Periods[i] = new Period();
			}

            IDataSet dsData = m_conn.OpenQuery(strQuery);

            dsData.MoveFirst();
            while (!dsData.EOF())
            {
                int count = Convert.ToInt32(dsData["PERIODS"]);
                for (int j = 0; j < count; j++)
                {
                    // Column index follows the select list: 0 is FSCYEAR, 1 is PERIODS, 2 to 14
                    // are BGNDATE1 to 13 and 15 to 27 are ENDDATE1 to 13. So period j=0 reads
                    // index 2 and 15.
                    Periods[j].dtStart = DateFormatter.AccpacDateToDateTime(dsData[j + 2].ToString());
                    Periods[j].dtEnd = DateFormatter.AccpacDateToDateTime(dsData[j + 2 + 13].ToString());
                }



                for (int m = 0; m < count; m++)
                {
                    // Both ends are inclusive. If today falls in more than one period, the last
                    // match across all rows wins, because nothing stops the loops early.
                    if (dtToday >= Periods[m].dtStart && dtToday <= Periods[m].dtEnd)
                    {
                        m_nCurrentYear = Convert.ToInt32(dsData["FSCYEAR"]);
                        m_nCurrentPeriod = m + 1;
                    }
                }

                dsData.MoveNext();
            }


        }

        private void GetMinMaxYear()
        {
            // A single-row aggregate; both fields are read from that one row.
            string strQuery = "SELECT MIN(FSCYEAR) AS MINYEAR, MAX(FSCYEAR) AS MAXYEAR FROM CSFSC";
            IDataSet dsData = m_conn.OpenQuery(strQuery);

            this.m_nMinYear = Convert.ToInt32(dsData["MINYEAR"]);
            this.m_nMaxYear = Convert.ToInt32(dsData["MAXYEAR"]);

        }

        #endregion
        #region Private Class
        private class Period
        {
            private DateTime m_dtStart;
            private DateTime m_dtEnd;

            public DateTime dtStart
            {
                get { return m_dtStart; }
                set { m_dtStart = value; }
            }

            public DateTime dtEnd
            {
                get { return m_dtEnd; }
                set { m_dtEnd = value; }
            }
        }

        #endregion


    }//end class
}//end namespace
