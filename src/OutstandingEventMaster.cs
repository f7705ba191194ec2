/*
 * Serves the outstanding events report through IProcessReportData, creating an OutstandingEvent on
 * the stored DataLib for each request and returning its DataSet as produced.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class OutstandingEventMaster:IProcessReportData
    {
        private DataLib dataLibrary;
        public OutstandingEventMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }        

        #region Public Methods

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            try
            {
                // A new worker per request keeps its connection and CommonLib fields from carrying
                // over between reports.
                OutstandingEvent outstandingEvent = new OutstandingEvent(this.dataLibrary);
                return (outstandingEvent.ProcessReportData(processParameters));
            }
            catch
            {
                throw;
            }
        }
        #endregion

    }
}
