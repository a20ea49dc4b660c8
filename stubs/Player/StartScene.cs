// Stand-in for the start scene that Unity would load: the start screen's objects and widgets, built in
// code and wired to StartUI's fields, then activated so that their scripts wake.
using UnityEngine;

/// <summary>
/// The root stays inactive while fields are set, so any Awake on StartUI runs at the last
/// SetActive(true) with all of them wired; the alert's widgets sleep until it is shown.
/// </summary>
public static class StartScene
{
    public static StartUI Build()
    {
        GameObject root = new GameObject("StartUI");
        root.SetActive(false);
        StartUI ui = root.AddComponent<StartUI>();

        ui.info = Child(root, "Info");
        ui.companyIcon = Add<UITexture>(ui.info, "CompanyIcon");
        ui.companyIcon.mainTexture = new Texture { name = "company" };
        ui.partnerIcon = Add<UITexture>(ui.info, "PartnerIcon");
        ui.partnerIcon.mainTexture = new Texture { name = "partner" };

        ui.load = Child(root, "Load");
        ui.mainProgress = Add<UISlider>(ui.load, "MainProgress");
        ui.mainProgress.gameObject.AddComponent<UISprite>();
        ui.subProgress = Add<UISlider>(ui.load, "SubProgress");
        ui.subProgress.gameObject.AddComponent<UISprite>();
        ui.mTips = Add<UILabel>(ui.load, "Tips");
        ui.mMainProgress = Add<UILabel>(ui.load, "MainProgressLabel");
        ui.mSubProgress = Add<UILabel>(ui.load, "SubProgressLabel");

        ui.mAlart = Child(root, "Alert");
        ui.mAlart.SetActive(false);
        ui.mAlartTitle = Add<UILabel>(ui.mAlart, "Title");
        ui.mAlartTips = Add<UILabel>(ui.mAlart, "Tips");
        ui.mAlartOK = Add<UIButton>(ui.mAlart, "OK");
        ui.mAlartOkLabel = Add<UILabel>(ui.mAlartOK.gameObject, "Label");
        ui.mAlartCancel = Add<UIButton>(ui.mAlart, "Cancel");
        ui.mAlartCancelLabel = Add<UILabel>(ui.mAlartCancel.gameObject, "Label");

        root.SetActive(true);
        return ui;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }
}
