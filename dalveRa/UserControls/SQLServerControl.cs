namespace dalveRa.UserControls
{
    /// <summary>
    /// Company settings for a SQL Server database.
    /// </summary>
    public class SQLServerControl : DatabaseSettingsControl
    {
        public SQLServerControl()
            : base("SQL Server", "sqlserver", 1433)
        {
        }
    }
}
