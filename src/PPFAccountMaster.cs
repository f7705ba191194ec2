/*
 * Provides the master-detail interface for PPF accounts by creating a PPFAccount on the stored
 * DataLib for each call and forwarding to it. ValidateMasterDetail uses the row's AccountStatus to
 * pick which PPFAccount check to run.
 */
using System;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class PPFAccountMaster : IDEMasterDetailDAL
    {
        private DataLib dataLib = null;

        public PPFAccountMaster(DataLib dataLibrary)
        {
            this.dataLib = dataLibrary;
        }

        public DataRow GetMasterRow(Object primaryKey)
        {
            try
            {
                PPFAccount PPFAccount = new PPFAccount(this.dataLib);
                return (PPFAccount.GetMasterRow(primaryKey));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the others, these two calls have no catch, and exceptions propagate the same way.
        /// </summary>
        public bool DeleteMasterDetail(object primaryKey)
        {
            PPFAccount PPFAccount = new PPFAccount(this.dataLib);
            return (PPFAccount.DeleteMasterDetail(primaryKey));
        }

        public DataSet GetDetailData(Object primaryKey)
        {
            PPFAccount PPFAccount = new PPFAccount(this.dataLib);
            return (PPFAccount.GetDetailData(primaryKey));
        }

        public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
        {
            try
            {
                PPFAccount PPFAccount = new PPFAccount(this.dataLib);
                return (PPFAccount.SaveMasterDetail(masterRow, detailData));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// An AccountStatus of "0" asks whether the account exists, so true means it was found; any
        /// other status checks the account number, so true means no duplicate was reported. The
        /// value is compared as text, so a numeric 0 also matches.
        /// </summary>
        public bool ValidateMasterDetail(DataRow masterDetail)
        {
            try
            {
                PPFAccount PPFAccount = new PPFAccount(this.dataLib);
                if (masterDetail["AccountStatus"].ToString() == "0")
                {
                    return (PPFAccount.IsAccountPresent(masterDetail));
                }
                else
                {
                    return (PPFAccount.IsAccountNoDup(masterDetail));
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
