/*
 * Counts how many deposit periods fall between two dates, for FixedTermInvestmentReport to turn a
 * per-period amount into a total. The count is added into the caller's ref argument, so the caller
 * must reset it before each use.
 */
using System;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMasterDetail;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Data.SqlClient;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMaster;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using System.Web;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.REOffice;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class FixedTermCommon
    {
        /// <summary>
        /// Periods are counted inclusively from startDate: each recursive step adds one and moves
        /// startDate forward one period, stopping once startDate passes endDate. Dates are compared
        /// through a dd/MMM/yyyy text round trip, so only the calendar day matters. If startDate is
        /// already after endDate, or the type letter matches no case, count is left as it was.
        /// </summary>
        internal void GetDateDifference(string differenceType, DateTime startDate, DateTime endDate, ref int count)
        {
            try
            {
                if (Convert.ToDateTime(startDate.ToString("dd/MMM/yyyy")) <= Convert.ToDateTime(endDate.ToString("dd/MMM/yyyy")))
                {
                    switch (differenceType.ToUpper())
                    {
                        case "D":
                            // Days are counted in one step with both ends included: equal dates
                            // add 1, and dates three days apart add 4.
                            count = count + Convert.ToInt32((endDate.Date - startDate.Date).TotalDays) + 1;
                            break;
                        case "W":
                            startDate = startDate.AddDays(7);
                            count = count + 1;
                            this.GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "M":
                            // Example: start on the 15th, end on the 10th two months later; count
                            // becomes 1, then 2 at the next month's 15th, and the following 15th
                            // is past the end, so 2 is added.
                            startDate = startDate.AddMonths(1);
                            count = count + 1;
                            this.GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "Q":
                            startDate = startDate.AddMonths(3);
                            count = count + 1;
                            this.GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "H":
                            startDate = startDate.AddMonths(6);
                            count = count + 1;
                            this.GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "Y":
                            startDate = startDate.AddYears(1);
                            count = count + 1;
                            this.GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                       
                    }                 
                }
            }
            catch
            {
                throw;
            }
        }


    }
}
