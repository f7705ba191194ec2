/*
 * Produces the outstanding events report by asking PortfolioEventsData.ProcessOutstandingData for
 * its results and returning only the PortFolioEventTable from them, copied into a new DataSet. The
 * data library's DBInUse value is passed to that call as a string. CreateTemporaryTables follows
 * the same pattern as the other report classes here, loading a customer view into a TempMember
 * temporary table through CommonLib.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.Report;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    class OutstandingEvent
    {
        private DataLib dataLibrary;
        private IDbConnection conn = null;
        private CommonLib commonLibSQLDAL = null;
        private String dbName = "";

        public OutstandingEvent(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet = new DataSet("PortFolioEventDataSet");
            PortfolioEventsData portfolioEventsData = null;
            DataTable PortfolioEvent = new DataTable();
            DataTable cashFlowEvent = new DataTable();
            DataSet tempDataSet = new DataSet();
            DataTable tableNew = new DataTable();

            try
            {
                portfolioEventsData = new PortfolioEventsData(this.dataLibrary);
                // The DataSet returned here replaces the named set created above, so the result
                // does not carry the PortFolioEventDataSet name.
                dataSet = portfolioEventsData.ProcessOutstandingData(Convert.ToString(dataLibrary.DBInUse), processParameters);

                // Copy keeps the table name PortFolioEventTable and detaches it from the source
                // set so it can join tempDataSet; if that table is missing, the indexer yields
                // null and Copy throws.
                tempDataSet.Tables.Add(dataSet.Tables["PortFolioEventTable"].Copy());
                return tempDataSet;
            }
            catch (SqlException exp)
            {
                throw exp;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the join clause only when the customer view holds rows.
        /// </summary>
        private void CreateTemporaryTables(ProcessParameters processParameters, ref string accountJoinClause)
        {

            String newDBName = "";
            DataView customerView = null;
            try
            {
                conn = dataLibrary.GetConnection();
                // This variant reads the TempCustomers key, not TempCustomer.
                customerView = (DataView)processParameters.Item("TempCustomers").Value;

                if (newDBName == null || newDBName == "")
                {
                    commonLibSQLDAL = new CommonLib(dataLibrary);
                    dbName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    dbName = newDBName;
                    commonLibSQLDAL = new CommonLib(dbName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                }

                if ((customerView != null) && (customerView.Count > 0))
                {
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempMember", customerView, "LookUpID");
                }
            }
            catch (SqlException exp)
            {
                throw exp;
            }
            catch
            {
                throw;
            }
            finally
            {
            }

        }

    }
}
