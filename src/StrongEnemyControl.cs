/*
 * Displays one strong cave enemy, keyed by stage number, and starts its special fight.
 * SetEnemyInfo resolves the stage's first enemy group through daily stage data ("cave_" + stage)
 * and monthly enemy group data. It shows the group's first enemy with its level, name and battle
 * value, plus the remaining fight count from the current cave state. Every frame the expiry
 * countdown is refreshed, and the object despawns to the pool once time runs out. The start button
 * asks the server to begin the fight; on success the stage is recorded, SetSceneAction is given
 * the Cave panel type, and the Gameplay scene is loaded asynchronously.
 */
using UnityEngine;
using System.Collections;
using ElneRo;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StrongEnemyControl : MonoBehaviour, IReset
{
    public GameObject enemy_Obj;
    public Text name_Text;
    public Text power_Text;
    public Text time_Text;
    public Text tip_Text;//可翻駁次數

    public GameObject start_Btn;
    /// <summary>
    /// Empty until SetEnemyInfo runs, and Update does nothing while it is empty.
    /// </summary>
    string m_stage;

    // Use this for initialization
    void Start()
    {
        EventListener.Get(start_Btn).onClick = Onclick;
    }

    // Update is called once per frame
    void Update()
    {
        if (Utility.StringCheck(m_stage))
        {
            // The expiry is read from the current cave data every frame, so a refreshed cave state
            // changes the countdown without another SetEnemyInfo call.
            CLASS.TimeLeftInfo timeLeftInfo = GameManager.Instance.CheckTimeLeft(GameAPI.Instance.GetCave_Current().enemy_list.GetData(m_stage).expired_at);
            time_Text.text = Localization.GetString("001000043") + ":" + timeLeftInfo.displayString;
            if (timeLeftInfo.timeOut == true)
            {
                // Returned under the "strongEnemy_Obj" pool tag once the countdown reports
                // timeOut.
                PoolManager.Instance.Despawn("strongEnemy_Obj", gameObject);
            }
            else {
                time_Text.text = timeLeftInfo.displayString;
            }

        }
    }
    public void Reset()
    {
        // Only the enemy display is cleared; m_stage and the texts keep their values.
        enemy_Obj.GetComponent<SimpleEnemy>().Reset();
    }
    public void SetEnemyInfo(string stage)
    {
        m_stage = stage;

        // The lookup path is stage_data["cave_" + stage].ene_group[0], which gives a group key
        // into enemy_group_data; that group's enemy_list[0] supplies the id and level. Example:
        // stage "5" reads "cave_5".
        enemy_Obj.GetComponent<SimpleEnemy>().SetEnemyInfo((string)GameAPI.Instance.GetMaster_Data_Month().enemy_group_data.GetData((string)GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData("cave_" + stage).ene_group[0]).enemy_list[0].id, (int)GameAPI.Instance.GetMaster_Data_Month().enemy_group_data.GetData((string)GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData("cave_" + stage).ene_group[0]).enemy_list[0].lv);
        name_Text.text = DataManager.Instance.GetCharacterName(GameAPI.Instance.GetMaster_Data_Month().enemy_group_data.GetData((string)GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData("cave_" + stage).ene_group[0]).enemy_list[0].id);
        power_Text.text = Localization.GetString("036000119") + GameAPI.Instance.GetMaster_Data_Month().enemy_group_data.GetData((string)GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData("cave_" + stage).ene_group[0]).battle_value;
        // The remaining fight count comes from the current cave state, not from master data.
        tip_Text.text = Localization.GetString("031000039") + GameAPI.Instance.GetCave_Current().enemy_list.GetData(stage).last_fight_count;
        Utility.GetComponent<Text>(start_Btn, "Btn_Text").text = Localization.GetString("026000052");
    }

    private void Onclick(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        // m_stage is converted to an int for the request, and OnSpecialFightStart receives the
        // result.
        GameAPI.Instance.Cave_Special_Fight_Start(Utility.LoadInt(m_stage), OnSpecialFightStart);
    }

    #region API CALLBACK
    void OnSpecialFightStart(bool isSuccess, int errorCode, object mobj)
    {
        // On failure this callback does nothing.
        if (isSuccess) {
            // Both the stage ID and the last entered stage are recorded as "cave_" + stage with
            // the Cave stage type before the scene loads.
            DataManager.Instance.SetStageID("cave_" + m_stage);
            DataManager.Instance.SetLastEnteredStageInfo("cave_" + m_stage, ENUM.StageType.Cave);
            GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.Cave);
            StartCoroutine(LoadScene());
        }
    }
    #endregion

    IEnumerator LoadScene()
    {
        // Loads the Gameplay scene by name and yields one frame at a time until isDone; nothing
        // follows completion.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

    }
}
