/*
 * Declares the numbers for asset classes and investment types in this namespace.
 */
using System;
using Bralerio.Shared.VMGold.WM;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    #region AssetClassID Enum
    /// <summary>
    /// This enum has no access modifier, so it is internal to its assembly. Values run implicitly
    /// from Stock 1 to PMS 12, and inserting a member renumbers every later one.
    /// </summary>
    enum AssetClassID
    {
        Stock = 1,
        MutualFund,
        ULIPPolicies,
        Bullion,
        FDANDBonds,
        RecurringDeposit,
        OtherInvestment,
        LifeInsurance,
        HealthInsuranceCover,
        OtherInsurance,
        PPF,
        PMS
	}
    #endregion
	
	#region InvestmentType Enum
    /// <summary>
    /// Enum to hold the Investment Type 
    /// </summary>
    public enum InvestmentType
    {
        FixedDepositAndBonds = 1,
        RecurringDeposits,
        PPF
    }
    #endregion	
}
