/*
 * Drives a header panel: its title sprite follows the type of the panel PanelManager currently
 * shows, and it holds a back button plus gold, gem and stamina counters with shortcut buttons.
 * Start sends every button and its "PlusBtn_Image" child to one click handler, which branches on
 * the sender to go back, open a purchase pop-up or open the IAP panel. In registers a stamina
 * callback with GameManager and requests player data before the base entry runs, and OnOut clears
 * that callback. The title frame fades in or out over a quarter second through DOTween. The
 * Refresh methods rebuild the counter labels from DataManager and GameAPI when called.
 */
using DG.Tweening;
using DG.Tweening.Core;
using ElneRo;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Member_Top : GamePanel
{
  /// <summary>
  /// Its sprite is replaced in CheckTitleWrod and then resized to the sprite's native size.
  /// </summary>
  public Image title_Image;
  public GameObject Back_Btn;
  public GameObject TitleFrame_obj;
  public Image TitleText_Image;
  public Image TitleFrame_Image;
  public Text GoldAmount_Text;
  public GameObject GetGold_Button;
  public Text GemAmount_Text;
  public GameObject GetGem_Button;
  public Text SushiAmount_Text;
  public Text SushiMax_Text;
  public GameObject GetSushi_Button;
  /// <summary>
  /// Shows the text pushed through OnStamina; its parent object is hidden by RefreshStaminaLabel
  /// while stamina is full or player data is missing.
  /// </summary>
  public Text reChargeTime_Text;
  /// <summary>
  /// When false, a back click matches no branch in OnClickFunction and is ignored, with no sound.
  /// </summary>
  public bool CanBack = true;

  private void Start()
  {
    // All buttons share one handler, which tells them apart by comparing the sender against these
    // references.
    EventListener.Get(this.Back_Btn).onClick += new EventListener.VoidDelegate(this.OnClickFunction);
    EventListener.Get(this.GetGold_Button).onClick += new EventListener.VoidDelegate(this.OnClickFunction);
    EventListener.Get(this.GetGem_Button).onClick += new EventListener.VoidDelegate(this.OnClickFunction);
    EventListener.Get(this.GetSushi_Button).onClick += new EventListener.VoidDelegate(this.OnClickFunction);
    // The frame starts fully transparent so the fade in OnIn runs from 0 without a visible jump.
    Utility.SetAlpha(this.TitleFrame_obj.transform, 0.0f, (System.Collections.Generic.List<string>) null);
    // The plus icons are children found by name; OnClickFunction repeats the same lookup to match
    // them, so renaming the child breaks both places.
    EventListener.Get(Utility.GetGameObject(this.GetGold_Button, "PlusBtn_Image")).onClick += new EventListener.VoidDelegate(this.OnClickFunction);
    EventListener.Get(Utility.GetGameObject(this.GetGem_Button, "PlusBtn_Image")).onClick += new EventListener.VoidDelegate(this.OnClickFunction);
    EventListener.Get(Utility.GetGameObject(this.GetSushi_Button, "PlusBtn_Image")).onClick += new EventListener.VoidDelegate(this.OnClickFunction);
  }

  public override void In()
  {
    // Plain assignment replaces any earlier stamina delegate instead of adding to it; OnOut sets
    // it back to null.
    MonoBehaviourSingleton<GameManager>.Instance.onStamina = new GameManager.StaminaDelegate(this.OnStamina);
    // No completion callback is passed, so In does not wait for these requests before continuing.
    MonoBehaviourSingleton<GameManager>.Instance.Player_Query_Quartz((UnityAction) null);
    MonoBehaviourSingleton<GameManager>.Instance.Player_Me((UnityAction) null);
    // The title is chosen before base.In runs.
    this.CheckTitleWrod(1);
    base.In();
  }

  protected override void OnOut()
  {
    MonoBehaviourSingleton<GameManager>.Instance.onStamina = (GameManager.StaminaDelegate) null;
    // Hidden on exit and shown again in OnIn.
    this.Back_Btn.SetActive(false);
  }

  protected override void OnIn()
  {
    // The lambdas capture this local; the tween moves it from 0 to 1 over 0.25 seconds, and each
    // update applies the current value to the frame and its children.
    float alpha = 0.0f;
    DOTween.To((DOGetter<float>) (() => alpha), (DOSetter<float>) (x => alpha = x), 1f, 0.25f).OnUpdate<Tweener>((TweenCallback) (() => Utility.SetAlpha(this.TitleFrame_obj.transform, alpha, (System.Collections.Generic.List<string>) null)));
    this.Back_Btn.SetActive(true);
  }

  /// <summary>
  /// Always passes type 1, so a Stage panel gets the easy title on every update.
  /// </summary>
  public override void OnUpdated() => this.CheckTitleWrod(1);

  public override void Out(UnityAction action = null)
  {
    float alpha = 1f;
    DOTween.To((DOGetter<float>) (() => alpha), (DOSetter<float>) (x => alpha = x), 0.0f, 0.25f).OnUpdate<Tweener>((TweenCallback) (() => Utility.SetAlpha(this.TitleFrame_obj.transform, alpha, (System.Collections.Generic.List<string>) null)));
    // base.Out starts at once, without waiting for the 0.25 second fade to finish.
    base.Out(action);
  }

  private void OnClickFunction(GameObject btn)
  {
    // The casts make these comparisons use UnityEngine.Object equality rather than plain reference
    // checks.
    if ((UnityEngine.Object) btn == (UnityEngine.Object) this.Back_Btn && this.CanBack)
    {
      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
      MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
    }
    else if ((UnityEngine.Object) btn == (UnityEngine.Object) this.GetGold_Button || (UnityEngine.Object) btn == (UnityEngine.Object) Utility.GetGameObject(this.GetGold_Button, "PlusBtn_Image"))
    {
      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
      MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
    }
    else if ((UnityEngine.Object) btn == (UnityEngine.Object) this.GetGem_Button || (UnityEngine.Object) btn == (UnityEngine.Object) Utility.GetGameObject(this.GetGem_Button, "PlusBtn_Image"))
    {
      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
      // The IAP panel gets its main type before it is shown, so it opens on the IAP view.
      MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, (object) IAP_Main.Type.IAP);
      MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0.0f);
    }
    else
    {
      // Any sender that matches no earlier branch ends here and returns without playing a sound.
      if (!((UnityEngine.Object) btn == (UnityEngine.Object) this.GetSushi_Button) && !((UnityEngine.Object) btn == (UnityEngine.Object) Utility.GetGameObject(this.GetSushi_Button, "PlusBtn_Image")))
        return;
      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
      MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
    }
  }

  public void RefreshQuartzLabel()
  {
    if (!((UnityEngine.Object) this.GemAmount_Text != (UnityEngine.Object) null))
      return;
    // Zero shows "0"; other totals use "N0", which adds group separators by culture, such as 12345
    // becoming "12,345" under en-US.
    this.GemAmount_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() == 0 ? "0" : MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz().ToString("N0");
  }

  public void RefreshGoldLabel()
  {
    if (!((UnityEngine.Object) this.GoldAmount_Text != (UnityEngine.Object) null))
      return;
    // Shows "0" when GameAPI has no player data yet.
    this.GoldAmount_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me() != null ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold.ToString("N0") : "0";
  }

  public void RefreshStaminaLabel()
  {
    // Current stamina falls back to "?" and the maximum to "100", so missing data reads "? / 100".
    if ((UnityEngine.Object) this.SushiAmount_Text != (UnityEngine.Object) null)
      this.SushiAmount_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me() != null ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap.ToString("N0") : "?";
    if ((UnityEngine.Object) this.SushiMax_Text != (UnityEngine.Object) null)
      this.SushiMax_Text.text = " / " + (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me() != null ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap_max.ToString("N0") : "100");
    if (!((UnityEngine.Object) this.reChargeTime_Text != (UnityEngine.Object) null))
      return;
    // The recharge row shows only when ap is below ap_max: ap 80 with ap_max 100 shows it, 100 of
    // 100 hides it, and missing player data hides it.
    this.reChargeTime_Text.transform.parent.gameObject.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap_max);
  }

  private void OnStamina(string text)
  {
    if (!((UnityEngine.Object) this.reChargeTime_Text != (UnityEngine.Object) null))
      return;
    // The text is shown exactly as GameManager sends it.
    this.reChargeTime_Text.text = text;
  }

  public void CheckTitleWrod(int type = 1)
  {
    // Panel types with no case keep the previous sprite, though SetNativeSize below still runs.
    switch (MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel.type)
    {
      case ENUM.GamePanelType.Arena:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_battle");
        break;
      case ENUM.GamePanelType.Bag:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_bag");
        break;
      case ENUM.GamePanelType.Cave:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_cave");
        break;
      case ENUM.GamePanelType.Equip:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_equip");
        break;
      case ENUM.GamePanelType.Event:
      case ENUM.GamePanelType.SignIn:
      case ENUM.GamePanelType.FirstPurchase:
      case ENUM.GamePanelType.EventIAP:
      case ENUM.GamePanelType.EventStage:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_event");
        break;
      case ENUM.GamePanelType.FieldExploration:
      case ENUM.GamePanelType.ExploreChoiceDifficulty:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_explore");
        break;
      case ENUM.GamePanelType.Forging:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_strengthen");
        break;
      case ENUM.GamePanelType.GachaInfo:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_gacha");
        break;
      case ENUM.GamePanelType.Guardian:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_guardian");
        break;
      case ENUM.GamePanelType.Guild:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_guild");
        break;
      case ENUM.GamePanelType.IAP:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_purchase");
        break;
      case ENUM.GamePanelType.SPStage:
      case ENUM.GamePanelType.Improve:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_challenge");
        break;
      case ENUM.GamePanelType.Leaderboard:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_setting");
        break;
      case ENUM.GamePanelType.Mail:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_friend");
        break;
      case ENUM.GamePanelType.Mission:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_mission");
        break;
      case ENUM.GamePanelType.Party:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_team");
        break;
      case ENUM.GamePanelType.PartyUnitInfo:
      case ENUM.GamePanelType.PartyUnitSelect:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_member");
        break;
      case ENUM.GamePanelType.PracticeMenu:
      case ENUM.GamePanelType.Practice:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_practice");
        break;
      case ENUM.GamePanelType.Shop:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_shop");
        break;
      case ENUM.GamePanelType.Soul:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_soul_elc");
        break;
      case ENUM.GamePanelType.SoulWeapon:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_soul_weapon");
        break;
      case ENUM.GamePanelType.Stage:
        // type 1 gives the easy title; any other value gives the normal one.
        this.title_Image.sprite = type != 1 ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_story_normal") : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_story_easy");
        break;
      case ENUM.GamePanelType.TravelShop:
        this.title_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_travel_shop");
        break;
    }
    // Sizes the image to the sprite's pixel size so title sprites of different sizes are not
    // stretched.
    this.title_Image.SetNativeSize();
  }
}
