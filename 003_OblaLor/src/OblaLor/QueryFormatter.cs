/*
 * Prepares params for SQL text by doubling single quotes in string data and trimming trailing
 * whitespace. Each param is then marked Formatted so that FormatParams skips it next time.
 */
using System;

namespace OblaLor
{
    internal class QueryFormatter
    {
        #region Public Methods

        public static void FormatParams(ref OblaLor.QueryBuilder.DataParamList Params, ref OblaLor.QueryBuilder.WhereConditionList WhereConds)
        {
            for (int iParamIter = 0; iParamIter < Params.Count; iParamIter++)
            {
                if (!Params[iParamIter].Formatted)
                {
                    Params[iParamIter] = FormatParam(Params[iParamIter]);
                }
            }
            for (int iCondIter = 0; iCondIter < WhereConds.Count; iCondIter++)
            {
                // A condition with a null DataParameter throws NullReferenceException here.
                if (!WhereConds[iCondIter].DataParameter.Formatted)
                {
                    WhereConds[iCondIter].DataParameter = FormatParam(WhereConds[iCondIter].DataParameter);
                }
            }
        }

        public static DataParam FormatParam(DataParam dataParam)
        {
            // Non-string data such as numbers or dates is left unchanged but is still marked
            // formatted.
            if (dataParam.ColumnData is string)
            {
                dataParam.ColumnData = dataParam.ColumnData.ToString().Replace("'", "''").TrimEnd();
            }

            dataParam.Formatted = true;
            return dataParam;
        }
        #endregion
    }
}
