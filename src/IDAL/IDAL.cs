/*
 * Declares the data-access contracts, which hold no logic of their own. They cover records fetched
 * as a master row and saved alone or with a DataSet of detail tables, lookup readers chosen by
 * enum, and report readers. Records and results travel as DataRow, DataTable and DataSet. Inputs
 * travel as DBParameters, ProcessParameters, plain ids or an object key whose shape each
 * implementation settles.
 */
namespace Bralerio.AppServices.DataAccess.IDAL.VMGold
{
    using System.Data;

    /// <summary>A record kept as one master row.</summary>
    public interface IDEMasterDAL
    {
        /// <summary>
        /// primaryKey is typed object, so the shape of the key is left to the implementing class.
        /// </summary>
        DataRow GetMasterRow(object primaryKey);
        bool SaveMaster(DataRow masterRow);
    }

    /// <summary>A record kept as a master row with detail tables.</summary>
    public interface IDEMasterDetailDAL
    {
        DataRow GetMasterRow(object primaryKey);
        DataSet GetDetailData(object primaryKey);
        bool SaveMasterDetail(DataRow masterRow, DataSet detailData);
    }
}

namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.WM
{
    using System;
    using System.Data;
    using Bralerio.Shared;
    using Bralerio.Shared.Report;
    using Bralerio.Shared.VMGold.WM;

    /// <summary>Marks the wealth-management holdings and reports.</summary>
    public interface INLDAL
    {
    }

    public interface ILookUpDAL
    {
        DataTable GetLookUp(CommonLookUpType lookUpType, DBParameters parameters);
        /// <summary>
        /// The overloads differ only in the DBParameters argument, which serves lists that need
        /// filter values and lists that need none.
        /// </summary>
        DataTable GetLookUp(CommonLookUpType lookUpType);
    }

    public interface IWMLookUpDAL
    {
        DataTable GetLookUp(WMLookUpType wmLookUpType);
        DataTable GetLookUp(WMLookUpType wmLookUpType, DBParameters parameters);
        DataTable GetLookUp(TableSummaryViewFormType lookUpType);
    }

    public interface ICommonMethodsDAL
    {
        int GetSchemeTransactionsCount(ProcessParameters parameters);
        DataTable CalculateMaturityAmount(ProcessParameters parameters);
        DataTable GetInvestmentSchemeTransactions(int scheCode);
    }

    public interface IFISingleInvestment
    {
        /// <summary>
        /// Returns a single row, the rate of scheme scheCode for investmentDate.
        /// </summary>
        DataRow GetFISingleInvestmentRate(int scheCode, DateTime investmentDate);
    }

    public interface IFTInvestmentMaturityTableViewDAL
    {
        DataTable GetTableViewRecord(DBParameters parameters);
        DataTable GetTablePageView(DBParameters parameters);
        DataTable GetTableViewPageData(DBParameters parameters);
    }

    public interface IPPFAccountMaturityReportDAL
    {
        DataTable GetPPFAccountMaturityReportDetails(DBParameters parameters);
        DataTable GetPPFAccountMaturityDetails(DBParameters parameters);
        int GetPPFAccountMaturityRecordCount(DBParameters parameters);
    }

    public interface IPPFTransactionReportDAL
    {
        DataTable GetPPFTransaction(DBParameters parameters);
        DataTable GetPPFDetailTrans(DBParameters parameters);
        DataTable ProcessData(DBParameters parameters);
    }

    public interface IPrivateEquityTransactionDAL
    {
        DataSet GetDetailData(object PrivateEquityID);
        DataRow GetMasterRow(object PrimaryKey);
        bool SavePrivateEquityMast(DataRow masterRow);
        bool SavaPrivateEquityDetail(DataRow masterRow);
        bool DeletePrivateEquityDetail(object PrimaryKey);
        bool DeletePrivateEquityMast(object PrimaryKey);
        DataSet GetDetailPMS_ExcelExportData();
    }
}
