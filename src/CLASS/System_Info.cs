/*
 * Two plain holders with defaults. A new TimeLeftInfo counts as already timed out, with zero time
 * left, an empty display string and the current local time. A new PlayerExpLvData starts at level
 * 1 with 0 exp and no level-up animation pending.
 */
using ElneRo;
using UnityEngine;
using System;


namespace CLASS
{
    public class TimeLeftInfo
    {
        public DateTime dateTime;
        public TimeSpan timeSpan;
        public string displayString;
        public bool timeOut;

        public TimeLeftInfo()
        {
            dateTime = DateTime.Now;
            timeSpan = TimeSpan.Zero;
            displayString = string.Empty;
            timeOut = true;
        }
    }

    public class PlayerExpLvData
    {
        public int oldExp;
        public int oldLv;
        public bool needShowLvUpAnimation;

        public PlayerExpLvData()
        {
            oldExp = 0;
            oldLv = 1;
            needShowLvUpAnimation = false;
        }
    }
}
