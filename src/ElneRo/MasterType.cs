namespace ElneRo
{
    /// <summary>
    /// The master data tables and the trans (text) table, each downloaded and versioned on its own.
    /// </summary>
    public enum MasterType
    {
        Sometimes,
        Month,
        Idle,
        Daily,
        Char,
        Seldom,
        Trans,
    }
}
