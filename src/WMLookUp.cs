/*
 * Resolves a WMLookUpType to a DataTable. For most types it runs a stored procedure and keeps its
 * first result table; for Term it builds a numbered table in memory. GetLookUp switches on the
 * type, reads named values from the DBParameters collection, turns them into typed parameters and
 * builds a three-part procedure name. Most names use the common database chosen by DBInUse, while
 * the combination lookups use the system database name. Values are fetched by name, so their order
 * in the collection does not matter but the names must match exactly. A type with no case returns
 * null.
 */
using System;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.WM;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.DataAccess; 
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    internal partial class WMLookUp
    {

        /// <summary>
        /// Set once by the constructor and used both to build names, through DBInUse, and to
        /// execute every procedure.
        /// </summary>
        DataLib dataLibrary = null;
        internal WMLookUp(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #region NonBatch
        /// <summary>
        /// Only Customers, CustomersPOAHolder, AssetType, GoldPurity and SilverPurity read no
        /// parameters, so only those cases accept a null collection.
        /// </summary>
        internal DataTable GetLookUp(  WMLookUpType wmLookUpType, DBParameters parameters)
        {
            IDbDataParameter[] parameterArr = null;
            string stroutput = string.Empty;
            DataTable dataTableLookUP = null;
            object membID = null;
            object combID = null;

            try
            {
                switch (wmLookUpType)
                {
                    case WMLookUpType.DematBankAccount:
                        {
                            // A null or DBNull MembID is sent as 0 rather than as a database null;
                            // for example, DBNull.Value becomes @membId = 0.
                            membID = parameters.Item("MembID").Value;
                            if(membID == null || membID ==DBNull.Value)
                                membID = 0;

                            parameterArr = new IDbDataParameter[1];
                            parameterArr[0] = dataLibrary.CreateParameter("@membId", DbType.Int32, membID);
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetDematBankAccounts";
                            // Only the first table of the returned DataSet is used; any further
                            // result sets are dropped.
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }

                    // No parameters are read, so this procedure runs with no arguments, as do the
                    // other parameterless cases below.
                    case WMLookUpType.Customers:
                        {
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookUpCustomers";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput).Tables[0];
                            break;
                        }
                    case WMLookUpType.ScripCodes:
                        {
                            // There are two routes. With exactly two parameters and trantype equal
                            // to "IsBond" or "IsStock" (compared case-sensitively),
                            // spSTNSEScripCodes gets the search text and the type. Anything else
                            // also sends DematAccoID, to SPSTNSEGetScripCodes. For example,
                            // {SearchStr, trantype="IsStock"} takes the first route, while adding
                            // DematAccoID makes the count 3 and takes the second. trantype must be
                            // present and non-null, because its ToString is called.
                            if (parameters.Count == 2 && (parameters.Item("trantype").Value.ToString() == "IsBond" || parameters.Item("trantype").Value.ToString() == "IsStock"))
                            {  
                                parameterArr = new IDbDataParameter[2];
                                parameterArr[0] = dataLibrary.CreateParameter("@searchStr", DbType.String, parameters.Item("SearchStr").Value);
                                parameterArr[1] = dataLibrary.CreateParameter("@trantype", DbType.String, parameters.Item("trantype").Value);
                                stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTNSEScripCodes";
                                dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            }
                            else
                            {
                                parameterArr = new IDbDataParameter[3];
                                parameterArr[0] = dataLibrary.CreateParameter("@searchStr", DbType.String, parameters.Item("SearchStr").Value);
                                // DematAccoID is bound as Int32, so the fallback route needs that
                                // named value in the collection.
                                parameterArr[1] = dataLibrary.CreateParameter("@DematAccoID", DbType.Int32, parameters.Item("DematAccoID").Value);
                                parameterArr[2] = dataLibrary.CreateParameter("@trantype", DbType.String, parameters.Item("trantype").Value);
                                stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SPSTNSEGetScripCodes";
                                dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            }
                            break;
                        }
                    case WMLookUpType.BCScripCodes:
                        {
                            // Same two-route choice as ScripCodes, but against spSTBSEScripCodes
                            // and SPSTBSEGetScripCodes.
                            if (parameters.Count == 2 && (parameters.Item("trantype").Value.ToString() == "IsBond" || parameters.Item("trantype").Value.ToString() == "IsStock"))
                            {
                                parameterArr = new IDbDataParameter[2];
                                parameterArr[0] = dataLibrary.CreateParameter("@searchStr", DbType.String, parameters.Item("SearchStr").Value);
                                parameterArr[1] = dataLibrary.CreateParameter("@trantype", DbType.String, parameters.Item("trantype").Value);
                                stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTBSEScripCodes";
                                dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            }
                            else
                            {
                                parameterArr = new IDbDataParameter[3];
                                parameterArr[0] = dataLibrary.CreateParameter("@searchStr", DbType.String, parameters.Item("SearchStr").Value);
                                parameterArr[1] = dataLibrary.CreateParameter("@DematAccoID", DbType.Int32, parameters.Item("DematAccoID").Value);
                                parameterArr[2] = dataLibrary.CreateParameter("@trantype", DbType.String, parameters.Item("trantype").Value);
                                stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SPSTBSEGetScripCodes";
                                dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            }
                            break;
                        }
                    case WMLookUpType.GetPPFAccountDetails:
                        {
                            parameterArr = new IDbDataParameter[1];
                            // Only SearchStr is read here; no member or account value is passed to
                            // this procedure.
                            parameterArr[0] = dataLibrary.CreateParameter("@searchStr", DbType.String, parameters.Item("SearchStr").Value);
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetPPFAccounts";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }
                    case WMLookUpType.BankAccount:
                        {
                            parameterArr = new IDbDataParameter[1];
                            // The BankName value is passed unchanged as a string to
                            // spLookUpBrokMast; this is the only case that binds a bank name.
                            parameterArr[0] = dataLibrary.CreateParameter("@BankName", DbType.String, parameters.Item("BankName").Value);
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookUpBrokMast";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }
                    case WMLookUpType.DPDematAccount:
                        {
                            // Same 0 default for a null or DBNull MembID as DematBankAccount, but
                            // against spLookUpDematAccounts.
                            membID = parameters.Item("MembID").Value;
                            if (membID == null || membID == DBNull.Value)
                                membID = 0;

                            parameterArr = new IDbDataParameter[1];
                            parameterArr[0] = dataLibrary.CreateParameter("@membId", DbType.Int32, membID);
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookUpDematAccounts";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }
                    case WMLookUpType.CustomersPOAHolder:
                        {
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookUpCustomersWithGroup";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput).Tables[0];
                            break;
                        }
                    case WMLookUpType.AssetType:
                        {
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spAssetType";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput).Tables[0];
                            break;
                        }
                    case WMLookUpType.GoldPurity:
                        {
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGoldPurity";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput).Tables[0];
                            break;
                        }
                    case WMLookUpType.SilverPurity:
                        {
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSilverPurity";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput).Tables[0];
                            break;
                        }
                    case WMLookUpType.CombinationDetails:
                        {
                            combID = parameters.Item("CombID").Value;
                            parameterArr = new IDbDataParameter[1];
                            // CombID is passed unchanged as Int32, with no default when it is
                            // null.
                            parameterArr[0] = dataLibrary.CreateParameter("@combID", DbType.Int32, combID);
                            // Unlike the other cases, the database part is DBSettings.SysDBName,
                            // which does not vary with DBInUse.
                            stroutput = DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".spLookUpCombDeta";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput,parameterArr).Tables[0];
                            break;
                        }
                        //CombDetaForInsert
                    case Bralerio.Shared.VMGold.WM.WMLookUpType.CombDetaForInsert:
                        {
                            // Runs the same procedure with the same @combID as CombinationDetails,
                            // so the two types return the same rows for the same CombID.
                            combID = parameters.Item("CombID").Value;
                            parameterArr = new IDbDataParameter[1];
                            parameterArr[0] = dataLibrary.CreateParameter("@combID", DbType.Int32, combID);
                            stroutput = DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".spLookUpCombDeta";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }
                    case Bralerio.Shared.VMGold.WM.WMLookUpType.Term:
                        {
                            int lmTerm = 5;
                            // Convert.ToInt32 turns "12" or 12 into 12 and a null into 0, which
                            // gives an empty table; DBNull or non-numeric text throws.
                            lmTerm = Convert.ToInt32(parameters.Item("Termupto").Value);
                            dataTableLookUP = GetTerm(lmTerm);
                            break;
                        }
                    case Bralerio.Shared.VMGold.WM.WMLookUpType.PreviousInsurer:
                        {
                            parameterArr = new IDbDataParameter[2];
                            // Two named values, MembID and ProdGrouID, are both bound as Int32 and
                            // passed unchanged; unlike the demat cases, a null MembID gets no 0
                            // default.
                            parameterArr[0] = dataLibrary.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
                            parameterArr[1] = dataLibrary.CreateParameter("@ProdGrouID", DbType.Int32, parameters.Item("ProdGrouID").Value);
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLPrevPoliGet";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }
                    case Bralerio.Shared.VMGold.WM.WMLookUpType.NLProductLookup:
                        {
                            parameterArr = new IDbDataParameter[1];
                            // MembID is passed unchanged here too, with no 0 default.
                            parameterArr[0] = dataLibrary.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNonLifePolicyLookup";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }
                    case Bralerio.Shared.VMGold.WM.WMLookUpType.CompanyWiseRatesLookup:
                        {
                            parameterArr = new IDbDataParameter[1];
                            parameterArr[0] = dataLibrary.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
                            stroutput = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInvestorWiseCompanyNameLookup";
                            dataTableLookUP = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, stroutput, parameterArr).Tables[0];
                            break;
                        }
                }
            }
            catch (SqlException Ex)
            {
                throw Ex;               
            }
            catch { throw; }
            return dataTableLookUP;
        }
         
        /// <summary>
        /// Builds rows 1 through termupto, each with the same number in LookUpID and
        /// LookUpDescription; for example, termupto 3 gives rows 1, 2 and 3. A termupto of 0 or
        /// less skips the loop and returns an empty table with just the two columns.
        /// </summary>
        private DataTable GetTerm(int termupto)
        {

            DataTable dataTableRet = null;
            DataRow dr = null;
            try
            {
                dataTableRet = new DataTable();

                // Columns added without a type default to string, so each integer i is stored as
                // its text, for example "3".
                dataTableRet.Columns.Add("LookUpID");
                dataTableRet.Columns.Add("LookUpDescription");
                for (int i = 1; i <= termupto; i++)
                {
                    dr = dataTableRet.NewRow();

                    dr["LookUpID"] = i;
                    dr["LookUpDescription"] = i;

                    dataTableRet.Rows.Add(dr);
                }

                // Marks the added rows Unchanged, so the returned table reports no pending
                // changes.
                dataTableRet.AcceptChanges();


            }
            catch
            {
                throw;
            }
            return dataTableRet;
        }
        #endregion 
        
    }
}
