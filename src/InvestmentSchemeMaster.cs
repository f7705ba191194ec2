/*
 * Exposes investment scheme data behind the IDEMasterDetailDAL and INLDAL interfaces. Saving,
 * reading and deleting are passed on to a new InvestmentScheme built from the stored DataLib on
 * each call, and its results and exceptions come back unchanged. Validation, duplicate checks, key
 * lists and the inquiry members are not offered and throw NotSupportedException.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Bralerio.Shared.Common;
using Bralerio.Shared.ExceptionManagement;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.Encryption;
using Bralerio.Shared.VMGold.WM.CommonData;
using Bralerio.Shared.VMGold.WM.CommonLibrary;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.DBLogFile;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMaster;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.VMGold.MF.MFCommon;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class InvestmentSchemeMaster : IDEMasterDetailDAL, INLDAL
    {
        private DataLib dataLib = null;

        /// <summary>
        /// Later calls use only the stored DataLib; each one builds its own InvestmentScheme.
        /// </summary>
        public InvestmentSchemeMaster(DataLib dataLibrary)
        {
            InvestmentScheme investmentScheme = null;
            dataLib = dataLibrary;
            if (investmentScheme == null)
            {
                investmentScheme = new InvestmentScheme(dataLibrary);
            }
        }

        public bool DeleteMasterDetail(object primaryKey)
        {
            InvestmentScheme investmentScheme = null;
            try
            {
                // A fresh instance per call means the parameter array it keeps is never shared
                // between calls.
                investmentScheme = new InvestmentScheme(dataLib);
                return investmentScheme.DeleteMasterDetail(primaryKey);
            }
            catch
            {
                throw;
            }
        }

        public bool CheckDuplicate(int inveID, string refeNumb)
        {
            // Callers going through the interfaces must not rely on this or the other members that
            // throw NotSupportedException.
            throw new NotSupportedException();
        }

        public DataTable GetMasterKeyData(string sortColumn)
        {
            throw new NotSupportedException();
        }

        public bool SaveMasterDetail(DataRow masterRow, DataSet ds)
        {
            InvestmentScheme investmentScheme = null;
            try
            {
                investmentScheme = new InvestmentScheme(dataLib);
                return investmentScheme.SaveMasterDetail(masterRow, ds);
            }
            catch
            {
                throw;
            }
        }

        public bool ValidateMasterDetail(DataRow masterDetail)
        {
            throw new NotSupportedException();
        }

        #region Inquiry
        /// <summary>
        /// The inquiry members below are not offered for schemes; each throws
        /// NotSupportedException.
        /// </summary>
        public DataTable GetPortfolioData(ProcessParameters parameters)
        {
            throw new NotSupportedException();
        }

        public DataSet GetDetailsData(ProcessParameters parameters)
        {
            throw new NotSupportedException();
        }

        public DataSet GetDetailData(object primaryKey)
        {
            throw new NotSupportedException();
        }

        #endregion

        public DataRow GetMasterRow(object primaryKey)
        {
            InvestmentScheme investmentScheme = null;
            try
            {
                investmentScheme = new InvestmentScheme(dataLib);
                // Returns the found row or a blank detached row, and passes the key on unchanged,
                // so it must be a boxed int.
                return investmentScheme.GetMasterRow(primaryKey);
            }
            catch
            {
                throw;
            }
        }
    }
}
