namespace Bralerio.Shared.VMGold
{
    /// <summary>
    /// Names of the databases and the object owner that the data-access code qualifies its
    /// objects with. All of them resolve to the database in use.
    /// </summary>
    public static class DBSettings
    {
        public const string DBObjectOwner = "dbo";

        /// <summary>The system database; production names it in the host's settings.</summary>
        public static string SysDBName
        {
            get { return "VMGoldSys"; }
        }

        public static string AppDBName(string dbInUse)
        {
            return dbInUse;
        }

        public static string CommonDBName(string dbInUse)
        {
            return dbInUse;
        }
    }

    /// <summary>
    /// State of a detail row as the screens send it: 0 unchanged, 1 new, 2 changed, 3 deleted.
    /// </summary>
    public enum RowStatus
    {
        Unchanged = 0,
        Deleted = 3,
        DeletedRow = Deleted,
        Delete = Deleted
    }
}
