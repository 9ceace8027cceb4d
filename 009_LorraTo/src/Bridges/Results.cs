using System.Collections;

namespace LorraTo.Bridges
{
    /// <summary>
    /// A wrapper for a collection of results.
    /// </summary>
    internal class Results
    {
        /// <summary>
        /// Holds boxed Result values; the indexer casts them back.
        /// </summary>
        private ArrayList mResults;

        /// <summary>
        /// Gets the total count of results.
        /// </summary>
        public int Count { get { return mResults.Count; } }

        /// <summary>
        /// Gets the result at a given index.
        /// </summary>
        /// <param name="index">The index of the result.</param>
        public Result this[int index]
        {
            get 
            {
                return (Result)mResults[index];
            }
        }

        /// <summary>
        /// Initializes a new instance of the Results class.
        /// </summary>
        public Results()
        {
            mResults = new ArrayList();
        }

        /// <summary>
        /// Adds a result to the collection.
        /// </summary>
        /// <param name="strFieldName">The name of the field.</param>
        /// <param name="strValue">The value for the field.</param>
        public void AddResult(string strFieldName, string strValue)
        {
            // Result is a struct, so this local is usable only once both fields are set. A new
            // field in Result would have to be assigned here too.
            Result newResult;
            newResult.Field = strFieldName;
            newResult.Value = strValue;

            mResults.Add(newResult);
        }
    }
}
