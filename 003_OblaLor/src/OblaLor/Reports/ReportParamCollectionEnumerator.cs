/*
 * Walks a ReportParamCollection by position. MoveNext advances an index that starts at -1 and
 * reports whether it is still below Count. Current reads the collection's indexer at that index on
 * each access.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace OblaLor.Reports
{
    public class ReportParamCollectionEnumerator : IEnumerator<ReportParam>
    {
        #region Members
        private ReportParamCollection mCollection;
        private int iPosition = -1;         
        #endregion


        #region Constructor
        public ReportParamCollectionEnumerator(ReportParamCollection col)
        {
            mCollection = col;
        }
        #endregion

        #region IEnumerator<ReportParam> Members
        public ReportParam Current
        {
            get
            {
                // Valid only after MoveNext has returned true; at -1 or at Count the underlying
                // ArrayList indexer throws.
                return mCollection[iPosition];
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return mCollection[iPosition];
            }
        }
        #region Movement
        public bool MoveNext()
        {
            iPosition++;
            if (iPosition < mCollection.Count)
            {
                return true;
            }
            else return false;
        }

        public void Reset()
        {
            iPosition = -1;
        }

        #endregion
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
