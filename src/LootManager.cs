/*
 * Turns the reward list from the current stage's server response into on-screen pickups. SetLoot
 * groups the rewards by type at stage start. CheckLoot, called as targets fall, rolls whether
 * chests and coins drop and deducts what it spawns. Each pickup is a pooled UI image that jumps
 * out from the hit point, waits, then flies to the coin or chest counter of the Gameplay_Main
 * panel, where onCoin or onChest reports its amount. Running tween sequences are kept in
 * m_SequenceList so speed changes from GameplayManager reach them. SetLoot must run before
 * CheckLoot, since it fetches the panel and resets the tables.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using ENUM;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;

public class LootManager : MonoBehaviourSingleton<LootManager>
{
    /// <summary>
    /// Receives the amount carried by one coin pickup when it reaches the counter; it can be
    /// fractional because SpawnCurrency splits totals evenly.
    /// </summary>
    public delegate void CoinDelegate(float count);
    public CoinDelegate onCoin;

    /// <summary>
    /// Receives the count of one chest pickup on arrival; chests are always spawned with a count of
    /// 1.
    /// </summary>
    public delegate void ChestDelegate(float count);
    public ChestDelegate onChest;

    /// <summary>
    /// One reward entry. Its quantity is lowered in place as CheckLoot hands out drops, so it holds
    /// what is still owed.
    /// </summary>
    public class Loot
    {
        public Loot(ItemOneSlotType _type, string _id, int _quantity)
        {
            type = _type;
            id = _id;
            quantity = _quantity;
        }
        /// <summary>
        /// The response-specific constructors all copy the same three fields and cast the numeric
        /// reward_type to ItemOneSlotType.
        /// </summary>
        public Loot(APIClass.Player_Enter_Stage.Stage_Loot loot)
        {
            type = (ItemOneSlotType)loot.reward_type;
            id = loot.reward_id;
            quantity = loot.quantity;
        }

        public Loot(APIClass.Cave_Fight_Start.Reward_Data loot)
        {
            type = (ItemOneSlotType)loot.reward_type;
            id = loot.reward_id;
            quantity = loot.quantity;
        }

        public Loot(APIClass.Dungeon_Fight_Start.Reward_Data loot)
        {
            type = (ItemOneSlotType)loot.reward_type;
            id = loot.reward_id;
            quantity = loot.quantity;
        }

        public Loot(APIClass.Cave_Special_Fight_Start.Reward_Data loot)
        {
            type = (ItemOneSlotType)loot.reward_type;
            id= loot.reward_id;
            quantity = loot.quantity;
        }

        public ItemOneSlotType type;
        public string id;
        public int quantity;
    }

    private Gameplay_Main m_MainScript;

    /// <summary>
    /// Rewards of the current stage grouped by type. Only Item and Currency entries are spawned;
    /// entries of other types are held but never used by CheckLoot.
    /// </summary>
    private Dictionary<ItemOneSlotType, List<Loot>> m_LootDict = new Dictionary<ItemOneSlotType, List<Loot>>();
    /// <summary>
    /// Passed to PoolManager.SpawnInList and pruned in Move when a pickup arrives.
    /// </summary>
    private List<GameObject> m_LootObjList = new List<GameObject>();
    private List<Sequence> m_SequenceList = new List<Sequence>();
    private readonly string OBJ_NAME = "LootManager_Obj";
    /// <summary>
    /// Fly speed toward the counter, in loot-container units per second, multiplied by
    /// GameplayManager.DeltaTime each frame.
    /// </summary>
    private readonly float SPEED = 2500f;

    /// <summary>
    /// Threshold used by ShouldDrop. It is reset to 30 in SetLoot and falls by 10 after each failed
    /// roll.
    /// </summary>
    private int m_Chance;

    public int LootCount => m_LootObjList.Count;

    protected override void OnAwake()
    {
        ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
    }

    /// <summary>
    /// Applies a new game speed to every loot tween still registered; sequences remove themselves
    /// from the list when they finish.
    /// </summary>
    private void OnSpeed(float speed)
    {
        foreach (Sequence sequence in m_SequenceList)
        {
            if (sequence != null)
                sequence.timeScale = speed;
        }
    }

    /*
    * Args: None
    * Return: None
    * Desc: 스테이지 루팅 리스트 생성
    */
    public void SetLoot()
    {
        // Fetches the panel that owns the counters Move flies to, then clears the previous stage's
        // tables and resets the drop threshold.
        m_MainScript = PanelManager.Instance.GetPanelScript<Gameplay_Main>(GamePanelType.Gameplay, PanelType.Main);

        m_LootDict.Clear();
        m_SequenceList.Clear();
        m_Chance = 30;
        // Each stage type reads its own server response. A missing response, an empty loot array
        // or a stage type not listed here leaves the table empty, so CheckLoot spawns nothing.
        switch ((StageType)(int)GameplayManager.Instance.StageData.type)
        {
            case StageType.Main:
                if(GameAPI.Instance.GetPlayer_Enter_Stage() != null)
                {
                    APIClass.Player_Enter_Stage.Stage_Loot[] loot = GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot;
                    if (loot != null && loot.Length > 0)
                    {
                        for (int i = 0; i < loot.Length; i++)
                        {
                            ItemOneSlotType type = (ItemOneSlotType)loot[i].reward_type;
                            if (!m_LootDict.ContainsKey(type))
                                m_LootDict.Add(type, new List<Loot>());

                            m_LootDict[type].Add(new Loot(loot[i]));
                        }
                    }
                }
                break;
            case StageType.Coin:
            case StageType.Exp:
            case StageType.Challenge:
                if (GameAPI.Instance.GetDungeon_Fight_Start() != null)
                {
                    APIClass.Dungeon_Fight_Start.Reward_Data[] loot = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot;
                    if (loot != null && loot.Length > 0)
                    {
                        for (int i = 0; i < loot.Length; i++)
                        {
                            ItemOneSlotType type = (ItemOneSlotType)loot[i].reward_type;
                            if (!m_LootDict.ContainsKey(type))
                                m_LootDict.Add(type, new List<Loot>());

                            m_LootDict[type].Add(new Loot(loot[i]));
                        }
                    }
                }
                break;
            case StageType.Cave:
                if(GameAPI.Instance.GetCave_Special_Fight_Start() != null || GameAPI.Instance.GetCave_Fight_Start() != null)
                {
                    // The last entered stage id, with its "cave_" prefix removed, is turned into a
                    // step number by Utility.LoadInt; steps above 1000 take their loot from the
                    // special cave response.
                    string stageId = DataManager.Instance.GetLastEnteredStageInfo().stageId;
                    int stageStep = Utility.LoadInt(stageId.Replace("cave_", string.Empty));
                    if (stageStep > 1000)
                    {
                        APIClass.Cave_Special_Fight_Start.Reward_Data[] loot = GameAPI.Instance.GetCave_Special_Fight_Start()?.cave_loot;
                        if (loot != null && loot.Length > 0)
                        {
                            for (int i = 0; i < loot.Length; i++)
                            {
                                ItemOneSlotType type = (ItemOneSlotType)loot[i].reward_type;
                                if (!m_LootDict.ContainsKey(type))
                                    m_LootDict.Add(type, new List<Loot>());

                                m_LootDict[type].Add(new Loot(loot[i]));
                            }
                        }
                    }
                    else
                    {
                        // Like the special branch, a missing response leaves the loot list empty.
                        APIClass.Cave_Fight_Start.Reward_Data[] loot = GameAPI.Instance.GetCave_Fight_Start()?.cave_loot;
                        if (loot != null && loot.Length > 0)
                        {
                            for (int i = 0; i < loot.Length; i++)
                            {
                                ItemOneSlotType type = (ItemOneSlotType)loot[i].reward_type;
                                if (!m_LootDict.ContainsKey(type))
                                    m_LootDict.Add(type, new List<Loot>());

                                m_LootDict[type].Add(new Loot(loot[i]));
                            }
                        }
                    }
                }
                break;
        }

        // The coin counter's maximum is the total coin quantity at stage start; for example,
        // entries of 300 and 500 give 800.
        if (m_LootDict.ContainsKey(ItemOneSlotType.Currency))
            m_MainScript.SetMaxCoinCount(m_LootDict[ItemOneSlotType.Currency].Sum(loot => loot.quantity));
    }

    /*
    * Args: 타겟의 위치(Vector2), 마지막 체크 여부(bool)
    * Return: None
    * Desc: 첫번째 오브젝트 파괴 시 체크
    */
    public void CheckLoot(Vector2 targetPos, bool isLast = false)
    {
        // On the final call each remaining chest entry spawns one chest and is zeroed, and all
        // coins still owed spawn in one burst. Reward types other than Item and Currency are
        // skipped.
        if(isLast)
        {
            foreach(ItemOneSlotType key in m_LootDict.Keys)
            {
                switch(key)
                {
                    case ItemOneSlotType.Item:
                        foreach (Loot loot in m_LootDict[key])
                        {
                            SpawnLoot(targetPos, key, 1);
                            loot.quantity = 0;
                        }

                        AudioManager.Instance.PlayEffect("bat_ph_co");
                        break;
                    case ItemOneSlotType.Currency:
                        float targetSum = m_LootDict[key].Sum(loot => loot.quantity);
                        SpawnCurrency(targetSum, targetPos);
                        break;
                }
            }
        }
        else
        {
            // Before the final call at most one chest drops per call. The first entry with
            // quantity left is spawned, zeroed and removed, and the loop stops at once so the
            // removal can't disturb the index.
            if (m_LootDict.ContainsKey(ItemOneSlotType.Item))
            {
                // ShouldDrop is rolled only when something is left, because && short-circuits.
                // Each roll moves the shared threshold, so the chest roll also changes the odds of
                // the coin roll that follows.
                if (m_LootDict[ItemOneSlotType.Item].Sum(loot => loot.quantity) > 0 && ShouldDrop())
                {
                    for(int i=0; i< m_LootDict[ItemOneSlotType.Item].Count; i++)
                    {
                        if (m_LootDict[ItemOneSlotType.Item][i].quantity > 0)
                        {
                            SpawnLoot(targetPos, ItemOneSlotType.Item, 1);
                            m_LootDict[ItemOneSlotType.Item][i].quantity = 0;

                            if (m_LootDict[ItemOneSlotType.Item][i].quantity <= 0)
                                m_LootDict[ItemOneSlotType.Item].Remove(m_LootDict[ItemOneSlotType.Item][i]);

                            break;
                        }
                    }
                    AudioManager.Instance.PlayEffect("bat_ph_co");
                }
            }

            if (m_LootDict.ContainsKey(ItemOneSlotType.Currency))
            {
                if (m_LootDict[ItemOneSlotType.Currency].Sum(loot => loot.quantity) > 0 && ShouldDrop())
                {
                    // Integer Range excludes its upper bound, so a drop takes 1 to total−1 coins;
                    // with a total of 1, Range(1,1) returns 1.
                    int value = UnityEngine.Random.Range(1, m_LootDict[ItemOneSlotType.Currency].Sum(loot => loot.quantity));
                    int div = value;
                    // Deducts the drop from the entries in order, carrying any shortfall forward.
                    // Entries of 300 and 500 with a drop of 450 become 0 (carry 150) and 350,
                    // which leaves 350 of the original 800.
                    for (int i = 0; i < m_LootDict[ItemOneSlotType.Currency].Count; i++)
                    {
                        int lootValue = m_LootDict[ItemOneSlotType.Currency][i].quantity - div;
                        div = lootValue < 0 ? Mathf.Abs(lootValue) : 0;
                        m_LootDict[ItemOneSlotType.Currency][i].quantity = lootValue < 0 ? 0 : lootValue;
                    }

                    SpawnCurrency(value, targetPos);
                }
            }
        }
    }

    /// <summary>
    /// Looks the container up by its scene path on every call; pickup positions and fly targets are
    /// expressed in its local space.
    /// </summary>
    public Transform GetLootTransform()
    {
        return GameObject.Find("MainCamera/Gameplay_Canvas/Loot").GetComponent<Transform>();
    }

    private bool ShouldDrop()
    {
        // Range(0,100) yields 0–99, so at a threshold of 30 the drop chance is 69%. Each miss
        // lowers the threshold by 10, giving 79%, then 89%, then 99% at 0, where the clamp holds
        // it. A hit resets the threshold to 30.
        bool shoulDrop = Random.Range(0, 100) > m_Chance;
        m_Chance = shoulDrop ? 30 : m_Chance - 10;
        m_Chance = Mathf.Clamp(m_Chance, 0, 100);
        return shoulDrop;
    }

    private void SpawnCurrency(float targetSum , Vector2 targetPos)
    {
        // Splits the total into 1 to 10 equal pickups, one for each 1000 after rounding: 500 gives
        // one pickup of 500, 3400 gives three of about 1133.3, and 25000 gives ten of 2500.
        float div = targetSum / 1000;
        int iter = div <= 1f ? 1 : div >= 10f ? 10 : Mathf.RoundToInt(div);

        AudioManager.Instance.PlayEffect("bat_ph_co");
        for (int i = 0; i < iter; i++)
        {
            SpawnLoot(targetPos, ItemOneSlotType.Currency, targetSum / iter);
        }
    }

    private void SpawnLoot(Vector2 targetPos, ItemOneSlotType type, float count)
    {
        // After reparenting into the loot container, the pooled object's local position, rotation
        // and scale are set explicitly.
        GameObject lootObj = PoolManager.Instance.SpawnInList(OBJ_NAME, "Prefabs/Loot", m_LootObjList);
        RectTransform tempRect = lootObj.GetComponent<RectTransform>();
        tempRect.SetParent(GetLootTransform());
        tempRect.localPosition = new Vector3(targetPos.x, targetPos.y, 0);
        tempRect.localRotation = Quaternion.Euler(Vector3.zero);
        tempRect.localScale = new Vector3(1, 1, 1);

        Image tempImage = lootObj.GetComponent<Image>();
        tempImage.sprite = type == ItemOneSlotType.Item ? SpriteManager.Instance.LoadSprite("battle_button_treasurechest1") : SpriteManager.Instance.LoadSprite("common_icon_coin");

        // An override-sorting canvas lets the OnUpdate below restack each pickup by its height.
        Canvas tempCanvas = lootObj.GetComponent<Canvas>();
        tempCanvas.overrideSorting = true;

        lootObj.SetActive(true);

        // The landing point is 50–150 units to the left or right, and either 50–100 above or 10–50
        // below the hit point.
        float xPos = Random.Range(0, 2) == 0 ? Random.Range(targetPos.x + 50, targetPos.x + 150) : Random.Range(targetPos.x - 150, targetPos.x - 50);
        float yPos = Random.Range(0, 2) == 0 ? Random.Range(targetPos.y + 50, targetPos.y + 100) : Random.Range(targetPos.y - 50, targetPos.y - 10);
        // Chests land upright. Coins spin up to a full turn, with a negative angle when landing to
        // the left and a positive one when landing to the right.
        float rotation = type == ItemOneSlotType.Item ? 0 : xPos < targetPos.x ? Random.Range(-360f, 0f) : Random.Range(0f, 360f);
        Sequence tempSequence = DOTween.Sequence();
        // The sequence starts at the current game speed and is registered so OnSpeed can retime
        // it. Its completion callback unregisters it before handing the pickup to Move.
        tempSequence.timeScale = GameplayManager.Instance.TimeScale;
        if (!m_SequenceList.Contains(tempSequence))
            m_SequenceList.Add(tempSequence);

        float duration = Random.Range(0.25f, 0.50f);
        tempSequence.Append(tempRect.DORotate(new Vector3(0, 0, rotation), duration, RotateMode.FastBeyond360))
                    .Join(tempRect.DOJumpAnchorPos(new Vector2(xPos, yPos), Random.Range(150, 300), 1, duration).SetEase(Ease.Linear))
                    .OnUpdate(() =>
                    {
                        // The sorting order follows the absolute rounded y position, so pickups
                        // farther from y = 0 draw on top.
                        int order = Mathf.RoundToInt(tempRect.anchoredPosition.y);
                        tempCanvas.sortingOrder = Mathf.Abs(order);
                    })
                    .AppendCallback(() =>
                    {
                        if (m_SequenceList.Contains(tempSequence))
                            m_SequenceList.Remove(tempSequence);

                        Move(tempRect, count, type);
                    });
    }

    /// <summary>
    /// The 10-second interval only keeps OnUpdate ticking. For the first second of game time the
    /// pickup rests where it landed; then it flies to its counter, and the sequence is killed on
    /// arrival.
    /// </summary>
    private void Move(RectTransform targetRect, float count , ItemOneSlotType type)
    {
        Sequence tempSequence = DOTween.Sequence();
        tempSequence.timeScale = GameplayManager.Instance.TimeScale;
        if (!m_SequenceList.Contains(tempSequence))
            m_SequenceList.Add(tempSequence);

        Transform cameraTransform = GameplayManager.Instance.GetCameraRect();

        float timer = 0f;
        tempSequence.AppendInterval(10).OnUpdate(() =>
        {

            if (timer >= 1f)
            {
                // The counter's position is recomputed every frame, so the target follows camera
                // movement. It is projected to the viewport with Camera.main, mapped back to world
                // space with the gameplay camera, then converted into the loot container's local
                // space.
                Vector2 dest = type == ItemOneSlotType.Currency ? (Vector2)Camera.main.WorldToViewportPoint(m_MainScript.CoinPosition) : (Vector2)Camera.main.WorldToViewportPoint(m_MainScript.ChestPosition);
                dest = (Vector2)cameraTransform.GetComponent<Camera>().ViewportToWorldPoint(dest);
                dest = GetLootTransform().InverseTransformPoint(dest);
                targetRect.anchoredPosition = Vector2.MoveTowards(targetRect.anchoredPosition, dest, SPEED * GameplayManager.Instance.DeltaTime);
                // MoveTowards returns dest exactly once the remaining distance fits in one step,
                // so this check is reached.
                if (targetRect.anchoredPosition == dest)
                {
                    // Despawn, list removal and the reward callback happen here, on arrival.
                    // Kill(false) stops further updates without completing the sequence.
                    PoolManager.Instance.Despawn(OBJ_NAME, targetRect.gameObject);
                    if (m_LootObjList.Contains(targetRect.gameObject))
                        m_LootObjList.Remove(targetRect.gameObject);

                    switch (type)
                    {
                        case ItemOneSlotType.Currency:
                            if (onCoin != null)
                                onCoin(count);
                            break;
                        case ItemOneSlotType.Item:
                            if (onChest != null)
                                onChest(count);
                            break;
                    }

                    if (m_SequenceList.Contains(tempSequence))
                        m_SequenceList.Remove(tempSequence);

                    tempSequence.Kill(false);
                }
            }
            else
            {
                timer += GameplayManager.Instance.DeltaTime;
            }
        });
    }
}
