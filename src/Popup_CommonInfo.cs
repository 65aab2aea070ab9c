using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 一般訊息面板
/// </summary>
public class Popup_CommonInfo : GamePanel 
{
    public Text title_Text; //標題文字
    public Text main_Text;  //主要訊息文字
    public GameObject close_btn;    //關閉按鈕

    // Use this for initialization
    void Start() 
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }

    //設定一般訊息
    public override void SetInfo(params object[] _data)
    {  
        // Only _data[0] is read, and title_Text is never written here. string.Empty is the
        // fallback passed to Utility.LoadString.
        main_Text.text = Utility.LoadString(_data[0], string.Empty);  
    }

    // Update is called once per frame
    void Update() 
    {
        
	}

    //點擊實作方法
    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonInfo);
        }
    }
}
