/*
 * Builds the fixed-term investment report table and recalculates the amounts of recurring
 * deposits. CreateTemporaryTables opens the connection, builds the CommonLib helper and loads the
 * requested customer IDs into a temp table. GetFixedTermTrans then copies any session filter
 * tables into temp tables on that connection, runs the report stored procedure and multiplies each
 * recurring row's amount by the number of deposit periods counted so far. ProcessReportData wraps
 * a copy of that table in a DataSet. The conn, commonLibSQLDAL and dbName fields are set by
 * CreateTemporaryTables, so it must run before the session filter step.
 */
using System;
using System.Linq;
using System.Text;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Data;
using System.Data.SqlClient;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using System.Web;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
     # region Get Fixed Term Investment Datatable

    public class FixedTermInvestmentReport
    {
        private DataLib dataLibrary;
        IDbConnection conn = null;
        CommonLib commonLibSQLDAL = null;
        string dbName = "";

        #region Constructor
        public FixedTermInvestmentReport(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion Constructor

        #region Internal methods used by class MasterDAL

        /// <summary>
        /// Main Process Methods
        /// </summary>
        /// <param name="processParameters">Parameters</param>
        /// <returns>DataSet</returns>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataTable dtFTTrans = null;
            DataSet reportDataSet = new DataSet("fixedIncomeTable");
            DataTable dtTemp = null;
            try
            {
                dtFTTrans = GetFixedTermTrans(processParameters);

                // A copy is added because a DataTable can belong to only one DataSet, and the
                // table from the procedure already belongs to the set ExecuteDataset returned.
                dtTemp = dtFTTrans.Copy();
                reportDataSet.Tables.Add(dtTemp);

                return reportDataSet;
            }
            catch (SqlException err)
            {
                throw err;
            }
            catch
            {
                throw;
            }
        }

        internal DataTable GetFixedTermTrans(ProcessParameters processParameters)
        {

            string strAcctJoinReturn = "";
            string appDBName = string.Empty;
            string joinClause = string.Empty;
            DataTable dt = null;

            StringBuilder strCustomers = new StringBuilder();
            StringBuilder strGroup = new StringBuilder();            
            StringBuilder strDepoFreq = new StringBuilder();
            DateTime dtEnd=new DateTime();
            DateTime investedDate = new DateTime();
            int dwCount = 0;
            int isCustomerDesk = 0;
            double dbCountBalance = 0;
            string newSpName = "";

            IDbDataParameter[] parms = null;
            try
            {
                appDBName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse);
                // A TempCustomers value that is neither a DataView nor convertible to an integer
                // makes this throw before the report procedure runs.
                this.CreateTemporaryTables(processParameters, ref strAcctJoinReturn);


                #region CommonFilter
                // Any failure in this block, including a missing HttpContext or session, is
                // swallowed and the report runs without the filter tables.
                try
                {
                    // Each table in the session's CommonFilterDataSet is recreated as Temp plus
                    // its table name, keyed on its ID column, on the connection opened above.
                    if (System.Web.HttpContext.Current.Session["CommonFilterDataSet"] != null)
                    {
                        System.Data.DataSet commonFilterDataSet = (System.Data.DataSet)System.Web.HttpContext.Current.Session["CommonFilterDataSet"];

                        if (commonFilterDataSet != null)
                        {
                            string commonTempTable = "";
                            foreach (System.Data.DataTable dataTableName in commonFilterDataSet.Tables)
                            {
                                commonTempTable = "Temp" + dataTableName.TableName;
                                this.commonLibSQLDAL.DropTempTable(conn, commonTempTable);
                                this.commonLibSQLDAL.CreateTempTable(conn, commonTempTable, dataTableName.AsDataView(), "ID");
                            }
                        }
                    }
                }
                catch
                {
                }
                #endregion

                try
                {
                    // A sixth parameter is sent only when IsCustomerDesk is supplied, so the array
                    // length follows its presence.
                    if (processParameters.Item("IsCustomerDesk") != null)
                    {
                        parms = new IDbDataParameter[6];
                        isCustomerDesk = Convert.ToInt32(processParameters.Item("IsCustomerDesk").Value);
                    }
                    else
                    {
                        parms = new IDbDataParameter[5];
                    }

                    parms[0] = dataLibrary.CreateParameter("@isInvester", DbType.Int16, 2);
                    if (processParameters.Item("StartDate") != null)
                    {
                        // A value whose text equals this literal counts as not given: a missing or
                        // such start date sends today's date, while the same case for the end date
                        // below sends an empty string.
                        if (((processParameters.Item("StartDate")).Value).ToString() != "01/01/1900 00:00:00")
                        {
                            // Dates reach the procedure as dd/MMM/yyyy strings, not as DateTime
                            // values.
                            parms[1] = dataLibrary.CreateParameter("@MatuDateFrom", DbType.String, Convert.ToDateTime(processParameters.Item("StartDate").Value).ToString("dd/MMM/yyyy"));
                        }
                        else
                        {
                            parms[1] = dataLibrary.CreateParameter("@MatuDateFrom", DbType.String, System.DateTime.Today.ToString("dd/MMM/yyyy"));
                        }
                    }
                    else
                    {
                        parms[1] = dataLibrary.CreateParameter("@MatuDateFrom", DbType.String, System.DateTime.Today.ToString("dd/MMM/yyyy"));                        
                    }
                    if (processParameters.Item("EndDate") != null)
                    {
                        if (((processParameters.Item("EndDate")).Value).ToString() != "01/01/1900 00:00:00")
                        {
                            parms[2] = dataLibrary.CreateParameter("@MatuDateTo", DbType.String, Convert.ToDateTime(processParameters.Item("EndDate").Value).ToString("dd/MMM/yyyy"));
                        }
                        else
                        {
                            parms[2] = dataLibrary.CreateParameter("@MatuDateTo", DbType.String, "");
                        }                        
                    }
                    else
                    {
                        parms[2] = dataLibrary.CreateParameter("@MatuDateTo", DbType.String, "");
                    }
                                       
                    // FilterType is read without a null check, so callers must supply it;
                    // FixedTermMaster.GetPortfolioData adds it.
                    parms[3] = dataLibrary.CreateParameter("@FilterType", DbType.Int16, processParameters.Item("FilterType").Value);
                    if (processParameters.Item("Datetype") != null)
                    {
                        parms[4] = dataLibrary.CreateParameter("@Datetype", DbType.Int16, processParameters.Item("Datetype").Value);
                    }
                    else
                    {
                        parms[4] = dataLibrary.CreateParameter("@Datetype", DbType.Int16, null);
                    }
                    if (processParameters.Item("IsCustomerDesk") != null)
                    {
                        parms[5] = dataLibrary.CreateParameter("@IsCustomerDesk", DbType.Int32, processParameters.Item("IsCustomerDesk").Value);
                    }
                    newSpName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spReportFixTermInvestment";
                    dt = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, newSpName, parms).Tables[0];
                }
                catch (SqlException err)
                {
                    throw err;
                }
                catch
                {
                    throw;
                }

                dt.TableName = "fixedIncomeTable";

                // Only recurring deposits are recalculated: ScheCode 7, 12 or 17, or InveScheType
                // R, the same set GetPortfolioData keeps for investor types other than 1 and 10.
                // Edits through these rows change dt directly.
                DataRow[] dr = dt.Select("ScheCode IN (7,12,17)  OR [InveScheType]='R'");
                FixedTermCommon ftCommon = new FixedTermCommon();
                foreach (DataRow drRow in dr)
                {
                    // Both counters restart per row because GetDateDifference adds to dwCount
                    // rather than setting it.
                    dwCount = 0;
                    dbCountBalance = 0;
                    // dtEnd becomes one deposit period before maturity, so counting stops at the
                    // deposit before the maturity date.
                    if (Convert.ToString(drRow["DepoFreq"]).ToUpper() == "M")
                    {
                        dtEnd = Convert.ToDateTime(drRow["Maturity Date"]).AddMonths(-1);
                        
                    }
                    else if (Convert.ToString(drRow["DepoFreq"]).ToUpper() == "Q")
                    {
                        dtEnd = Convert.ToDateTime(drRow["Maturity Date"]).AddMonths(-3);
                        
                    }
                    else if (Convert.ToString(drRow["DepoFreq"]).ToUpper() == "H")
                    {
                        dtEnd = Convert.ToDateTime(drRow["Maturity Date"]).AddMonths(-6); 
                        
                    }
                    else if (Convert.ToString(drRow["DepoFreq"]).ToUpper() == "Y")
                    {
                        dtEnd = Convert.ToDateTime(drRow["Maturity Date"]).AddYears(-1); 
                    }
                    else if (Convert.ToString(drRow["DepoFreq"]).ToUpper() == "W")
                    {
                        dtEnd = Convert.ToDateTime(drRow["Maturity Date"]).AddDays(-7);
                    }
                    else if (Convert.ToString(drRow["DepoFreq"]).ToUpper() == "D")
                    {
                        dtEnd = Convert.ToDateTime(drRow["Maturity Date"]).AddDays(-1);
                    }
                    // Deposits are counted up to PaidUpto, or today when it is null, but never
                    // past dtEnd.
                    if (drRow["PaidUpto"] != DBNull.Value)
                    {
                        investedDate = Convert.ToDateTime(drRow["PaidUpto"]);
                    }
                    else
                    {
                        investedDate = System.DateTime.Today;
                    }
                    if (investedDate > dtEnd)
                    {
                        investedDate = dtEnd;
                    }
                    // Counting starts at Invested On and includes it. Example: invested on the
                    // 15th, monthly, PaidUpto on the 10th two months later, Amount Invested 1000:
                    // the count is 2 and the amount becomes 2000. Any other DepoFreq matches no
                    // case, so the count stays 0 and the amount becomes 0.
                    ftCommon.GetDateDifference(Convert.ToString(drRow["DepoFreq"]), Convert.ToDateTime(drRow["Invested On"]), investedDate, ref dwCount);
                    dbCountBalance = dwCount * Convert.ToDouble(drRow["Amount Invested"]);
                    drRow["Amount Invested"] = dbCountBalance;
                }
                // The recalculated rows are marked unchanged, so consumers of the returned table
                // see no pending edits.
                dt.AcceptChanges();
                return dt;
            }
            catch (SqlException err)
            {
                throw err;
            }
            catch
            {
                throw;
            }
        }

        #endregion Internal methods used by class MasterDAL

        #region Private methods

        private void CreateTemporaryTables(ProcessParameters processParameters, ref string accountJoinClause)
        {

            string newDBName = "";
            DataView viewCustomerID = null;
            try
            {

                conn = dataLibrary.GetConnection();

                try
                {
                    // TempCustomers may be a DataView of LookUpID rows or a single customer ID; a
                    // failed cast takes the second path and wraps the ID in a one-row LookUpID
                    // table.
                    viewCustomerID = (DataView)processParameters.Item("TempCustomers").Value;
                }
                catch (Exception)
                {
                    viewCustomerID = new DataView();
                    int customerID = Convert.ToInt32(processParameters.Item("TempCustomers").Value);
                    DataTable dt = new DataTable();
                    dt.Columns.Add("LookUpID", typeof(int));
                    dt.Rows.Add(customerID);
                    viewCustomerID = dt.DefaultView;
                }

                // newDBName starts empty here, so the CommonLib is built over the DataLib alone
                // and dbName is the application database for the DB in use.
                if (newDBName == null || newDBName == "")
                {
                    this.commonLibSQLDAL = new CommonLib(this.dataLibrary);
                    this.dbName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    this.dbName = newDBName;
                    this.commonLibSQLDAL = new CommonLib(this.dbName, this.dataLibrary);
                    conn = dataLibrary.GetConnection();
                }

                // With no customer rows no temp table is loaded and accountJoinClause keeps its
                // incoming value.
                if (viewCustomerID != null && viewCustomerID.Count > 0)
                {
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempFixedTermTable", viewCustomerID, "LookUpID");
                }
            }
            catch
            {
                throw;
            }
            finally
            {
               
            }
        }

        /// <summary>
        /// Replaces the contents of the table named tableName with one row per view entry, each
        /// inserted by its own parameterised statement; the value comes from columnName, or from
        /// the second column when columnName is empty or null. An empty view leaves the table
        /// untouched. Returns the table name.
        /// </summary>
        internal string CreateTempTable(IDbConnection conn, string tableName, DataView viewID, string columnName)
        {
            string fieldName = tableName;
            string dataValue = null;
            string sqlQry = null;
            int countPresent = 0;
            IDbDataParameter[] parms = null;


            countPresent = viewID.Count;
            try
            {
                if (countPresent > 0)
                {
                    sqlQry = "DELETE FROM " + fieldName.ToString();
                    dataLibrary.ExecuteNonQuery(CommandType.Text, sqlQry);
                }

                for (int i = 0; i < countPresent; i++)
                {

                    if (columnName == "" || columnName == null)
                    {
                        dataValue = viewID[i].Row[1].ToString();
                    }
                    else
                    {
                        dataValue = viewID[i].Row[columnName].ToString();
                    }

                    parms = new IDbDataParameter[1];
                    parms[0] = dataLibrary.CreateParameter("@IDValue", DbType.String, dataValue);

                    sqlQry = "Insert Into " + fieldName.ToString() + " values  (@IDValue)";
                    dataLibrary.ExecuteDataset(CommandType.Text, sqlQry, parms);
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return fieldName;
        }

        /// <summary>
        /// Creates an empty session temp table #tableName with one int column IDFld, first dropping
        /// any existing one through spDropTempTable. Both statements run on the given connection
        /// because a # table exists only in the session that made it, so later reads must use the
        /// same conn. Returns tableName without the # prefix.
        /// </summary>
        internal string CreateTemp(IDbConnection conn, string tableName)
        {

            string dbName = "";
            string Qry = null;
            string sqlQry = null;
            string result = tableName;

            try
            {
                // dbName starts empty, so the application database name is always used.
                if (dbName == "")
                {
                    dbName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse);
                }

                sqlQry = "EXECUTE " + dbName + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spDropTempTable '#" + result.ToString() + "'";

                Qry = "CREATE TABLE #" + result + "( IDFld int )";

                dataLibrary.ExecuteNonQuery(conn, CommandType.Text, sqlQry);
                dataLibrary.ExecuteNonQuery(conn, CommandType.Text, Qry);
            }
            catch (SqlException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Same period stepping as FixedTermCommon.GetDateDifference, except that D also steps one
        /// day per call instead of counting the days at once; the result is the same inclusive
        /// count, so equal start and end give 1.
        /// </summary>
        private void GetDateDifference(string differenceType,DateTime startDate,DateTime endDate,ref int count)
        {
            try
            {
                if (Convert.ToDateTime(startDate.ToString("dd/MMM/yyyy")) <= Convert.ToDateTime(endDate.ToString("dd/MMM/yyyy")))
                {
                    switch (differenceType.ToUpper())
                    {
                        case "D": 
                            startDate = startDate.AddDays(1);                   
                            count = count + 1;
                            this.GetDateDifference(differenceType, startDate, endDate, ref count);                            
                            break;
                        case "W":
                            startDate = startDate.AddDays(7);
                            count = count + 1;
                            this.GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "M":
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
     #endregion Private methods
    }

    #endregion Get Fixed Term Investment Datatable
}
