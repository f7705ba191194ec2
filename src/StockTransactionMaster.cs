/*
 * Implements IDEMasterDetailDAL by forwarding each master and detail operation to a
 * StockTransaction. Every method builds a new StockTransaction on the stored DataLib and returns
 * its result unchanged, so validation, saving and deletion rules all live in that class. Each
 * catch only rethrows, so exceptions reach the caller as StockTransaction raised them.
 */
using System.Data;

using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF.Common;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMaster;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class StockTransactionMaster : IDEMasterDetailDAL
    {
        /// <summary>
        /// Kept so every method can create its own StockTransaction on the same data library.
        /// </summary>
        private DataLib dataLib = null;

        public StockTransactionMaster(Bralerio.Shared.DataAccess.DataLib dataLibrary)
        {
            StockTransaction stockTransaction = null;
            dataLib = dataLibrary;
            if ( stockTransaction == null )
            {
                stockTransaction = new StockTransaction(dataLibrary);
            }
        }

        #region IDEMasterDetailDAL Members

        /// <summary>
        /// Returns the master row that StockTransaction finds for the given key.
        /// </summary>
        public System.Data.DataRow GetMasterRow(object primaryKey)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.GetMasterRow(primaryKey);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Hands the row to StockTransaction and returns its success flag as is.
        /// </summary>
        public bool SaveMaster(System.Data.DataRow masterRow)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.SaveMaster(masterRow);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes only the master record, through StockTransaction.DeleteMaster.
        /// </summary>
        public bool DeleteMaster(object primaryKey)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.DeleteMaster(primaryKey);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Validation is done entirely by StockTransaction; no extra check is added here.
        /// </summary>
        public bool ValidateMaster(System.Data.DataRow masterRow)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.ValidateMaster(masterRow);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the master together with its details, through
        /// StockTransaction.DeleteMasterDetail.
        /// </summary>
        public bool DeleteMasterDetail(object primaryKey)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.DeleteMasterDetail(primaryKey);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the detail dataset for the given master key.
        /// </summary>
        public System.Data.DataSet GetDetailData(object primaryKey)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.GetDetailData(primaryKey);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The master row and the detail set are passed together in a single call, so both are
        /// saved by one StockTransaction.SaveMasterDetail call.
        /// </summary>
        public bool SaveMasterDetail(System.Data.DataRow masterRow, System.Data.DataSet detailData)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.SaveMasterDetail(masterRow, detailData);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Validates the given row through StockTransaction.ValidateMasterDetail.
        /// </summary>
        public bool ValidateMasterDetail(System.Data.DataRow masterDetail)
        {
            StockTransaction stockTransaction = null;
            try
            {
                stockTransaction = new StockTransaction(dataLib);
                return stockTransaction.ValidateMasterDetail(masterDetail);
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
