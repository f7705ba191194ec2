/*
 * Implements the master-detail data access interface for bullion sales by creating a new
 * BullionSale on the shared DataLib for each call and returning its result. Since each call gets
 * its own instance, the member ID and parameter fields a save sets in BullionSale do not carry
 * over to later calls.
 */
#region NAMESPACES
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

#endregion

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
	/// <summary>
    /// Provides methods to add/retrieve Master-Detail information 
    /// from the database in context with BullionSale
	/// </summary>
      public class BullionSaleMaster : IDEMasterDetailDAL
    {

        #region Private Variables
        /// <summary>
        /// The only state kept; each BullionSale created below receives this same DataLib.
        /// </summary>
        DataLib dataLib = null;
        #endregion Private Variables

        #region Constructors
        public BullionSaleMaster(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        #endregion Constructors

        public System.Data.DataSet GetDetailData(object primaryKey)
        {
            BullionSale bullionSale = null;
            try
            {
                bullionSale = new BullionSale(dataLib);
                return bullionSale.GetDetailData(primaryKey);

            }
            catch
            {
                throw;
            }
        }

        public System.Data.DataRow GetMasterRow(object primaryKey)
        {
            BullionSale bullionSale = null;
            try
            {
                bullionSale = new BullionSale(dataLib);
                return bullionSale.GetMasterRow(primaryKey);

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The same instance runs the whole save, so MembID, which SaveMasterDetail sets, is still
        /// present when the document step reads it.
        /// </summary>
        public bool SaveMasterDetail(System.Data.DataRow masterRow, System.Data.DataSet detailData)
        {
            BullionSale bullionSale = null;
            
            try
            {
                bullionSale = new BullionSale(dataLib);
                return bullionSale.SaveMasterDetail(masterRow, detailData);
            }

            catch
            {
                throw;
            }
        }
    }
}
