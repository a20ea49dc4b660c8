/*
 * Drives a startup screen: it fades the company and partner logos in and out, then fades in the
 * loading view, shows weighted overall and per-step progress, and shows a one- or two-button
 * alert. Start runs two one-second iTween calls, and OnHideIcon then runs two half-second tweens
 * that cross-fade the logos out and every other widget in. Callers reach the screen through the
 * static instance. The public methods change progress, tips and alerts, and the underscore
 * variants unpack an object array for message-style calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartUI : MonoBehaviour
{
    
    #region 字段
    /// <summary>
    /// 静态引用实例
    /// </summary>
    public static StartUI instance;

    /// <summary>
    /// LOGO对象
    /// </summary>
    public GameObject info;

    /// <summary>
    /// 游戏开发者LOGO
    /// </summary>
    public UITexture companyIcon;

    /// <summary>
    /// 游戏合作商LOGO
    /// </summary>
    public UITexture partnerIcon;

    /// <summary>
    /// 加载界面
    /// </summary>
    public GameObject load;

    /// <summary>
    /// 整体进度条
    /// </summary>
    public UISlider mainProgress;

    /// <summary>
    /// 局部进度条
    /// </summary>
    public UISlider subProgress;

    /// <summary>
    /// 提示语
    /// </summary>
    public UILabel mTips;

    /// <summary>
    /// 整体进度提示信息
    /// </summary>
    public UILabel mMainProgress;

    /// <summary>
    /// 局部进度提示信息
    /// </summary>
    public UILabel mSubProgress;

    /// <summary>
    /// 提示柜
    /// </summary>
    public GameObject mAlart;
    /// <summary>
    /// Title, message and button parts of the alert box that both ShowAlart overloads fill in.
    /// </summary>
    public UILabel mAlartTitle;
    public UILabel mAlartTips;
    public UIButton mAlartOK;
    public UILabel mAlartOkLabel;
    public UIButton mAlartCancel;
    public UILabel mAlartCancelLabel;

    /// <summary>
    /// 保存整体进度条的初始值
    /// </summary>
    private float mCurrMainProgress;

    /// <summary>
    /// 保存当前设置下的整体进度条权重
    /// </summary>
    private float mProgressWeight;

    /// <summary>
    /// 保存所有UIWidget查找到的对象
    /// </summary>
    private List<UIWidget> mSource = new List<UIWidget>();
    
    #endregion

    #region Unity 回调

    /// <summary>
    /// Sets the static reference and empties both bars in Awake, so other scripts can reach the
    /// screen from their own Start.
    /// </summary>
    void Awake()
    {
        instance = this;
        mainProgress.value = 0;
        subProgress.value = 0;
    }

	void Start ()
    {
        info.SetActive(true);
        load.SetActive(false);
        mTips.text = string.Empty;
        mMainProgress.text = string.Empty;
        mSubProgress.text = string.Empty;
        partnerIcon.gameObject.SetActive(false);
        companyIcon.alpha = 0.0f;
        partnerIcon.alpha = 0.0f;

        // Fades both logos from 0 to 1 over one second, and the completion call sets alpha to
        // exactly 1.0.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "easeType", iTween.EaseType.linear, "time", 1, "onupdate", "OnUpdateIconAlpha"
           , "onComplete", "OnUpdateIconAlpha", "onCompleteParams", 1.0f));
        // After one second, when the fade-in ends, OnHideIcon swaps the logos for the loading
        // view.
        iTween.CallBackLater(gameObject, iTween.Hash("time", 1, "onComplete", "OnHideIcon"));
    }

	void OnDestroy ()
    {
        // Frees the logo textures when the screen is destroyed.
        Resources.UnloadAsset(companyIcon.mainTexture);
        Resources.UnloadAsset(partnerIcon.mainTexture);
	}

    #endregion
	
    #region Tween回调

    private void OnUpdateIconAlpha(float value)
    {
        companyIcon.alpha = value;
        partnerIcon.alpha = value;
    }

    private void OnHideIcon()
    {
        load.SetActive(true);
        // The loading view must be active before this lookup so that its widgets are found.
        mSource = GetSource();
        //暂时让画面不可见
        foreach(UIWidget temp in mSource)
        {
            if (temp == companyIcon || temp == partnerIcon)
            {
                continue;
            }
            // Hides every widget except the two logos, so the loading view can fade in from zero.
            temp.alpha = 0.0f;
        }

        // The two tweens run side by side for half a second: logos go from 1 to 0 while all other
        // collected widgets go from 0 to 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "easeType", iTween.EaseType.linear, "time", 0.5f, "onupdate", "OnUpdateIconAlpha"
            , "onComplete", "OnIconFadedOut", "onCompleteParams", 0.0f));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "easeType", iTween.EaseType.linear, "time", 0.5f, "onupdate", "OnUpdateLoadAlpha"
            , "onComplete", "OnUpdateLoadAlpha", "onCompleteParams", 1.0f));
    }

    /// <summary>
    /// Applies the final alpha of 0, then deactivates both logo objects.
    /// </summary>
    private void OnIconFadedOut(float value)
    {
        OnUpdateIconAlpha(value);
        companyIcon.gameObject.SetActive(false);
        partnerIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Collects every active UITexture and UISprite in the scene, including the logos, which the
    /// callers skip. Widgets activated later are not in the list.
    /// </summary>
    private List<UIWidget> GetSource()
    {
        List<UIWidget> temp = new List<UIWidget>();
        UITexture[] tex = FindObjectsOfType<UITexture>();
        UISprite[] sprite = FindObjectsOfType<UISprite>();
        temp.AddRange(tex);
        temp.AddRange(sprite);
        return temp;
    }

    /// <summary>
    /// Sets one alpha on every collected widget except the logos.
    /// </summary>
    private void OnUpdateLoadAlpha(float value)
    {
        foreach (UIWidget temp in mSource)
        {
            if (temp == companyIcon || temp == partnerIcon)
            {
                continue;
            }
            temp.alpha = value;
        }

    }

    #endregion

    #region 消息
    /// <summary>
    /// 消息：开始进度
    /// </summary>
    /// <param name="weight">增长的进度</param>
    /// <param name="tips">提示信息</param>
    public void StartProgress(float weight, string tips)
    {
        // Stores the current overall value as the base for this step, and the weight as the share
        // of the bar this step fills.
        this.mCurrMainProgress = mainProgress.value;
        this.mProgressWeight = weight;
        SetSubProgress(0, tips);
    }
    /// <summary>
    /// Silently ignores input unless it is exactly a boxed float and a string. A boxed int or
    /// double fails the float test.
    /// </summary>
    public void _StartProgress(object[] p)
    {
        if(null==p||p.Length!=2||!(p[0] is float)||!(p[1] is string))
        {
            return;
        }
        StartProgress((float)p[0], (string)p[1]);
    }

    /// <summary>
    /// 消息：进度结束
    /// </summary>
    /// <param name="tips"></param>
    public void EndProgress(string tips)
    {
        SetSubProgress(1.0f, tips);
    }
    public void _EndProgress(object[] p)
    {
        if (null == p || p.Length != 1 || !(p[0] is string))
        {
            return;
        }
        EndProgress((string)p[0]);
    }

    /// <summary>
    /// 消息：设置进度
    /// </summary>
    /// <param name="sProgress">新进度</param>
    /// <param name="progressTips"></param>
    public void SetSubProgress(float sProgress, string progressTips)
    {
        // Maps step progress onto the overall bar. Example: base 0.3, weight 0.2 and sProgress 0.5
        // give 0.4, so the labels read "40%" and "50%". The int cast truncates, so 0.999 shows as
        // 99%.
        float progress = mCurrMainProgress + mProgressWeight * sProgress;
        mTips.text = progressTips;
        mMainProgress.text = string.Format("{0}%", (int)(100 * progress));
        mSubProgress.text = string.Format("{0}%", (int)(100 * sProgress));

        mainProgress.value = progress;
        subProgress.value = sProgress;
    }
    public void _SetSubProgress(object[] p)
    {
        if (null == p || p.Length != 2 || !(p[0] is float) || !(p[1] is string))
        {
            return;
        }
        SetSubProgress((float)p[0], (string)p[1]);
    }

    /// <summary>
    /// 消息：设置新信息
    /// </summary>
    /// <param name="progressTips"></param>
    public void SetTips(string progressTips)
    {
        mTips.text = progressTips;
    }
    /// <summary>
    /// Unlike the other wrappers, this one takes a plain object and casts it to an array, dropping
    /// anything that is not a one-string array.
    /// </summary>
    public void _SetTips(object p)
    {
        object[] temp = p as object[];
        if (null == temp || temp.Length != 1 || !(temp[0] is string))
        {
            return;
        }
        SetTips((string)temp[0]);
    }

    /// <summary>
    /// 消息：显示提示框
    /// </summary>
    /// <param name="tip">内容提示</param>
    /// <param name="ok">确定回调</param>
    /// <param name="cancel">取消回调</param>
    public void ShowAlart(string tip,UIEventListener.VoidDelegate ok, UIEventListener.VoidDelegate cancel)
    {
        mAlart.SetActive(true);
        mAlartTitle.text = InternalLang.Start_3;
        mAlartTips.text = tip;
        // Moves OK to x = -96 so it sits beside Cancel. The one-button overload moves it back to
        // 0.
        mAlartOK.transform.localPosition = new Vector3(-96, mAlartOK.transform.localPosition.y, mAlartOK.transform.localPosition.z);

        mAlartOkLabel.text = InternalLang.Start_6;
        mAlartCancel.gameObject.SetActive(true);
        mAlartCancelLabel.text = InternalLang.Start_7;

        // Assigning onClick replaces the earlier handler, so repeated calls do not stack
        // callbacks. Each handler hides the alert before it calls the callback with the button's
        // own object.
        UIEventListener.Get(mAlartOK.gameObject).onClick = delegate(GameObject ob)
        {
            mAlart.SetActive(false);
            if (null != ok) { ok(mAlartOK.gameObject); }
        };
        UIEventListener.Get(mAlartCancel.gameObject).onClick = delegate(GameObject ob)
        {
            mAlart.SetActive(false);
            if (null != cancel) { cancel(mAlartCancel.gameObject); }
        };
    }
    /// <summary>
    /// 消息：显示提示框（只有一个按钮）
    /// </summary>
    /// <param name="tip"></param>
    /// <param name="ok"></param>
    public void ShowAlart(string tip, UIEventListener.VoidDelegate ok)
    {
        mAlart.SetActive(true);
        mAlartTitle.text = InternalLang.Start_3;
        mAlartTips.text = tip;
        mAlartOK.transform.localPosition = new Vector3(0, mAlartOK.transform.localPosition.y, mAlartOK.transform.localPosition.z);

        mAlartOkLabel.text = InternalLang.Start_6;
        // Cancel is only hidden. A handler set by an earlier two-button call stays attached to it.
        mAlartCancel.gameObject.SetActive(false);

        UIEventListener.Get(mAlartOK.gameObject).onClick = delegate(GameObject ob)
        {
            mAlart.SetActive(false);
            if (null != ok) { ok(mAlartOK.gameObject); }
        };
    }
    /// <summary>
    /// A null delegate fails the is test, so null callbacks can be passed only through a direct
    /// ShowAlart call, not through this wrapper.
    /// </summary>
    public void _ShowAlart(object[] p)
    {
        if (null == p || p.Length != 3 || !(p[0] is string) || !(p[1] is UIEventListener.VoidDelegate) || !(p[2] is UIEventListener.VoidDelegate))
        {
            return;
        }
        ShowAlart((string)p[0], (UIEventListener.VoidDelegate)p[1], (UIEventListener.VoidDelegate)p[2]);
    }
    public void _ShowAlart2(object[] p)
    {
        if (null == p || p.Length != 2 || !(p[0] is string) || !(p[1] is UIEventListener.VoidDelegate))
        {
            return;
        }
        ShowAlart((string)p[0], (UIEventListener.VoidDelegate)p[1]);
    }
    /// <summary>
    /// 消息：隐藏提示框
    /// </summary>
    public void HideAlart()
    {
        // Hides the box but leaves the button handlers in place.
        mAlart.SetActive(false);
    }
    #endregion
}
