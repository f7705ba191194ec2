/*
 * Exposes lookups through ILookUpDAL. It hands each request, with or without parameters, to a new
 * LookUp built on the stored DataLib, and keeps no state between calls.
 */
using System.Data;
using Bralerio.Shared;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.VMGold.WM;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class LookUpMaster : ILookUpDAL
    {
        DataLib dataLib = null;
        public LookUpMaster(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        public DataTable GetLookUp(CommonLookUpType lookUpType, DBParameters parameters)
        {
            try
            {
                return GetLookUpData(lookUpType, parameters);
            }
            catch { throw; }
        }

        /// <summary>
        /// Passes null parameters, so it suits only lookup types whose case reads no parameter
        /// values.
        /// </summary>
        public DataTable GetLookUp(CommonLookUpType lookUpType)
        {
            try
            {
                return GetLookUpData(lookUpType, null);
            }
            catch { throw; }
        }

        private DataTable GetLookUpData(CommonLookUpType lookUpType, DBParameters parameters)
        {
            try
            {
                // A new LookUp is made for each call, so its spName field is never shared between
                // callers.
                LookUp lookUp = new LookUp(dataLib);
                return lookUp.GetLookUp(lookUpType, parameters);
            }
            catch { throw; }
        }

    }
}
