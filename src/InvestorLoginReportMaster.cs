/*
 * Chooses which investor login report builder fills the report DataSet for a set of process
 * parameters. The DataLib given to the constructor is handed to whichever builder runs. A
 * "CallFrom" value of "Reports" routes to the consolidated builder; any other value, or no such
 * parameter, routes to the standard one.
 */
using System;
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.CommonLibrary;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class InvestorLoginReportMaster : IProcessReportData
    {
        /// <summary>
        /// Passed unchanged to each builder created per call.
        /// </summary>
        DataLib dataLibrary = null;

        #region Constructor
        public InvestorLoginReportMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region IProcessReportData Members

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dsReport = null;

            InvestorLoginReport objInvestorLoginReport = null;
            Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM.InvestorLogin.InvestorConsolidatedLoginReport objInvestorLoginConsolidatedReport = null;
            try
            {
                // The standard builder is created before the route is known, even when the
                // consolidated builder ends up handling the call.
                objInvestorLoginReport = new InvestorLoginReport(dataLibrary);
                //Call From Reports Screen
                if (processParameters.Item("CallFrom") != null)
                {
                    // The match is exact and case-sensitive, so "reports" goes to the standard
                    // builder.
                    if (Convert.ToString(processParameters.Item("CallFrom").Value) == "Reports")
                    {
                        objInvestorLoginConsolidatedReport = new Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM.InvestorLogin.InvestorConsolidatedLoginReport(dataLibrary);
                        dsReport = objInvestorLoginConsolidatedReport.ProcessData(processParameters);
                    }
                    else
                    {
                        dsReport = objInvestorLoginReport.ProcessData(processParameters);
                    }
                }
                else
                {
                    dsReport = objInvestorLoginReport.ProcessData(processParameters);
                }
                return dsReport;
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
