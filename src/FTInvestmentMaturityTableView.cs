/*
 * Supplies the grid view of fixed-term investment maturities over a date range. GetTableViewRecord
 * runs a stored procedure with the two dates and returns its first table. GetTableViewPageData
 * builds a paged SELECT over the fixed-term investment view as text and hands it to a
 * system-database procedure to run. That page query filters on maturity date plus any caller
 * filter, sorts by the chosen column with InveID as tie-breaker, and cuts out one page with nested
 * TOP queries and ROW_NUMBER.
 */
using System;
using System.Linq;
using System.Text;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using System.Data;
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class FTInvestmentMaturityTableView
    {
        private DataLib dataLibrary;
        public FTInvestmentMaturityTableView(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        public System.Data.DataTable GetTableViewRecord(DBParameters parameters)
        {
            string newSpName = "";
            DataTable dt = null;
            IDbDataParameter[] parms = null;
            try
            {

                // These bounds are typed as Date rather than DateTime, so any time of day is
                // dropped before the procedure sees them.
                parms = new IDbDataParameter[2];
                parms[0] = dataLibrary.CreateParameter("@fromDate", DbType.Date, parameters.Item("fromDate").Value);
                parms[1] = dataLibrary.CreateParameter("@toDate", DbType.Date, parameters.Item("toDate").Value);

                dt = new DataTable();
                newSpName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spFTInvestmentMaturityCount";
                dt = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, newSpName, parms).Tables[0];
                return dt;
            }
            catch (SqlException sqlErr)
            {
                throw sqlErr;
            }
            
        }


        public System.Data.DataTable GetTableViewPageData(DBParameters parameters)
        {
            DataTable dt = null;
            string Qry = "";
            string SQLStatement = "";
            string filterCriteria = "";

            string strOrderColumnDB = "";
            string strOrderByDB = "";
            string strSortOrderColumn = "";

            // These hold the requested direction and its reverse; they are swapped below when DESC
            // is asked for, so strOrderByASC always means the requested direction and
            // strOrderByDESC its opposite.
            string strOrderByASC = " ASC ";
            string strOrderByDESC = " DESC ";

            filterCriteria = "";
            strOrderColumnDB = "";
            strOrderByDB = "";

            int pageSize = 0;
            int startPage = 0;

            string strSelectCol = "InveID,MembID,ScheCode,GrouID,GrouCode,FullName,[Investment Type],CertificateNo,[Invested On],[Amount Invested],[Maturity Date],ShorRema,DepoFreq,PaidUpto";
            string strFromTable = "<AppDBName>vwFixedTermInvestment";
            // Both bounds are written as yyyyMMdd, which SQL Server reads the same under any
            // language setting, and BETWEEN includes both ends.
            string str = System.Convert.ToDateTime(parameters.Item("fromDate").Value).ToString("yyyyMMdd");
            string end = System.Convert.ToDateTime(parameters.Item("toDate").Value).ToString("yyyyMMdd");
            string strWhereClause = "[Maturity Date]  BETWEEN '" + str + "' AND '" + end + "'";
            string strPrimaryKeyColumn = "InveID";

            // Any closing bracket in the requested column name is doubled so the name stays one
            // identifier when wrapped in [ ] further down.
            strOrderColumnDB = parameters.Item("OrderByColumn").Value.ToString().Replace("]", "]]");
            strOrderByDB = parameters.Item("OrderBy").Value.ToString();

            filterCriteria = parameters.Item("filterCriteria").Value.ToString();
            // CurrentPage is one-based: page 1 keeps rows whose RowNumb is above 0.
            pageSize = Convert.ToInt32(parameters.Item("pageSize").Value);
            startPage = Convert.ToInt32(parameters.Item("CurrentPage").Value);

            if (strOrderColumnDB.Trim() == "")
            {
                strOrderColumnDB = "Invested On";
            }

            if (strOrderByDB.Trim() == "DESC")
            {
                strOrderByASC = " DESC ";
                strOrderByDESC = " ASC ";
            }

            // The caller's filterCriteria text is inserted verbatim after the date condition,
            // joined with AND.
            if (filterCriteria.Trim() != "")
            {
                if (strWhereClause.Trim() == "")
                    strWhereClause = strWhereClause + filterCriteria.Trim();
                else
                    strWhereClause = strWhereClause + " And " + filterCriteria.Trim();
            }


            if (strWhereClause.Trim() != "")
            {
                strWhereClause = " WHERE " + strWhereClause;
            }

            // Sorting by InveID alone needs no tie-breaker; any other column gets InveID appended
            // in the same direction so equal values keep a fixed order across pages, and Qry holds
            // the same list reversed.
            if (strOrderColumnDB.Trim() == "" || strOrderColumnDB.Trim().ToUpper() == strPrimaryKeyColumn.ToString().Trim().ToUpper())
            {
                strSortOrderColumn = strPrimaryKeyColumn.ToString() + strOrderByASC;
                Qry = strPrimaryKeyColumn.ToString() + strOrderByDESC;
            }
            else
            {
                strSortOrderColumn = "[" + strOrderColumnDB.Trim() + "]" + strOrderByASC + ", " + strPrimaryKeyColumn.ToString() + strOrderByASC;
                Qry = "[" + strOrderColumnDB.Trim() + "]" + strOrderByDESC + ", " + strPrimaryKeyColumn.ToString() + strOrderByDESC;
            }

            System.Text.StringBuilder sqlSrt = null;
            sqlSrt = new System.Text.StringBuilder();

            // Worked example for pageSize 10 and CurrentPage 3: the inner query takes the first 30
            // rows in sort order numbered 1 to 30, T1 keeps numbers 21 to 30, the middle TOP 10
            // reads them in reverse order, and the outer query restores the requested order.
            sqlSrt.Append("SELECT TOP " + pageSize.ToString() + " " + strSelectCol + " ");
            sqlSrt.Append("FROM (SELECT TOP " + pageSize.ToString() + " " + strSelectCol + " ");
            // RowNumb leaves out the earlier pages' rows, so a short last page holds only its own.
            sqlSrt.Append("FROM ( SELECT TOP " + (pageSize * startPage).ToString() + " " + strSelectCol + ", ROW_NUMBER() OVER (ORDER BY " + strSortOrderColumn + ") AS RowNumb ");
            sqlSrt.Append("FROM " + strFromTable + " " + strWhereClause + " ");
            sqlSrt.Append("ORDER BY " + strSortOrderColumn + " ) As T1 WHERE RowNumb > " + (pageSize * (startPage - 1)).ToString() + " ");
            sqlSrt.Append("ORDER BY " + Qry + " ) As T2 ");
            sqlSrt.Append("ORDER BY " + strSortOrderColumn);

            // The <AppDBName> placeholder in the FROM clause becomes the application database
            // name, the owner and a trailing dot.
            sqlSrt = sqlSrt.Replace("<AppDBName>", Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".");
            SQLStatement = "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.SysDBName + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spGetTableViewDetails";

            try
            {
                // The built SELECT, passed through ConvertToEscapeQuote with the single quote as
                // both arguments, is appended directly after the procedure name as its argument
                // text.
                dt = dataLibrary.GetDataTable(SQLStatement + StringLibrary.ConvertToEscapeQuote(sqlSrt.ToString(), "'", "'"));
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
            return dt;
        }
    }
}
