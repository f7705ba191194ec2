/*
 * Serves the fixed-term master-detail screen and a portfolio view. The master-detail interface
 * methods and the duplicate check each create a FixedTerm over the stored DataLib and return its
 * result. GetPortfolioData instead sets up customer and filter-type parameters, runs
 * FixedTermInvestmentReport and picks rows by investor type.
 */
using System;
using System.Linq;

using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Data;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public partial class FixedTermMaster : IDEMasterDetailDAL,INLDAL
	{
		#region Global Variables

		private Bralerio.Shared.DataAccess.DataLib dataLib = null;
		#endregion Global Variables

		#region Constructor
		public FixedTermMaster(Bralerio.Shared.DataAccess.DataLib dataLibrary)
		{
			FixedTerm loFixedTerm = null;

			// Every method below builds its worker from this DataLib.
			this.dataLib = dataLibrary;

			if (loFixedTerm == null)
			{
				loFixedTerm = new FixedTerm(dataLibrary);
			}
		}
		#endregion Constructor

		#region Interface Implementation
        
        public bool DeleteMasterDetail(object primaryKey)
		{
			FixedTerm loFixedTerm = null;
			try
			{
                loFixedTerm = new FixedTerm(dataLib);
                return loFixedTerm.DeleteMasterDetail(primaryKey);
			}
			catch
			{
				throw;
			}
		}

		public System.Data.DataSet GetDetailData(object primaryKey)
		{
			FixedTerm loFixedTerm = null;
			try
			{
                loFixedTerm = new FixedTerm(dataLib);
                return loFixedTerm.GetDetailData(primaryKey);
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// this method fetches the specified record from the master table
		/// </summary>
		/// <param name="primaryKey">Primary Key Value</param>
		/// <returns>Data Row</returns>
		public System.Data.DataRow GetMasterRow(object primaryKey)
		{
			FixedTerm loFixedTerm = null;
			try
			{
                loFixedTerm = new FixedTerm(dataLib);
                return loFixedTerm.GetMasterRow(primaryKey);
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		///  this methd saves the master and the detail tables
		/// </summary>
		/// <param name="masterRow">Master table data</param>
		/// <param name="detailData">Detail table data</param>
		/// <returns></returns>
		public bool SaveMasterDetail(System.Data.DataRow masterRow, System.Data.DataSet detailData)
		{
			FixedTerm loFixedTerm = null;
			try
			{
                loFixedTerm = new FixedTerm(dataLib);
                return loFixedTerm.SaveMasterDetail(masterRow, detailData);

			}
			catch
			{
				throw;
			}
		}

        #endregion Interface Implementation

        # region Get Portfolio Data

        /// <summary>
        /// To Get Portfolio Data
        /// </summary>
        /// <param name="parameters">Process Parameters</param>
        /// <returns>DataTable</returns>
        public System.Data.DataTable GetPortfolioData(ProcessParameters parameters)
        {
            System.Data.DataTable dtReturn = null;
            System.Data.DataTable dt = null;
            DataSet dsRecord = new DataSet();
            FixedTermInvestmentReport FixedTermInvestment = new FixedTermInvestmentReport(dataLib);
            DataRow[] dr = null;
            DataView dv = new DataView();
            DataTable dt1 = new DataTable();
            DataRow row;
            int filterType= 0;
            dt1.Columns.Add("LookUpID", typeof(int));

            row = dt1.NewRow();
            // The lookup ID is GroupID, or MembID when GroupID is 0; MembID is read only in that
            // case, and both are converted to integers.
            row["LookUpID"] =Convert.ToInt32(parameters.Item("GroupID").Value)== 0?Convert.ToInt32(parameters.Item("MembID").Value):Convert.ToInt32(parameters.Item("GroupID").Value);
            dt1.Rows.Add(row);
            dv = dt1.DefaultView;

            // FilterType is 2 when IsGroupWise is 1, 1 for any other IsGroupWise value, and stays
            // 0 when IsGroupWise is absent.
            if (parameters.Item("IsGroupWise") != null)
            {
                if (Convert.ToInt32(parameters.Item("IsGroupWise").Value) == 1)
                    filterType = 2;
                else
                    filterType = 1;
            }

            // These entries are added to the caller's own parameter collection, where the report
            // reads them as FilterType and TempCustomers.
            parameters.Add(new ProcessParameter("FilterType", filterType));
            parameters.Add(new ProcessParameter("TempCustomers", dv));

            dsRecord = FixedTermInvestment.ProcessReportData(parameters);
            if (dsRecord.Tables.Count > 0)
            {
                dt = dsRecord.Tables[0];
            }
            if (dt != null)
            {
                #region Get Form DataTable
                // InvestorType 1 keeps rows that are not InveScheType R or that have the listed
                // scheme codes; 10 returns the whole table; any other value keeps the recurring
                // rows whose amounts the report recalculated. Selected rows are sorted by
                // MembInde, then Invested On.
                if (Convert.ToInt32(parameters.Item("InvestorType").Value) == 1)
                {
                    dr = dt.Select("[InveScheType]<>'R' OR ScheCode IN(1,2,3,4,5,6,8,9,10,11,18,19)", "MembInde, [Invested On] ASC");
                }
                else if (Convert.ToInt32(parameters.Item("InvestorType").Value) == 10)
                {
                    dtReturn = dt;
                }
                else
                {
                    dr = dt.Select("ScheCode IN(7, 12, 17 ) OR [InveScheType]='R'", "MembInde,[Invested On] ASC");
                }
                #endregion

                if (dtReturn == null)
                {
                    if (dr != null && dr.Length != 0)
                    {
                        // An empty selection gives a Clone, which has the columns but no rows,
                        // because CopyToDataTable throws on an empty sequence.
                        dtReturn = dr.CopyToDataTable<DataRow>();
                    }
                    else
                    {
                        dtReturn = dt.Clone();
                    }
                }
            }
            // Null only when the report set has no table.
            return dtReturn;
        }


        /// <summary>
        /// To Check Duplicate Records of Reference Number with the same or different Investment
        /// </summary>
        /// <param name="inveID"> investmentID </param>
        /// <param name="refeNumb"> Reference Number </param>
        /// <returns> Returns true if dupilcate exists else false </returns>
        public bool CheckDuplicate(int inveID, string refeNumb)
        {
            FixedTerm loFixedTerm = null;
            try
            {
                loFixedTerm = new FixedTerm(this.dataLib);

                return loFixedTerm.CheckDuplicate(inveID, refeNumb);
            }
            catch
            {
                throw;
            }
        }

        #endregion Get Portfolio Data
    }    
}
