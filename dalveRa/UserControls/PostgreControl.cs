namespace dalveRa.UserControls
{
    /// <summary>
    /// Company settings for a PostgreSQL database.
    /// </summary>
    public class PostgreControl : DatabaseSettingsControl
    {
        public PostgreControl()
            : base("Postgre SQL", "postgre", 5432)
        {
        }
    }
}
