/*
 * Turns a form type into its integer id, passes it as @FormType to spLookUpTableSummaryView and
 * returns the first table of the result.
 */
using System;
using System.Data;
using Bralerio.Shared.VMGold.WM;
using Bralerio.Shared.VMGold;
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    internal partial class WMLookUp
    {
        #region NonBatch
        /// <summary>
        /// Reads the table summary view settings of one form from the system database.
        /// </summary>
        internal DataTable GetLookUp(TableSummaryViewFormType lookUpType)
        {
            IDbDataParameter[] parameterArr = null;
            string stroutput = string.Empty;

            try
            {
                parameterArr = new IDbDataParameter[1];
                parameterArr[0] = dataLibrary.CreateParameter("@FormType", DbType.Int32, Convert.ToInt32(lookUpType));
                // The procedure is qualified with SysDBName, VMGoldSys, not with the database in
                // use as the application and common names are.
                stroutput = DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".spLookUpTableSummaryView";
                // Tables[0] throws when the procedure returns no result set.
                return dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
            }
            catch (SqlException Ex)
            {
                throw Ex;
            }
            catch { throw; }
        }
        #endregion
    }
}
