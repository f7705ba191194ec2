/*
 * Implements IDEMasterDetailDAL and INLDAL by forwarding each call to a new Bullion built over the
 * stored DataLib and returning its result unchanged. Because each method creates its own Bullion,
 * only the DataLib is kept between calls, and exceptions reach the caller as Bullion throws them.
 */
using System.Data;

using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
   public class BullionMaster : IDEMasterDetailDAL, INLDAL
   {
      /// <summary>
      /// This DataLib is handed to every Bullion this class creates, so all calls run against the
      /// same connection settings and DBInUse.
      /// </summary>
      DataLib dataLib = null;


      public BullionMaster(DataLib dataLibrary)
      {

         Bullion bullion = null;

         // Only the DataLib is kept; each method builds the Bullion it calls.
         this.dataLib = dataLibrary;

         if (bullion == null)
         {

            bullion = new Bullion(dataLibrary);
         }
      }

      /// <summary>
      /// To get the Master Row.
      /// </summary>
      /// <param name="primaryKey"></param>
      /// <returns></returns>
      public DataRow GetMasterRow(object primaryKey)
      {

         Bullion bullion = null;
         try
         {

            // A new Bullion per call is cheap because it holds nothing but the DataLib reference.
            bullion = new Bullion(this.dataLib);
            return bullion.GetMasterRow(primaryKey);

         }
         catch
         {
            throw;
         }

      }

      /// <summary>
      /// To get the Report Table Data
      /// </summary>
      public DataTable GetPortfolioData(ProcessParameters parameters)
      {

         Bullion bullion = null;
         try
         {

            bullion = new Bullion(this.dataLib);
            return bullion.GetPortfolioData(parameters);

         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To get the Review Details.
      /// </summary>
      public DataSet GetDetailsData(ProcessParameters parameters)
      {
         Bullion bullion = null;
         try
         {
            bullion = new Bullion(this.dataLib);
            return bullion.GetDetailsData(parameters);

         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To Delete the MasterDetail Using the Primary Key.
      /// </summary>
      public bool DeleteMasterDetail(object primaryKey)
      {

         Bullion bullion = null;
         try
         {

            bullion = new Bullion(this.dataLib);
            return bullion.DeleteMasterDetail(primaryKey);
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To get the Detail Data.
      /// </summary>
      public DataSet GetDetailData(object primaryKey)
      {
         Bullion bullion = null;
         try
         {

            bullion = new Bullion(this.dataLib);
            return bullion.GetDetailData(primaryKey);
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To save a MasterDetail into the database.
      /// </summary>
      public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
      {
         Bullion bullion = null;
         try
         {
            bullion = new Bullion(this.dataLib);
            // masterRow is passed by reference, so on insert the new BullionID that Bullion writes
            // into it is visible to this method's caller.
            return bullion.SaveMasterDetail(masterRow, detailData);
         }
         catch
         {
            throw;
         }
      }
   }
}
