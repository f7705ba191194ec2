/*
 * Builds and runs the SQL for a PPF account maturity listing read from the vwPPFNewAccounts view.
 * It can return one page of rows, every matching row with group columns added, or the count of
 * matching rows. Each public entry reads paging, filter, sort and join settings from a
 * DBParameters bag, calls CreateTemporaryTables to load any selected customers into #TempMember,
 * and then passes the settings to a query builder. The builders assemble the SELECT text,
 * optionally joining #TempMember on account or group ID, and replace the <AppDBName> marker with
 * the real database and owner. They then send the text through spGetTableViewDetails via the
 * shared DataLib.
 */
using System;
using System.Data;
using System.Data.SqlClient ;
using System.Text;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common ;
using Bralerio.Shared.VMGold.MF.Common;
using Bralerio.Shared.DataAccess ;
using Bralerio.Shared.VMGold.WM.CommonLibrary;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
namespace  Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
   /// <summary>
   /// Internal worker behind PPFAccountMaturityReportMaster; apart from the DataLib given to its
   /// constructor, it keeps no per-call state in fields.
   /// </summary>
   internal class PPFAccountMaturityReport
   {
       #region Variable Declaration


       #endregion Variable Declaration
       #region class members

       private string DBObjectOwner=string.Empty;

       private string spName=string.Empty;

       /// <summary>
       /// Set once in the constructor and used for the connection, for every query and for the
       /// CommonLib that builds #TempMember.
       /// </summary>
       private DataLib dataLib = null ;

       #endregion class members
        public PPFAccountMaturityReport(DataLib dataLibrary)
        {
            dataLib = dataLibrary ;
        }
        /// <summary>
        /// This method is used to get the report data
        /// </summary>
        /// <param name="parameters">Paging, filter, sort and join parameters</param>
        /// <returns>The report rows</returns>
       public DataTable GetPPFAccountMaturityReportDetails(DBParameters parameters)
        {
           DataTable dt = new DataTable() ;
            int currentPage;
            int pageSize;
            int filterType ;
            string filterCriteria_1 = "";
            string filterCriteria_2 = "";
            string orderByColumn = "" ;
            string sortAs = "" ;

            string accountJoinClause = "" ;
            bool isJoin = false ;
            try 
            {
                // Each setting is read by its key; Convert.ToString turns a null value into an
                // empty string, so the builders' Trim calls see "" rather than null for an absent
                // filter or sort.
                currentPage = Convert.ToInt32(parameters.Item("CurrentPage").Value);
                pageSize = Convert.ToInt32(parameters.Item("PageSize").Value);
                filterCriteria_1 = Convert.ToString(parameters.Item("FilterCriteria_1").Value);
                filterCriteria_2 = Convert.ToString (parameters.Item("FilterCriteria_2").Value) ;
                orderByColumn = Convert.ToString (parameters.Item("OrderBy").Value) ;
                sortAs = Convert.ToString(parameters.Item("Sort").Value);
                isJoin = Convert.ToBoolean (parameters.Item("IsJoin").Value) ;
                // Convert.ToInt16 throws OverflowException for values outside -32768..32767; only
                // 1 and 2 select a join in the builders.
                filterType =Convert.ToInt16(parameters.Item("FilterType").Value) ;
                // Must run before the query is built and sent, because a join on #TempMember needs
                // that table to exist.
                CreateTemporaryTables(parameters, ref accountJoinClause) ;
                // Goes to the unpaged builder, so this report returns every matching row in sort
                // order, with GrouName and Shorname added to the paged column list.
                dt = GetPPFAccountMaturityReportData(currentPage,pageSize,filterCriteria_1,filterCriteria_2,orderByColumn,sortAs,isJoin,filterType);
            }
            catch 
            {
                throw ;
            }
            return dt;
        }

       /// <summary>
       /// Paged counterpart of GetPPFAccountMaturityReportDetails: reads the same keys and prepares
       /// #TempMember the same way, then returns only the rows of page CurrentPage.
       /// </summary>
       public DataTable GetPPFAccountMaturityDetails(DBParameters parameters)
       {
           DataTable dt = new DataTable();
           int currentPage;
           int pageSize;
           int filterType;
           string filterCriteria_1 = "";
           string filterCriteria_2 = "";
           string orderByColumn = "";
           string sortAs = "";

           string accountJoinClause = "";
           bool isJoin = false;
           try
           {
               currentPage = Convert.ToInt32(parameters.Item("CurrentPage").Value);
               pageSize = Convert.ToInt32(parameters.Item("PageSize").Value);
               filterCriteria_1 = Convert.ToString(parameters.Item("FilterCriteria_1").Value);
               filterCriteria_2 = Convert.ToString(parameters.Item("FilterCriteria_2").Value);
               orderByColumn = Convert.ToString(parameters.Item("OrderBy").Value);
               sortAs = Convert.ToString(parameters.Item("Sort").Value);
               isJoin = Convert.ToBoolean(parameters.Item("IsJoin").Value);
               filterType = Convert.ToInt16(parameters.Item("FilterType").Value);
               CreateTemporaryTables(parameters, ref accountJoinClause);
               dt = GetPPFAccountMaturityData(currentPage, pageSize, filterCriteria_1, filterCriteria_2, orderByColumn, sortAs, isJoin, filterType);
           }
           catch
           {
               throw;
           }
           return dt;
       }

       /// <summary>
       /// Gives the total number of matching rows, built with the same filters and join as the
       /// paged query so the total agrees with the pages.
       /// </summary>
       public int GetPPFAccountMaturityRecordCount(DBParameters parameters)
        {
            DataTable dt = new DataTable() ;
            int currentPage;
            int pageSize;
            int filterType;
            string filterCriteria_1 = "";
            string filterCriteria_2 = "";
            string orderByColumn = "" ;
            string sortAs = "" ;
            
            string accountJoinClause="";
            bool isJoin = false ;
            try
            {
                currentPage = Convert.ToInt32(parameters.Item("CurrentPage").Value);
                pageSize = Convert.ToInt32(parameters.Item("PageSize").Value);
                filterCriteria_1 = Convert.ToString(parameters.Item("FilterCriteria_1").Value);
                filterCriteria_2 = Convert.ToString (parameters.Item("FilterCriteria_2").Value) ;
                orderByColumn = Convert.ToString (parameters.Item("OrderBy").Value) ;
                sortAs = Convert.ToString(parameters.Item("Sort").Value);
                isJoin = Convert.ToBoolean (parameters.Item("IsJoin").Value) ;
                filterType = Convert.ToInt16(parameters.Item("FilterType").Value) ;
                CreateTemporaryTables(parameters, ref accountJoinClause) ;
                return GetPPFAccountMaturityRecordCount(filterCriteria_1,filterCriteria_2,orderByColumn,sortAs,isJoin,filterType);
            }
            catch 
            {
                throw ;
            }
        }

        #region Common Function
        /// <summary>
        /// This method retrieves one page of data using the filter,
        /// page size and current page
        /// </summary>
        public DataTable GetPPFAccountMaturityData(int currentPage, int pageSize, string filterCriteria_1, string filterCriteria_2, string orderByColumn, string sortAs, bool isJoin, int filterType)
        {
            string whereClause = "";
            string fieldList = "";
            string fromTable = "";
            string orderBy1 = "";
            string orderBy2 = "";
            // Sort directions for the requested order and its reverse; the nested paging query
            // reads a page in reverse and then restores the requested order.
            string orderByPage = " ASC ";
            string orderByPageReverse = " DESC ";
            string joinClause="";
            DataTable dt = null;
            StringBuilder sb = null;
            string vQueryString = "";

            try
            {
                // Only the exact text DESC, after trimming, flips the directions; "desc" in lower
                // case or any other value keeps ascending order.
                if (sortAs.Trim() == "DESC")
                {
                    orderByPage = " DESC ";
                    orderByPageReverse = " ASC ";
                }
                fieldList = "PPFID,AccoOpenDate,FullName,GrouCode,AccoNumb,BankName,OpenBalaAmou,MatuDate";
                fromTable = "<AppDBName>vwPPFNewAccounts A";
                // The two filter texts are SQL conditions joined with AND and prefixed with WHERE
                // only when something remains; both empty means no WHERE clause at all.
                if (filterCriteria_1.Trim() != "")
                {
                    whereClause = filterCriteria_1.Trim();
                }
                if (filterCriteria_2.Trim() != "")
                {
                    whereClause = whereClause + " And " + filterCriteria_2.Trim();
                }

                if (whereClause.Trim() != "")
                {
                    whereClause = " WHERE " + whereClause;
                }

                 // The sort column is bracket-quoted with any ] doubled, and PPFID follows as a
                 // second key so rows with equal sort values keep one fixed order from page to
                 // page; for example, OrderBy MatuDate with DESC gives "[MatuDate] DESC , PPFID
                 // DESC ".
                 orderBy1 = "[" + orderByColumn.Trim().Replace("]", "]]") + "]" + orderByPage + ", PPFID" + orderByPage;
                orderBy2 = "[" + orderByColumn.Trim().Replace("]", "]]") + "]" + orderByPageReverse + ", PPFID" + orderByPageReverse;

             
                // FilterType 1 matches #TempMember IDs against account IDs and 2 against group
                // IDs; any other value leaves the join empty, and the join is only added when
                // isJoin is true.
                if (filterType == 1)
                {
                    joinClause = " INNER JOIN #TempMember TM ON A.AccoID = TM.IDFld ";
                }
                else if (filterType == 2)
                {
                    joinClause = " INNER JOIN #TempMember TM ON A.GrouID = TM.IDFld ";
                }

                #region New
               sb = new StringBuilder();
                   // Three nested selects cut out one page. With pageSize 10 and currentPage 3,
                   // the innermost takes the first 30 rows in sort order and numbers them, and T1
                   // keeps RowNumb 21 to 30. The middle TOP 10 then reads those in reverse order,
                   // and the outer ORDER BY puts them back in the requested order. For currentPage
                   // 1 the filter is RowNumb > 0, so the whole first page passes.
                   sb.Append( "SELECT TOP " + pageSize.ToString() + " " + fieldList + " ");
                   sb.Append("FROM (SELECT TOP " + pageSize.ToString() + " " + fieldList + " ");
                   // RowNumb leaves out the earlier pages' rows, so a short last page holds only its own.
                   sb.Append("FROM ( SELECT TOP " + (pageSize * currentPage).ToString() + " " + fieldList + ", ROW_NUMBER() OVER (ORDER BY " + orderBy1 + ") AS RowNumb ");
                sb.Append("FROM " + fromTable + " ");
                if (isJoin)
                {
                    sb.Append(joinClause);
                }
                   
                   sb.Append(whereClause + " ");
                   sb.Append("ORDER BY " + orderBy1 + " ) As T1 WHERE RowNumb > " + (pageSize * (currentPage - 1)).ToString() + " ");
                   sb.Append("ORDER BY " + orderBy2 + " ) As T2 ");
                   sb.Append("ORDER BY " + orderBy1 );
               #endregion

 
                // Replaces the <AppDBName> marker in fromTable with the database for
                // dataLib.DBInUse plus the owner, giving a three-part name of the form
                // database.owner.vwPPFNewAccounts; <CommonDBName> is treated the same way.
                sb = sb.Replace("<AppDBName>", DBSettings.AppDBName (dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".");
                sb = sb.Replace("<CommonDBName>", DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".");

               // The SELECT is not run as a command of its own. Its text, put through
               // StringLibrary.ConvertToEscapeQuote with ' for both arguments, is appended to an
               // EXECUTE of spGetTableViewDetails in the system database, and DataLib returns that
               // call's result as a DataTable.
               vQueryString = "EXECUTE " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".spGetTableViewDetails";
               dt = dataLib.GetDataTable(vQueryString + StringLibrary.ConvertToEscapeQuote (sb.ToString (),"'","'"));

               return dt;
            }
            catch(SqlException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                sb = null;
            }
        }

        /// <summary>
        /// Unpaged variant of the builder: same WHERE, sort and join rules as
        /// GetPPFAccountMaturityData, plus two more columns, in one flat SELECT ordered by the
        /// requested column and PPFID.
        /// </summary>
        public DataTable GetPPFAccountMaturityReportData(int currentPage, int pageSize, string filterCriteria_1, string filterCriteria_2, string orderByColumn, string sortAs, bool isJoin, int filterType)
        {
            string whereClause = "";
            string fieldList = "";
            string fromTable = "";
            string orderBy1 = "";
            string orderBy2 = "";
            string orderByPage = " ASC ";
            string orderByPageReverse = " DESC ";
            string joinClause = "";
            DataTable dt = null;
            StringBuilder sb = null;
            string vQueryString = "";

            try
            {
                if (sortAs.Trim() == "DESC")
                {
                    orderByPage = " DESC ";
                    orderByPageReverse = " ASC ";
                }
                fieldList = "PPFID,AccoOpenDate,FullName,GrouCode,AccoNumb,BankName,OpenBalaAmou,MatuDate,GrouName,Shorname";
                fromTable = "<AppDBName>vwPPFNewAccounts A";
                if (filterCriteria_1.Trim() != "")
                {
                    whereClause = filterCriteria_1.Trim();
                }
                if (filterCriteria_2.Trim() != "")
                {
                    whereClause = whereClause + " And " + filterCriteria_2.Trim();
                }

                if (whereClause.Trim() != "")
                {
                    whereClause = " WHERE " + whereClause;
                }

                orderBy1 = "[" + orderByColumn.Trim().Replace("]", "]]") + "]" + orderByPage + ", PPFID" + orderByPage;
                orderBy2 = "[" + orderByColumn.Trim().Replace("]", "]]") + "]" + orderByPageReverse + ", PPFID" + orderByPageReverse;


                if (filterType == 1)
                {
                    joinClause = " INNER JOIN #TempMember TM ON A.AccoID = TM.IDFld ";
                }
                else if (filterType == 2)
                {
                    joinClause = " INNER JOIN #TempMember TM ON A.GrouID = TM.IDFld ";
                }
                #region New
                // Plain SELECT, FROM, optional join, WHERE and ORDER BY with no TOP or ROW_NUMBER,
                // so only the filters limit the size of the result.
                sb = new StringBuilder();
                sb.Append("SELECT " + fieldList + " ");
                sb.Append("FROM " + fromTable + " ");
                if (isJoin)
                {
                    sb.Append(joinClause);
                }

                sb.Append(whereClause + " ");
                sb.Append("ORDER BY " + orderBy1);
                #endregion


                sb = sb.Replace("<AppDBName>", DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".");
                sb = sb.Replace("<CommonDBName>", DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".");

                vQueryString = "EXECUTE " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".spGetTableViewDetails";
                dt = dataLib.GetDataTable(vQueryString + StringLibrary.ConvertToEscapeQuote(sb.ToString(), "'", "'"));

               return dt;
            }
                catch (SqlException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                sb = null;
            }
        }

        /// <summary>
        /// Counts rows with the same filter and join rules as the data builders, so its total
        /// matches the rows that paging walks through; sort settings cannot change a count.
        /// </summary>
        public int GetPPFAccountMaturityRecordCount(string filterCriteria_1, string filterCriteria_2, string orderByColumn,string sortAs,bool isJoin,int filterType)
        {
            string whereClause = "";
            string fieldList = "";
            string fromTable = "";
            string orderByDirection1 = " ASC " ;
            string orderByDirection2 = " DESC " ;
            string joinClause = "";
            StringBuilder sb = null;
            string vQueryString = "";

            try
            {
                if (sortAs.Trim() == "DESC")
                {
                        orderByDirection1 = " DESC " ;
                        orderByDirection2 = " ASC " ;
                }
                // COUNT(PPFID) counts rows whose PPFID is not null; with no ORDER BY, the query
                // yields a single aggregate row.
                fieldList = "Count(PPFID)";
                fromTable = "<AppDBName>vwPPFNewAccounts A";
                if (filterCriteria_1.Trim() != "")
                {
                    whereClause =  filterCriteria_1.Trim();
                }
                if (filterCriteria_2.Trim() != "")
                {
                    whereClause = whereClause + " And " + filterCriteria_2.Trim();
                }

                if (whereClause.Trim()!= "")
                {
                    whereClause = " WHERE " + whereClause;
                }
                 if (filterType == 1)
                {
                    joinClause = " INNER JOIN #TempMember TM ON A.AccoID = TM.IDFld ";
                }
                else if (filterType == 2)
                {
                    joinClause = " INNER JOIN #TempMember TM ON A.GrouID = TM.IDFld ";
                }

                sb = new StringBuilder() ;
                sb.Append("SELECT " + fieldList + " ");
                sb.Append("FROM " + fromTable + " ");
                if (isJoin)
                {
                    sb.Append(joinClause);
                }

                sb.Append(whereClause);

                sb = sb.Replace("<AppDBName>", DBSettings.AppDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".");
                sb = sb.Replace("<CommonDBName>", DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".");

                vQueryString = "EXECUTE " + DBSettings.SysDBName  + "." + DBSettings.DBObjectOwner + ".spGetTableViewDetails";
                 // ExecuteScalar returns the first column of the first row produced by the
                 // spGetTableViewDetails call.
                 object Result = dataLib.ExecuteScalar(System.Data.CommandType.Text, vQueryString + StringLibrary.ConvertToEscapeQuote(sb.ToString(), "'", "'"));

               // A null result becomes 0; any other value is converted with Convert.ToInt32.
               if (Result != null)
               {
                return Convert.ToInt32(Result);
                  
               }
                return 0;
            }
            catch(SqlException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                sb = null;
            }
        }
        #endregion
       #region " private Function "
        /// <summary>
        /// This function helps create tempTable
        /// </summary>
        /// <param name="parameters">Parameters holding the selected customers</param>
        /// <param name="accountJoinClause">Receives the join clause for the temporary table</param>
        private void CreateTemporaryTables(DBParameters parameters, ref string accountJoinClause)
        {
            string dbName = "";
            DataView tempCustomers = null;
            IDbConnection conn = null;
            CommonLib commonLibSQLDAL = null;
            try
            {
                conn = dataLib.GetConnection();
                // The TempCustomer value must be a DataView or null; any other type makes the cast
                // throw InvalidCastException.
                tempCustomers=(DataView)parameters.Item("TempCustomer").Value ;
                
                    commonLibSQLDAL = new CommonLib(dataLib);
                    dbName = DBSettings.AppDBName(dataLib.DBInUse);

                // Only a non-null view with at least one row leads CommonLib to create
                // #TempMember, with LookUpID passed as the column name; the builders' joins for
                // FilterType 1 and 2 read IDFld from that table.
                if ((tempCustomers != null)&&(tempCustomers.Count > 0))
                {
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempMember", tempCustomers, "LookUpID");
                }
            
            }
            catch(SqlException sqlEx)
            {
               throw sqlEx ;
            }
            catch
            {
                throw ;
            }
          }

          #endregion Temp Tables
    }
}
