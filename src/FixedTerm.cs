/*
 * Reads, saves and deletes a member's fixed-income investment records through stored procedures
 * run on the shared DataLib. Each procedure name is qualified with the common database name and
 * the object owner. GetMasterRow and GetDetailData load the master row and four detail tables for
 * one investment id. SaveMasterDetail writes the master row first, reads back the id generated for
 * a new investment, and passes that id to SaveFixedIncomeTransaction, SaveCertificateDetails and
 * its own document loop; each detail row's RowStatus column decides whether it is saved or
 * deleted. CopyTempFiles copies or removes a document file under the configured application folder
 * and returns the relative path stored with the document.
 */
using System;
using System.Linq;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.VMGold.WM;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.Report;
using System.IO;
using System.Configuration;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
	/// <summary>
	/// FixedTerm Class - To set and get the values of FixedTerm
	/// </summary>
	internal class FixedTerm
	{
		#region "constant Values"
		///<summary>
		///To retrieve Fixed deposits transaction
		///</summary>
		private const string DEPOSIT_TABLE = "DepositsTable";

		///<summary>
		///To retrieve the Fixed deposits withdrawal data
		///</summary>
		private const string WITHDRAWAL_TABLE = "WithdrawalsTable";

		///<summary>
		///To retrieve the document information
		///</summary>
		private const string DOCUMENT_TABLE = "DocumentTable";

		///<summary>
		///To retrieve the Certificate information
		///</summary>
		private const string Certificate_TABLE = "CertificateTable";

		#endregion

		#region "Global Variables"

		///<summary>Globale variable used to establish the connection with the database.</summary> 
		private DataLib dataLib = null;
		///<summary>Globale variable used to passs the parameters to the Stored procedures.</summary> 
		private IDbDataParameter[] iDbParameters = null;
		#endregion

		#region "Constructors"
		/// <summary>
		/// Only stores the data library; nothing is opened or checked here, so a null argument
		/// fails later, on the first call that uses it.
		/// </summary>
		public FixedTerm(DataLib dataLibrary)
		{
			this.dataLib = dataLibrary;
		}
		#endregion

		#region IMasterDetailBase Members
		///<summary>
		///To delete the  investment deposits.
		///</summary>		
		///<returns>Boolean value</returns>
		///<param name="PrimaryKey">Primary Key object</param>
		public bool DeleteMasterDetail(object primaryKey)
		{

			IDbDataParameter[] oParam = null;
			string strProcName = "";
			DBParameters dbParam = null;
			try
			{
				// The key is expected to be a DBParameters whose first item holds the investment
				// id; any other type makes this cast throw InvalidCastException.
				dbParam = (DBParameters)primaryKey;

				oParam = new IDbDataParameter[1];
				oParam[0] = this.dataLib.CreateParameter("@inveID", DbType.Int32, dbParam.Item(0).Value);

				// Procedure names are built as database.owner.procedure, so the call reaches the
				// common database whichever database the connection opened.
				strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDeleteFixedIncoInve";

				dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, oParam);

				// Returns true whenever the procedure runs without an exception, so a caller
				// learns of a failure only through the rethrown exception and never through a
				// false result.
				return true;
			}
			catch (SqlException sqlExp)
			{
				throw sqlExp;
			}
			catch
			{
				throw;
			}
			finally
			{
				oParam = null;
			}
		}

		///<summary>
		///To retrieve the detail data based on the key.
		///</summary>
		///<param name="PrimaryKeys">Indicates the InveID</param>
		///<returns>DataSet object</returns>
		public DataSet GetDetailData(object primaryKey)
		{
			DataSet dataSet = null;
			DataTable depositsTable = null;
            DataTable withdrawalsTable = null;
            DataTable documentTable = null;
            DataTable certificateTable = null;

			string strProcName = "";
			int inveID = 0;
			DBParameters dbParam = null;
			try
			{
				// The loaded tables are collected into a new DataSet, so the caller receives a
				// single object with four named tables.
				dataSet = new DataSet();

				this.iDbParameters = new IDbDataParameter[1];

				dbParam = (DBParameters)primaryKey;

				// A null key is allowed here and leaves the id at 0, so the four procedures run
				// with @inveID = 0, which gives the empty shape of each table for a new
				// investment.
				if (primaryKey != null)
				{
					inveID = Convert.ToInt32(dbParam.Item(0).Value);
				}

				// The same single parameter array is passed to all four procedures below, so each
				// of them receives the same @inveID value.
				this.iDbParameters[0] = this.dataLib.CreateParameter("@inveID", DbType.Int32, inveID);

				strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFixedIncomeDepositsGet";
				// Only the first result table of each procedure is kept, and it is renamed to the
				// name SaveMasterDetail looks for later.
				depositsTable = this.dataLib.ExecuteDataset(CommandType.StoredProcedure, strProcName, iDbParameters).Tables[0];
				depositsTable.TableName = DEPOSIT_TABLE;

				strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFixedIncomeWithdrawalsGet";
				withdrawalsTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, strProcName, iDbParameters).Tables[0];
				withdrawalsTable.TableName = WITHDRAWAL_TABLE;

				strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFIScheTranDocuDetaGet";
				documentTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, strProcName, iDbParameters).Tables[0];
				documentTable.TableName = DOCUMENT_TABLE;

				strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCertificateDataGet";
				certificateTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, strProcName, iDbParameters).Tables[0];
				certificateTable.TableName = Certificate_TABLE;


				// A DataTable can belong to only one DataSet, and these tables still belong to the
				// DataSets returned by ExecuteDataset, so adding them directly would throw;
				// copying gives detached tables with the same schema and rows.
				DataTable dTable1 = depositsTable.Copy();
				DataTable dTable2 = withdrawalsTable.Copy();
				DataTable dTable3 = documentTable.Copy();
				DataTable dTable4 = certificateTable.Copy();

				dataSet.Tables.Add(dTable1);
				dataSet.Tables.Add(dTable2);
				dataSet.Tables.Add(dTable3);
				dataSet.Tables.Add(dTable4);
				

				return dataSet;
			}
			catch (SqlException sqlExp)
			{
				throw sqlExp;
			}
			catch
			{
				throw;
			}
		}

		///<summary>
		///To retrieve the master row data based on the primary key.
		///</summary>		
		///<returns>DataRow object</returns>
		///<param name="PrimaryKey">Primary Key object</param>
		public DataRow GetMasterRow(object primaryKey)
		{
			DataTable dTable = null;
			DBParameters dbParam = null;
			DataRow dRow = null;
			string strProcName = "";
			try
			{
				dbParam = (DBParameters)primaryKey;

				this.iDbParameters = new IDbDataParameter[1];

				// Unlike GetDetailData, a null key is not handled here: dbParam is null and the
				// Item call throws.
				this.iDbParameters[0] = this.dataLib.CreateParameter("@inveID", DbType.Int32, dbParam.Item(0).Value);

				strProcName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFixedIncomeScheGet";
				dTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, strProcName, iDbParameters).Tables[0];

				// When no row matches, a new row is made from the table's schema but is not added
				// to the table, so its InveID stays DBNull; SaveMasterDetail reads that as a new
				// investment and inserts it.
				if (dTable.Rows.Count > 0)
				{
					dRow = dTable.Rows[0];
				}
				else
				{
					dRow = dTable.NewRow();
				}

				return dRow;
			}
			catch (SqlException sqlExp)
			{
				throw sqlExp;
			}
			catch
			{
				throw;
			}
		}

		///<summary>
		///To save the master and detail data.
		///</summary>		
		///<returns>Boolean value</returns>
		///<param name="masterRow">DataRow object</param>
		///<param name="detailData">DataSet object</param>
		public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
		{
			bool isInvestmentSave = false;
			string strProcName = "";
			int vInveID = 0;
			DataTable dTable = null;
			int membID = 0;
			string poliNumb = string.Empty;
			int docID = 0;

			try
			{
				// MembID must be present and convertible; it is also used later for the document
				// folder and the document master save.
				membID = Convert.ToInt32(masterRow["MembID"]);

				// DBNull in InveID marks a new investment; the id goes to the procedure as 0 and
				// the procedure sends the real id back in the same parameter.
				if (masterRow["InveID"] == System.DBNull.Value)
				{
					isInvestmentSave = true;
					vInveID = 0;
				}
				else
				{
					vInveID = Convert.ToInt32(masterRow["InveID"]);
				}

				// The array has 51 slots, one for each parameter filled in below; the procedure
				// reads them by name, so their order in the array does not matter.
				this.iDbParameters = new IDbDataParameter[51];

				strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFixedIncomeScheMastSave";

				this.iDbParameters[0] = this.dataLib.CreateParameter("@MembID", DbType.Int32, masterRow["MembID"]);
				this.iDbParameters[1] = this.dataLib.CreateParameter("@scheCode", DbType.Int32, masterRow["ScheCode"]);
				this.iDbParameters[2] = this.dataLib.CreateParameter("@amount", DbType.Double, masterRow["Amount"]);
				this.iDbParameters[3] = this.dataLib.CreateParameter("@depoFreq", DbType.String, masterRow["DepoFreq"]);
				this.iDbParameters[4] = this.dataLib.CreateParameter("@inveDesc", DbType.String, masterRow["InveDesc"]);
				this.iDbParameters[5] = this.dataLib.CreateParameter("@openDate", DbType.DateTime, masterRow["OpenDate"]);
				this.iDbParameters[6] = this.dataLib.CreateParameter("@term", DbType.Int32, masterRow["Term"]);
				this.iDbParameters[7] = this.dataLib.CreateParameter("@termUnit", DbType.String, masterRow["TermUnit"]);
				this.iDbParameters[8] = this.dataLib.CreateParameter("@inteRateType", DbType.String, masterRow["InteRateType"]);
				this.iDbParameters[9] = this.dataLib.CreateParameter("@inteRate", DbType.Double, masterRow["InteRate"]);
				this.iDbParameters[10] = this.dataLib.CreateParameter("@incoMode", DbType.String, masterRow["IncoMode"]);
				this.iDbParameters[11] = this.dataLib.CreateParameter("@compMode", DbType.String, masterRow["CompMode"]);
				this.iDbParameters[12] = this.dataLib.CreateParameter("@matuDate", DbType.DateTime, masterRow["MatuDate"]);
				this.iDbParameters[13] = this.dataLib.CreateParameter("@matuAmou", DbType.Double, masterRow["MatuAmou"]);
				this.iDbParameters[14] = this.dataLib.CreateParameter("@shorRema", DbType.String, masterRow["ShorRema"]);
				this.iDbParameters[15] = this.dataLib.CreateParameter("@refeNumb", DbType.String, masterRow["RefeNumb"]);
				this.iDbParameters[16] = this.dataLib.CreateParameter("@demaAccoID", DbType.Int32, masterRow["DemaAccoID"]);
				this.iDbParameters[17] = this.dataLib.CreateParameter("@holdType", DbType.String, masterRow["HoldType"]);
				this.iDbParameters[18] = this.dataLib.CreateParameter("@joinHold", DbType.String, masterRow["JoinHold"]);
				this.iDbParameters[19] = this.dataLib.CreateParameter("@nominee", DbType.String, masterRow["Nominee"]);
				this.iDbParameters[20] = this.dataLib.CreateParameter("@inveStat", DbType.String, masterRow["InveStat"]);
				this.iDbParameters[21] = this.dataLib.CreateParameter("@brokerName", DbType.String, masterRow["BrokerName"]);
				this.iDbParameters[22] = this.dataLib.CreateParameter("@addr1", DbType.String, masterRow["Addr1"]);
				this.iDbParameters[23] = this.dataLib.CreateParameter("@addr2", DbType.String, masterRow["Addr2"]);
				this.iDbParameters[24] = this.dataLib.CreateParameter("@addr3", DbType.String, masterRow["Addr3"]);
				this.iDbParameters[25] = this.dataLib.CreateParameter("@addr4", DbType.String, masterRow["Addr4"]);
				this.iDbParameters[26] = this.dataLib.CreateParameter("@teleNumb", DbType.String, masterRow["TeleNumb"]);
				this.iDbParameters[27] = this.dataLib.CreateParameter("@contName", DbType.String, masterRow["ContName"]);
				this.iDbParameters[28] = this.dataLib.CreateParameter("@contMobi", DbType.String, masterRow["ContMobi"]);
				this.iDbParameters[29] = this.dataLib.CreateParameter("@emaiID", DbType.String, masterRow["EmaiID"]);
				this.iDbParameters[30] = this.dataLib.CreateParameter("@paidupto", DbType.DateTime, masterRow["PaidUpto"]);
				this.iDbParameters[31] = this.dataLib.CreateParameter("@RegiNo", DbType.String, masterRow["RegiNo"]);
				this.iDbParameters[32] = this.dataLib.CreateParameter("@InveID", DbType.Int32, vInveID);
				// InputOutput lets spFixedIncomeScheMastSave send back the id of an inserted
				// investment in this parameter.
				iDbParameters[32].Direction = ParameterDirection.InputOutput;
				this.iDbParameters[33] = this.dataLib.CreateParameter("@contMobi2", DbType.String, masterRow["ContMobi2"]);
				this.iDbParameters[34] = this.dataLib.CreateParameter("@NoOfDays", DbType.Int16, masterRow["NoOfDays"]);
				this.iDbParameters[35] = this.dataLib.CreateParameter("@SaleChanID", DbType.Int32, masterRow["SaleChanID"]);
				this.iDbParameters[36] = this.dataLib.CreateParameter("@BankBran", DbType.String, masterRow["BankBran"]);
				this.iDbParameters[37] = this.dataLib.CreateParameter("@ChequeNo", DbType.String, masterRow["ChequeNo"]);
				this.iDbParameters[38] = this.dataLib.CreateParameter("@MonthlyIncome", DbType.Decimal, masterRow["MonthlyIncome"]);
				this.iDbParameters[39] = this.dataLib.CreateParameter("@PaymentMode", DbType.String, masterRow["PaymentMode"]);
				this.iDbParameters[40] = this.dataLib.CreateParameter("@AccoNumb", DbType.String, masterRow["AccoNumb"]);
				this.iDbParameters[41] = this.dataLib.CreateParameter("@IncomeScheBankBran", DbType.String, masterRow["IncomeScheBankBran"]);
				this.iDbParameters[42] = this.dataLib.CreateParameter("@GuarName", DbType.Int32, masterRow["GuarName"]);
				this.iDbParameters[43] = this.dataLib.CreateParameter("@InterestPayable", DbType.Int32, masterRow["InterestPayable"]);
				this.iDbParameters[44] = this.dataLib.CreateParameter("@RBIFrist", DbType.Int32, masterRow["RBIfirstInterestPayable"]);
				this.iDbParameters[45] = this.dataLib.CreateParameter("@Ext10", DbType.Boolean, masterRow["Ext10"]);
				this.iDbParameters[46] = this.dataLib.CreateParameter("@ExtOpt", DbType.Boolean, masterRow["ExtOpt"]);
				this.iDbParameters[47] = this.dataLib.CreateParameter("@MatuDate5", DbType.DateTime, masterRow["MatuDate5"]);
				this.iDbParameters[48] = this.dataLib.CreateParameter("@MatuAmou5", DbType.Decimal, masterRow["MatuAmou5"]);
				this.iDbParameters[49] = this.dataLib.CreateParameter("@InterestPayableDate", DbType.String, masterRow["InterestPayableDate"]);
				this.iDbParameters[50] = this.dataLib.CreateParameter("@joinhold2", DbType.String, masterRow["JoinHold2"]);
				

				// Both branches run the same procedure with the same parameters; they differ only
				// in that the insert branch copies the returned id back into the master row.
				if (isInvestmentSave)
				{
					dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);
					if (isInvestmentSave && masterRow["InveID"] != null)
					{
						// Writing the new id into the master row before the detail saves matters
						// because each detail save below reads InveID from this row, so a new
						// investment's detail rows are saved under the id just created.
						masterRow["InveID"] = Convert.ToInt32(iDbParameters[32].Value);
					}
				}
				else
				{
					dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);
				}

				if (detailData != null)
				{
					// DataTableCollection returns null for a name it does not hold, so a missing
					// table or an empty one is skipped rather than raising an error.
					if (detailData.Tables[DEPOSIT_TABLE] != null && detailData.Tables[DEPOSIT_TABLE].Rows.Count > 0)
					{
						SaveFixedIncomeTransaction(detailData.Tables[DEPOSIT_TABLE], Convert.ToInt32(masterRow["InveID"]), SITranType.Deposit);
					}

					if (detailData.Tables[WITHDRAWAL_TABLE] != null && detailData.Tables[WITHDRAWAL_TABLE].Rows.Count > 0)
					{
						SaveFixedIncomeTransaction(detailData.Tables[WITHDRAWAL_TABLE], Convert.ToInt32(masterRow["InveID"]), SITranType.Withdrawal);
					}

					// Certificates are saved after deposits and withdrawals, and documents are
					// saved last of all.
					if (detailData.Tables[Certificate_TABLE] != null && detailData.Tables[Certificate_TABLE].Rows.Count > 0)
					{
						SaveCertificateDetails(detailData.Tables[Certificate_TABLE], Convert.ToInt32(masterRow["InveID"]));

					}
					// The document table needs no row count check; a table with no rows simply
					// skips the loop below.
					dTable = detailData.Tables[DOCUMENT_TABLE];

					string strDoc = string.Empty;
					// Read again from the master row, so for a new investment this is the id
					// returned by the master save and not the 0 set earlier.
					vInveID = Convert.ToInt32(masterRow["InveID"]);

					//To check whether the grid is empty, if the grid has no data, then the documentTable might be null
					if (dTable != null)
					{

						// Each row is either saved or deleted according to RowStatus; every status
						// other than Deleted, unchanged rows included, goes down the save path.
						foreach (DataRow dr in dTable.Rows)
						{
							//To save the new records and modified records in the document mast table and map table
							if (Convert.ToInt16(dr["RowStatus"]) != (int)RowStatus.Deleted)
							{
								// poliNumb stays empty in this method, so the policy segment of
								// the folder is empty; the returned relative path becomes
								// @DocuPath and is empty when the temp file does not exist.
								strDoc = CopyTempFiles(Convert.ToString(dr["TempDocuPath"]), membID, poliNumb, false);
								isInvestmentSave = false;
								// The flag is reused here for documents: a DocuID that is DBNull
								// or 0 marks a new document, which after its master save also
								// needs a mapping row.
								if (dr["DocuID"] == System.DBNull.Value || (Convert.ToInt32(dr["DocuID"])) == 0)
								{
									isInvestmentSave = true;
								}
								strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFIScheTranDocuMastSave";

								this.iDbParameters = new IDbDataParameter[11];

								this.iDbParameters[0] = this.dataLib.CreateParameter("@DocuDate", DbType.DateTime, dr["DocuDate"]);
								this.iDbParameters[1] = this.dataLib.CreateParameter("@RefeNumb", DbType.String, dr["RefeNumb"]);
								this.iDbParameters[2] = this.dataLib.CreateParameter("@DocuDesc", DbType.String, dr["DocuDesc"]);
								this.iDbParameters[3] = this.dataLib.CreateParameter("@Document", DbType.String, dr["Document"]);
								this.iDbParameters[4] = this.dataLib.CreateParameter("@DocuPath", DbType.String, strDoc);
								this.iDbParameters[5] = this.dataLib.CreateParameter("@MainFolderID", DbType.String, dr["MainFolderID"]);
								this.iDbParameters[6] = this.dataLib.CreateParameter("@ParentFolderID", DbType.String, dr["ParentFolderID"]);
								this.iDbParameters[7] = this.dataLib.CreateParameter("@FileID", DbType.String, dr["FileID"]);
								this.iDbParameters[8] = this.dataLib.CreateParameter("@ModiBy", DbType.Int16, dr["ModiBy"]);
								this.iDbParameters[9] = this.dataLib.CreateParameter("@MembID", DbType.Int32, membID);
								// InputOutput lets the procedure return the DocuID, which for a
								// new document is the id it just created.
								this.iDbParameters[10] = this.dataLib.CreateParameter("@DocuID", DbType.Int32, dr["DocuID"]);
								this.iDbParameters[10].Direction = ParameterDirection.InputOutput;

								this.dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);
								// This id is read before the parameter array is replaced for the
								// mapping call, which would otherwise discard it.
								docID = Convert.ToInt32(iDbParameters[10].Value);
								//To save the data into the map table, if the  record is new
								if (isInvestmentSave)
								{
									strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFIScheTranDocuMappSave";
									this.iDbParameters = new IDbDataParameter[3];

									this.iDbParameters[0] = this.dataLib.CreateParameter("@DocuID", DbType.Int32, docID);
									this.iDbParameters[1] = this.dataLib.CreateParameter("@InveID", DbType.Int32, vInveID);
									// The mapping id goes in as DBNull and is marked InputOutput,
									// but its returned value is not read afterwards.
									this.iDbParameters[2] = this.dataLib.CreateParameter("@FIScheDocuMappID", DbType.Int32, DBNull.Value);
									iDbParameters[2].Direction = ParameterDirection.InputOutput;

									this.dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);
								}
							}
							//To save the delete records in the document table and map table.
							else if (Convert.ToInt16(dr["RowStatus"]) == (int)RowStatus.Deleted)
							{
								// A deleted row that never got a DocuID was never stored, so it
								// needs neither a file removal nor database deletes.
								if (!(dr["DocuID"] == DBNull.Value))
								{
									// With isDelete set, the file in the member folder that has
									// the temp file's name is removed, but only while the temp
									// file itself still exists.
									CopyTempFiles(Convert.ToString(dr["TempDocuPath"]), membID, poliNumb, true);
									strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFIScheTranDocuMastDelete";
									this.iDbParameters = new IDbDataParameter[1];
									this.iDbParameters[0] = this.dataLib.CreateParameter("@DocuID", DbType.Int32, dr["DocuID"]);

									// The document master row is deleted before its mapping row,
									// and both are deleted by the same DocuID.
									this.dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);

									strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFIScheTranDocuMappDelete";
									this.iDbParameters = new IDbDataParameter[1];
									this.iDbParameters[0] = this.dataLib.CreateParameter("@DocuID", DbType.Int32, dr["DocuID"]);

									this.dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);
								}
							}
						}
					}
				}
				// Reaching this line means every master, detail and document call succeeded; any
				// failure on the way is rethrown, and steps already run are not undone here.
				return true;
			}
			catch (SqlException sqlExp)
			{
				throw sqlExp;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// To Save the Member Documents
		/// </summary>
		/// <returns>string</returns>
		private string CopyTempFiles(string path, int membID, string poliNumb, bool isDelete)
		{
			string strMembDocuPath = string.Empty;
			string strSourceFileName = string.Empty;
			string strDestFileName = string.Empty;
			string strMemberDocPath = string.Empty;

			DirectoryInfo dirInfo = null;
			try
			{


				// When the source path does not exist nothing is copied or deleted and the method
				// returns an empty string.
				if (File.Exists(path))
				{
					// Absolute target folder: the ApplicationFolder setting, then
					// Documents\Customer Docs, then a folder named from the database name and
					// member id joined by an underscore, then the policy number.
					strMembDocuPath = ConfigurationManager.AppSettings["ApplicationFolder"] + "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(this.dataLib.DBInUse) + "_" + membID.ToString()) + "\\" + poliNumb + "\\";
					dirInfo = new DirectoryInfo(strMembDocuPath);

					//TO check whether the directory exists or not; if the directory is not exists, then create.
					if (!dirInfo.Exists)
					{
						// Create makes the whole folder chain, so a first document for a member
						// also creates that member's folder.
						dirInfo.Create();
					}

					//To refresh the Directory Info object, which should be called before checking file exists or not.
					dirInfo.Refresh();
					// Refresh is needed because DirectoryInfo caches Exists, which would still say
					// false after Create and so skip the copy below.
					strDestFileName = dirInfo.FullName;
					strSourceFileName = Path.GetFileName(path);
					strDestFileName = Path.Combine(strDestFileName, strSourceFileName);
					strMemberDocPath = "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(this.dataLib.DBInUse)) + "_" + membID.ToString() + "\\" + poliNumb + "\\" + strSourceFileName;

					if (isDelete)
					{
						if (File.Exists(strDestFileName))
						{
							File.Delete(strDestFileName);
						}
					}
					else
					{
						//This check is needed, if the Load performed on the same record, Since it was found that the file will be removed, if the file was not modified.
						if (dirInfo.Exists)
						{
							// Overwrite is true, so saving a document again with the same file
							// name replaces the earlier copy rather than throwing.
							File.Copy(path, strDestFileName, true);
						}
					}
				}

			}
			catch
			{
				throw;
			}
			// Returned in both the copy and the delete case; the delete caller ignores it.
			return strMemberDocPath;
		}
		#endregion

		#region IOtherAssetsPortfolio Members

		public DataTable GetPortfolioData(ProcessParameters parameters)
		{
			int groupID = 0;
			int membID = 0;
            int investorType = 0;
			string strSQLQuery = "";
			DataTable dataTable = null;
			try
			{
                // The parameter collection must hold GroupID, MembID and InvestorType items with
                // values convertible to Int32.
                groupID = Convert.ToInt32(parameters.Item("GroupID").Value);
                membID = Convert.ToInt32(parameters.Item("MembID").Value);
                investorType = Convert.ToInt32(parameters.Item("InvestorType").Value);

                // The three values are converted to integers before being joined into the command
                // text, so each one enters the text only as digits with an optional minus sign.
                strSQLQuery = "EXECUTE " + DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spOtherInvestmentPortFolioGet " + groupID.ToString() + "," + membID.ToString() + "," + investorType.ToString();

				dataTable = this.dataLib.GetDataTable(strSQLQuery, CommandType.Text);
			}
			catch (SqlException sqlEx)
			{
				throw sqlEx;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return dataTable;
		}

		#endregion
        #region Save Fixed Income Transaction

        internal bool SaveFixedIncomeTransaction(DataTable depositsTable, int inveID, SITranType siTranType)
        {

            bool isFixedInvestmentTranSave = false;
            int invTranID = 0;
            string strProcName = "";
            try
            {
                // Every row whose RowStatus is not Unchanged is selected here, including rows
                // marked Deleted, so those rows also pass through the save procedure before the
                // delete loop below.
                foreach (DataRow dr in depositsTable.Select("RowStatus <> " + Convert.ToByte(RowStatus.Unchanged).ToString()))
                {
                    isFixedInvestmentTranSave = false;
                    invTranID = 0;
                    // The array is rebuilt for each row because the previous row's procedure call
                    // may already have written a returned id into its last slot.
                    iDbParameters = new IDbDataParameter[11];

                    iDbParameters[0] = this.dataLib.CreateParameter("@tranType", DbType.String, dr["TranType"]);
                    iDbParameters[1] = this.dataLib.CreateParameter("@tranDate",DbType.DateTime,dr["TranDate"]);
                    iDbParameters[2] = this.dataLib.CreateParameter("@amount", DbType.Double, dr["Amount"]);

                    // Only deposits send a transaction mode and only withdrawals send a receipt
                    // type; the other side receives DBNull, so the withdrawal table needs no
                    // TranModeID column and the deposit table no ReceTypeID column.
                    if (siTranType == SITranType.Deposit)
                    {
                        iDbParameters[3] = this.dataLib.CreateParameter("@tranMode", DbType.Int32, dr["TranModeID"]);
                    }
                    else
                    {
                        iDbParameters[3] = this.dataLib.CreateParameter("@tranMode", DbType.Int32, DBNull.Value);
                    }

                    iDbParameters[4] = this.dataLib.CreateParameter("@tranRefeNumb", DbType.String, dr["TranRefeNumb"]);
                    iDbParameters[5] = this.dataLib.CreateParameter("@bankName", DbType.String, dr["BankName"]);
                    iDbParameters[6] = this.dataLib.CreateParameter("@bankAccountNo", DbType.String, dr["BankAccountNo"]);

                    if (siTranType == SITranType.Withdrawal)
                    {
                        iDbParameters[7] = this.dataLib.CreateParameter("@receType", DbType.String, dr["ReceTypeID"]);
                    }
                    else
                    {
                        iDbParameters[7] = this.dataLib.CreateParameter("@receType", DbType.String, DBNull.Value);
                    }

                    iDbParameters[8] = this.dataLib.CreateParameter("@shorRema", DbType.String, dr["ShorRema"]);

                    //In case of new record inveTranID will be null
                    if (dr["InveTranID"] == System.DBNull.Value)
                    {
                        isFixedInvestmentTranSave = true;
                    }
                    else
                    {
                        // A stored id of 0 is handled like DBNull, so both mark the row as new and
                        // the procedure is asked to insert it.
                        invTranID = Convert.ToInt32(dr["InveTranID"]);
                        if (invTranID == 0)
                            isFixedInvestmentTranSave = true;
                    }
                    iDbParameters[9] = this.dataLib.CreateParameter("@inveID", DbType.Int32, inveID);
                    iDbParameters[10] = this.dataLib.CreateParameter("@inveTranID", DbType.Int32, invTranID);
                    // InputOutput lets the procedure return the id of an inserted transaction,
                    // which is then written back to the row.
                    iDbParameters[10].Direction = ParameterDirection.InputOutput;

                    strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFixedIncomeScheTranSave"; ;

                    dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);

                    if (isFixedInvestmentTranSave)
                    {
                        // Writing the id back into the caller's table lets a later save of the
                        // same table update this row instead of inserting it again.
                        dr["InveTranID"] = Convert.ToInt32(iDbParameters[10].Value);
                    }
                }

                //Delete covering Parameters.
                foreach (DataRow dr in depositsTable.Select("RowStatus = " + Convert.ToByte(RowStatus.Deleted).ToString()))
                {
                    // A deleted row with a DBNull id is still sent, with id 0.
                    invTranID = 0;
                    if (!(dr["InveTranID"] == DBNull.Value))
                    {
                        invTranID = Convert.ToInt32(dr["InveTranID"]);
                    }

                    iDbParameters = new IDbDataParameter[1];
                    iDbParameters[0] = this.dataLib.CreateParameter("@invTranID", DbType.Int32, invTranID);

                    strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFixedIncomeScheTranDelete";

                    dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);
                }
                return true;
            }
            catch (SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Certificate Details

        /// <summary>
        /// Sends each added or modified certificate range and then each deleted one to the same procedure.
        /// The RowStatus parameter selects the action.
        /// </summary>
        internal bool SaveCertificateDetails(DataTable certificateTable, int inveID)
        {
            
            string strProcName = "";
            try
            {

                // This filter leaves out both unchanged and deleted rows, so only added or
                // modified certificate ranges are sent by the first loop.
                foreach (DataRow dr in certificateTable.Select("RowStatus <> " + Convert.ToByte(RowStatus.Unchanged).ToString() + " AND RowStatus <> " + Convert.ToByte(RowStatus.Deleted).ToString()))
                {

                    iDbParameters = new IDbDataParameter[8];

                    // The new or changed rows take the investment id from the argument, which for
                    // a new investment is the id just returned by the master save.
                    iDbParameters[0] = this.dataLib.CreateParameter("@InveID", DbType.String, inveID);
                    iDbParameters[1] = this.dataLib.CreateParameter("@RegiNumb", DbType.Int32, dr["RegiNumb"]);
                    iDbParameters[2] = this.dataLib.CreateParameter("@NoOfCertificates", DbType.Int32, dr["NoOfCertificates"]);
                    iDbParameters[3] = this.dataLib.CreateParameter("@CertNumbFrom", DbType.String, dr["CertNumbFrom"]);
                    iDbParameters[4] = this.dataLib.CreateParameter("@CertNumbUpto", DbType.String, dr["CertNumbUpto"]);
                    iDbParameters[5] = this.dataLib.CreateParameter("@Denomination", DbType.String, dr["Denomination"]);
                    // A RowStatus of 0 is sent for every added or modified row, so the procedure
                    // sees no difference between an insert and an update.
                    iDbParameters[6] = this.dataLib.CreateParameter("@RowStatus", DbType.Int32, 0);
                    iDbParameters[7] = this.dataLib.CreateParameter("@FISchID", DbType.Int32, dr["FISchID"]);


                    strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSaveCertDetaPostInvest"; ;

                    dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);

                }

                foreach (DataRow dr in certificateTable.Select("RowStatus = " + Convert.ToByte(RowStatus.Deleted).ToString()))
                {
                    iDbParameters = new IDbDataParameter[8];

                    // Deleted rows take the investment id from their own InveID column, not from
                    // the argument, so that column must be filled in for them.
                    iDbParameters[0] = this.dataLib.CreateParameter("@InveID", DbType.String, dr["InveID"]);
                    iDbParameters[1] = this.dataLib.CreateParameter("@RegiNumb", DbType.Int32, dr["RegiNumb"]);
                    iDbParameters[2] = this.dataLib.CreateParameter("@NoOfCertificates", DbType.Int32, dr["NoOfCertificates"]);
                    iDbParameters[3] = this.dataLib.CreateParameter("@CertNumbFrom", DbType.String, dr["CertNumbFrom"]);
                    iDbParameters[4] = this.dataLib.CreateParameter("@CertNumbUpto", DbType.String, dr["CertNumbUpto"]);
                    iDbParameters[5] = this.dataLib.CreateParameter("@Denomination", DbType.String, dr["Denomination"]);
                    // The numeric value of RowStatus.Deleted tells the procedure to remove the
                    // range identified by the other values.
                    iDbParameters[6] = this.dataLib.CreateParameter("@RowStatus", DbType.Int32, (int)RowStatus.Deleted);
                    iDbParameters[7] = this.dataLib.CreateParameter("@FISchID", DbType.Int32, dr["FISchID"]);


                    strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSaveCertDetaPostInvest"; ;

                    dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);
                }

                return true;
            }
            catch (SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Asks spCheckCertificateNo how many records already use the given reference number for
        /// this investment.
        /// </summary>
        public bool CheckDuplicate(int inveID, string refeNumb)
        {
            bool isDuplicate = false;
            try
            {
                string strProcName = DBSettings.CommonDBName(this.dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCheckCertificateNo"; ;
                iDbParameters = new IDbDataParameter[3];
                iDbParameters[0] = this.dataLib.CreateParameter("@InveID", DbType.Int32, inveID);
                iDbParameters[1] = this.dataLib.CreateParameter("@refeNumb", DbType.String, refeNumb);
                // The count starts at 0 and is InputOutput, so the procedure returns the number of
                // matches in it.
                iDbParameters[2] = this.dataLib.CreateParameter("@DuplCount", DbType.Int32, 0);
                
                iDbParameters[2].Direction = ParameterDirection.InputOutput;

                this.dataLib.ExecuteNonQuery(CommandType.StoredProcedure, strProcName, iDbParameters);

                // The returned value is converted to Int16 and then widened to int.
                int duplCount = Convert.ToInt16(iDbParameters[2].Value);

                // Any count above zero means a duplicate, so a count of 1 returns true and a count
                // of 0 returns false.
                if (duplCount > 0)
                {
                    isDuplicate = true;
                }
                else
                {
                    isDuplicate = false;
                }
            }
            catch
            {
                throw;
            }
            return isDuplicate;
        }
    }
}
