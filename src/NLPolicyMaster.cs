/*
 * Exposes NLPolicy operations to callers through the IDEMasterDetailDAL and INLDAL interfaces by
 * forwarding every call to a fresh NLPolicy built on the same DataLib. Each method constructs its
 * own NLPolicy, so nothing passes between calls except the data library handed to the constructor.
 * Results and exceptions come back unchanged, because the catch blocks rethrow with a bare throw,
 * which keeps the original stack trace.
 */
using System;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.DataAccess;
using System.Data;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class NLPolicyMaster:IDEMasterDetailDAL,INLDAL
    {
        /// <summary>
        /// Data library given at construction and passed to each NLPolicy; nothing replaces it
        /// afterwards.
        /// </summary>
        private DataLib dataLib = null;
        public NLPolicyMaster(DataLib dataLibrary)
        {
            this.dataLib = dataLibrary;
        }

        public bool DeleteMasterDetail(object primaryKey)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.DeleteMasterDetail(primaryKey));                
            }
            catch
            {
                throw;                
            }
            
        }

        /// <summary>
        /// The key is passed through untyped, so NLPolicy alone decides how to read it.
        /// </summary>
        public DataSet GetDetailData(Object primaryKey)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.GetDetailData(primaryKey));
            }
            catch
            {
                throw;
            }            

        }

        public DataRow GetMasterRow(Object primaryKey)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.GetMasterRow(primaryKey));                
            }
            catch
            {
                throw;
            }
        }

        public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.SaveMasterDetail(masterRow, detailData));                
            }
            catch
            {
                throw;                
            }
        }

        /// <summary>
        /// Forwards to NLPolicy.SaveUNPolicyDetail, a save path separate from SaveMasterDetail that
        /// takes the same master row and detail set.
        /// </summary>
        public bool SaveUNPolicyDetail(DataRow masterRow, DataSet detailData)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.SaveUNPolicyDetail(masterRow, detailData));

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns NLPolicy's validation result for the master row as it is.
        /// </summary>
        public bool ValidateMasterDetail(System.Data.DataRow masterDetail)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.ValidateMasterDetail(masterDetail));
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Both report-style queries take ProcessParameters rather than a key and return whatever
        /// NLPolicy produces.
        /// </summary>
        public DataTable GetPortfolioData(Bralerio.Shared.Report.ProcessParameters parameters)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.GetPortfolioData(parameters));

            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Forwards to GetNonLifePolicyDetails; the public name here differs from the one on
        /// NLPolicy.
        /// </summary>
        public DataSet GetDetailsData(Bralerio.Shared.Report.ProcessParameters parameters)
        {
            NLPolicy nlPolicy = null;
            try
            {
                nlPolicy = new NLPolicy(this.dataLib);
                return (nlPolicy.GetNonLifePolicyDetails(parameters));
            }
            catch
            {
                throw;
            }
        }
    }
}
