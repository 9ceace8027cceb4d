/*
 * A typed collection of ReportParam built over an ArrayList. Items keep insertion order and the
 * indexer reads by position. Enumeration goes through ReportParamCollectionEnumerator, which walks
 * the same indexer from zero up to Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace OblaLor.Reports
{
    public class ReportParamCollection : ICollection<ReportParam>
    {
        #region Members
        private ArrayList mList;

        #region ICollection<ReportParam>
        public ReportParamCollection()
        {
            mList = new ArrayList();
        }
        #endregion
        #endregion
      
        #region Properties
        #region Indexer
        public ReportParam this[ int iIndex ]  
        {
            // The cast holds because Add is the only way items get in, and it accepts only
            // ReportParam.
            get{return (ReportParam)mList[iIndex];}
        }
        #endregion
        #endregion
        #region ICollection<ReportParam>
        #region Methods
        public void Add(ReportParam item)
        {
            mList.Add(item);
        }
        public void Clear()
        {
            mList.Clear();
        }
        /// <summary>
        /// ReportParam does not override Equals, so a match means the same object, not an equal
        /// name and value.
        /// </summary>
        public bool Contains(ReportParam item)
        {
            return mList.Contains(item);
        }
        public void CopyTo(ReportParam[] array, int arrayIndex)
        {
            mList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return mList.Count; }
        }

        public bool IsReadOnly
        {
            get { return mList.IsReadOnly; }
        }

        public bool Remove(ReportParam item)
        {
            // Checked first because ArrayList.Remove returns nothing. Only the first matching
            // reference is removed, so duplicates need repeated calls.
            bool bContained = Contains(item);
            mList.Remove(item);
            return bContained;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<ReportParam> GetEnumerator()
        {
            return new ReportParamCollectionEnumerator(this);
        }
        #endregion
        #endregion
    }
}
