/// <summary>
/// Names used in more than one place.
/// </summary>
public static class ConstString
{
    /// <summary>
    /// Sound effect names for AudioManager.PlayEffect.
    /// </summary>
    public static class AudioPath
    {
        public const string SYS_UI_CON02 = "sys_ui_con02";
    }
}
