/*
 * Exposes the WM lookups through IWMLookUpDAL. Each request goes to a new WMLookUp built on the
 * stored DataLib, so no lookup state outlives a call.
 */
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.WM;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class WMLookUpMaster : IWMLookUpDAL
    {
        DataLib dataLibrary = null;
        public WMLookUpMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Passes null parameters, so it works only for lookup types whose case reads no parameter
        /// values, such as Customers or AssetType.
        /// </summary>
        public DataTable GetLookUp(WMLookUpType wmLookUpType)
        {
            try
            {
                return GetLookUpData(wmLookUpType, null);
            }
            catch { throw; }
        }

        public DataTable GetLookUp(WMLookUpType wmLookUpType, DBParameters parameters)
        {
            try
            {
                return GetLookUpData(wmLookUpType, parameters);
            }
            catch { throw; }
        }

        /// <summary>
        /// Takes a TableSummaryViewFormType instead and hands it to the WMLookUp GetLookUp overload
        /// for that type, bypassing GetLookUpData.
        /// </summary>
        public DataTable GetLookUp(TableSummaryViewFormType lookUpType)
        {
            WMLookUp WMLookUp = null;
            try
            {
                WMLookUp = new WMLookUp(dataLibrary);
                return WMLookUp.GetLookUp(lookUpType);
            }
            catch { throw; }
        }

        private DataTable GetLookUpData(WMLookUpType wmLookUpType, DBParameters parameters)
        {
            WMLookUp WMLookUp = null;
            try
            {
                WMLookUp = new WMLookUp(dataLibrary);
                return WMLookUp.GetLookUp(wmLookUpType, parameters);
            }
            catch { throw; }
        }

    }
}
