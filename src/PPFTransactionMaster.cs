/*
 * Exposes PPF transaction data access through the master-detail and INLDAL interfaces. For each
 * supported call it creates a new PPFTransaction on the same DataLib and returns that object's
 * result unchanged. The remaining interface members throw NotSupportedException as soon as they
 * are called.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Holds no state beyond the DataLib, so each call is independent of the calls before it.
    /// </summary>
    public class PPFTransactionMaster : IDAL.VMGold.IDEMasterDetailDAL, IDAL.VMGold.WM.INLDAL
    {
        #region *** Public Routines ***

        /// <summary>
        /// Passed to every PPFTransaction created here, so all calls share one data library.
        /// </summary>
        private DataLib dataLib = null;
        public PPFTransactionMaster(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        public bool DeleteMaster(object primaryKey)
        {
            throw new NotSupportedException();
        }

        public DataTable GetMasterKeyData(string sortColumn)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Get PPF account details based on membID or PPF ID.
        /// </summary>
        public DataRow GetMasterRow(object primaryKey)
        {
            // The key must be the Shared.DBParameters that PPFTransaction.GetMasterRow casts it
            // to: its MembID item selects a lookup by member, and its PPFTranID item a lookup by
            // transaction.
            try
            {
                PPFTransaction ppfTrans = new PPFTransaction(dataLib);
                return ppfTrans.GetMasterRow(primaryKey);
            }
            catch
            {
                throw;
            }
        }


        public bool SaveMaster(DataRow masterRow)
        {
            throw new NotSupportedException();
        }

        public bool ValidateMaster(DataRow masterRow)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IDEMasterDetailDAL Members

        public DataSet GetDetailsData(Shared.Report.ProcessParameters parameters)
        {
            PPFTransaction ppfTrans = null;
            try
            {
                ppfTrans = new PPFTransaction(dataLib);

                return ppfTrans.GetDetailsData(parameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false, without deleting anything, when removing the transaction would make a
        /// running balance negative.
        /// </summary>
        public bool DeleteMasterDetail(object primaryKey)
        {
            try
            {
                PPFTransaction ppfTrans = new PPFTransaction(dataLib);
                return ppfTrans.DeleteMasterDetail(primaryKey);
            }
            catch
            {
                throw;
            }
        }

        public DataSet GetDetailData(object primaryKey)
        {
            try
            {
                PPFTransaction ppfTrans = new PPFTransaction(dataLib);
                return ppfTrans.GetDetailData(primaryKey);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// When the transaction is new, the caller's master row receives its new id.
        /// </summary>
        public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
        {
            try
            {
                PPFTransaction ppfTrans = new PPFTransaction(dataLib);
                return ppfTrans.SaveMasterDetail(masterRow, detailData);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The row's RowStatus, PPFTranID and tranType decide how the transaction enters the
        /// balance replay.
        /// </summary>
        public bool ValidateMasterDetail(DataRow masterDetail)
        {
            try
            {
                PPFTransaction ppfTrans = new PPFTransaction(dataLib);
                return ppfTrans.ValidateMasterDetail(masterDetail);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region IDEMasterDetailDAL Members


        public DataTable GetPortfolioData(Shared.Report.ProcessParameters parameters)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region INLDAL Members


        public bool CheckDuplicate(int inveID, string refeNumb)
        {
            throw new NotSupportedException();
        }

        #endregion
       
    }
}
