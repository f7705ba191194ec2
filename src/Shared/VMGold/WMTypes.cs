namespace Bralerio.Shared.VMGold.WM
{
    /// <summary>Lists served by LookUpMaster.</summary>
    public enum CommonLookUpType
    {
        TransactionMaster,
        InvestmentStatus,
        InvestmentType,
        InstallmentFreq,
        TermUnit,
        InterestOption,
        CompoundingModes,
        PaymentModes,
        NonLifeInsurer,
        NLInsurerWisePolypType,
        NLInsureAndPolicyTypeWiseProduct,
        FIWithdrawalType,
        ScripLookup
    }

    /// <summary>Lists served by WMLookUpMaster.</summary>
    public enum WMLookUpType
    {
        DematBankAccount,
        Customers,
        ScripCodes,
        BCScripCodes,
        GetPPFAccountDetails,
        BankAccount,
        DPDematAccount,
        CustomersPOAHolder,
        AssetType,
        GoldPurity,
        SilverPurity,
        CombinationDetails,
        CombDetaForInsert,
        Term,
        PreviousInsurer,
        NLProductLookup,
        CompanyWiseRatesLookup
    }

    /// <summary>The form whose table summary view is asked for; its values are the forms' ids.</summary>
    public enum TableSummaryViewFormType
    {
    }

    /// <summary>Kind of a fixed-term transaction row.</summary>
    public enum SITranType
    {
        Deposit,
        Withdrawal
    }
}

namespace Bralerio.Shared.VMGold.MF
{
    /// <summary>Whether an XIRR is taken for a whole group or for one member.</summary>
    public enum XIRRType
    {
        IsGroupWise,
        IsMemberWise
    }
}

namespace Bralerio.Shared.Report
{
    /// <summary>Values the report screens pass.</summary>
    public class ReportEntity
    {
        public enum ConsolidatedPortfolioSummaryFilterBy
        {
            MemberWise = 1,
            GroupWise = 2
        }
    }
}
