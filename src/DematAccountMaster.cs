/*
 * Exposes demat account reads and saves through IDEMasterDAL by forwarding each call to a
 * DematAccount built from the stored DataLib.
 */
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    using Bralerio.AppServices.DataAccess.IDAL.VMGold;
    using System.Data;
    using Bralerio.Shared.DataAccess;
using System.Data.SqlClient;

    public partial class DematAccountMaster : IDEMasterDAL
    {
        private DataLib dataLib = null;

        public DematAccountMaster(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        #region IDAL Members
        public DataRow GetMasterRow(object primaryKey)
        {
            DematAccount dematAccount = null;
            try
            {
                // A new DematAccount for each call keeps its parameter field from being shared
                // between calls made through this wrapper.
                dematAccount = new DematAccount(dataLib);
                return dematAccount.GetMasterRow(primaryKey);
            }
            catch
            {
                throw;
            }
        }
        public bool SaveMaster(DataRow masterRow)
        {
            DematAccount dematAccount = null;
            try
            {
                dematAccount = new DematAccount(dataLib);
                // The save result and any exception pass through unchanged.
                return dematAccount.SaveMaster(masterRow);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
