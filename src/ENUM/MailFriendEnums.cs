namespace ENUM
{
    /// <summary>
    /// state of a mail, with the values of MAIL_STATUS.
    /// </summary>
    public enum MailState
    {
        WAIT_READ = 0,
        READ = 1,
        RECEIVED = 2,
    }

    /// <summary>
    /// mail_type of a mail, with the values of MAIL_TYPE.
    /// </summary>
    public enum MailType
    {
        SYSTEM = 1,
    }

    /// <summary>
    /// Look of a friend slot. Every member but None names a child object of the slot and of the
    /// mail panel's bottom bar, so no other members may be added.
    /// </summary>
    public enum FRIEND_ONESLOT_TYPE
    {
        None,
        FriendList,
        AddFriend,
        VerifyFriend,
    }

    /// <summary>
    /// What the ChangeName popup renames.
    /// </summary>
    public enum ChangeNameType
    {
        Guild,
    }
}
