namespace ENUM
{
    /// <summary>
    /// status of a mission; 1 is cleared and not yet claimed.
    /// </summary>
    public enum MissionStatus
    {
        Clear = 1,
    }

    /// <summary>
    /// Tabs of the relationship popup.
    /// </summary>
    public enum IntimacyTabs
    {
        Relationship = 0,
        Sound = 1,
    }

    /// <summary>
    /// Sound effect ids, played by name.
    /// </summary>
    public enum Sound_Effect_list
    {
        sys_ui_con02,
    }
}
