/*
 * Builds a stage summary for a result or preparation screen. Exp, team exp, gold, AP cost and the
 * SSS reward always come from daily master stage data. The star count, the drop list and the
 * SSS-claimed flag depend on mType. Main and Elite read the stage-entry response and the player's
 * stage progress. Cave, Coin, Exp and Challenge read their fight-start responses. Those responses
 * must already be held by GameAPI before construction, because every value is fetched through the
 * singletons as it is needed.
 */
using System.Linq;
using ElneRo;
using ENUM;

namespace CLASS
{
    public class StageInfo
    {
        public string stageId;
        /// <summary>
        /// This is set only for Main or Elite stages that are not event stages. In every other case
        /// it stays false.
        /// </summary>
        public bool isLastStageOfThisAreaType;
        public int playerExp;
        public int charExp;
        public int gold;
        public int apCost;
        public int starCount;
        public ItemInfo[] dropArray;
        /// <summary>
        /// This is set only in the Main and Elite branch. Every other stage type leaves it false.
        /// </summary>
        public bool sssRewardAlreadyGet;

        /// <summary>
        /// The object is created at field initialization so the constructor can fill its fields
        /// after the switch.
        /// </summary>
        public ItemInfo sssReward = new ItemInfo();

        public StageInfo(string _stageId, StageType mType)
        {
            stageId = _stageId;

            // The master values are cast to int, so any fractional part is truncated toward zero.
            playerExp = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).exp;
            charExp = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).team_exp;
            gold = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).gold;
            apCost = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).ap_cost;

            // StageType values without a case here leave starCount at 0 and dropArray at null.
            switch (mType)
            {
                case StageType.Main:
                case StageType.Elite:

                    starCount = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageId);
                    // Main and Elite drops never set lv, so each item's lv stays 0.
                    dropArray = new ItemInfo[ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Enter_Stage().stage_loot.Length];
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Enter_Stage().stage_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        dropArray[i].id = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Enter_Stage().stage_loot[i].reward_id;
                        dropArray[i].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Enter_Stage().stage_loot[i].reward_type;
                        dropArray[i].count = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Enter_Stage().stage_loot[i].quantity;
                    }

                    // Event stages take the SSS flag from event stage data, keyed by the string
                    // form of the stage's master type.
                    if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageId))
                    {
                        sssRewardAlreadyGet = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.
                                            GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.
                                                    GetData(stageId).type.ToString()).
                                            stage.GetData(stageId).
                                            sss_reward;
                    }
                    else
                    {
                        // Regular stages key the player's stage data by the numeric area type as a
                        // string. For example, an area type whose value is 2 becomes the key "2".
                        sssRewardAlreadyGet = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.
                                            GetData(((int)MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageId)).ToString()).
                                            stage.GetData(stageId).
                                            sss_reward;

                        // The stage counts as last when its id equals the final key that Last()
                        // returns from the area's data_Dict enumeration. Last() throws if that
                        // dictionary is empty.
                        isLastStageOfThisAreaType = stageId == MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.
                                                    GetData(((int)MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageId)).ToString()).
                                                    stage.
                                                    data_Dict.Keys.Last();
                    }

                    break;
                case StageType.Cave:

                    // Strips the prefix to form a key, so "cave_3" becomes "3".
                    string mName = stageId.Replace("cave_", string.Empty);

                    // Values above 1000 select the special cave fight response, and anything else
                    // selects the normal one. For example, 1001 picks special, while 1000 or the
                    // fallback 0 picks normal.
                    int value = Utility.LoadInt(mName, 0);

                    if (value > 1000)
                    {
                        // Cave stages have no star rating, so starCount is 0.
                        starCount = 0;
                        dropArray = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Special_Fight_Start().cave_loot.Length];
                        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Special_Fight_Start().cave_loot.Length; i++)
                        {
                            dropArray[i] = new ItemInfo();
                            dropArray[i].id = MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Special_Fight_Start().cave_loot[i].reward_id;
                            dropArray[i].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Special_Fight_Start().cave_loot[i].reward_type;
                            dropArray[i].count = MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Special_Fight_Start().cave_loot[i].quantity;
                            dropArray[i].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Special_Fight_Start().cave_loot[i].reward_lv;
                        }
                    }
                    else
                    {
                        starCount = 0;
                        dropArray = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_Start().cave_loot.Length];
                        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_Start().cave_loot.Length; i++)
                        {
                            dropArray[i] = new ItemInfo();
                            dropArray[i].id = MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_Start().cave_loot[i].reward_id;
                            dropArray[i].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_Start().cave_loot[i].reward_type;
                            dropArray[i].count = MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_Start().cave_loot[i].quantity;
                            dropArray[i].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_Start().cave_loot[i].reward_lv;
                        }
                    }
                    break;

                // Coin and Exp are handled identically. Both take their drops from the dungeon
                // fight-start loot with a star count of 0.
                case StageType.Coin:

                    starCount = 0;
                    dropArray = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length];
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        dropArray[i].id = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_id;
                        dropArray[i].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type;
                        dropArray[i].count = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
                        dropArray[i].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_lv;
                    }

                    break;

                case StageType.Exp:

                    starCount = 0;
                    dropArray = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length];
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        dropArray[i].id = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_id;
                        dropArray[i].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type;
                        dropArray[i].count = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
                        dropArray[i].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_lv;
                    }

                    break;
                // Challenge uses the same dungeon loot as Coin and Exp, but it also reads a star
                // count through GetSPStageStarCount.
                case StageType.Challenge:

                    starCount = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetSPStageStarCount(stageId);
                    dropArray = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length];
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        dropArray[i].id = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_id;
                        dropArray[i].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type;
                        dropArray[i].count = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
                        dropArray[i].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_lv;
                    }

                    break;
            }

            // This runs for every stage type after the switch. Only id, type and count are filled,
            // so the reward's lv stays 0.
            sssReward.id = (string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).sss_reward.id;
            // The type goes through int before the enum cast, so the master value must hold a
            // valid ItemOneSlotType number.
            sssReward.type = (ItemOneSlotType)(int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).sss_reward.type;
            sssReward.count = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).sss_reward.count;
        }
    }
}
