// Stand-in for the Unity player: loads the start scene (the start screen and Main), runs the frames until
// Application.Quit, prints what the start screen shows whenever it changes, and presses the alert's
// button on a line "ok" or "cancel" from its input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Player : MonoBehaviour
{
    private static readonly ConcurrentQueue<string> sInput = new ConcurrentQueue<string>();
    private readonly Dictionary<string, string> mShown = new Dictionary<string, string>();

    static void Main()
    {
        StartScene.Build().gameObject.AddComponent<Player>();
        new GameObject("Main").AddComponent<Main>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                sInput.Enqueue(line.Trim());
        }) { IsBackground = true }.Start();
        Engine.Run();
    }

    void Update()
    {
        StartUI ui = StartUI.instance;
        Show("screen", ui.load.activeSelf ? "loading" : ui.companyIcon.gameObject.activeSelf ? "logos" : string.Empty);
        Show("tips", ui.mTips.text);
        Show("progress", !string.IsNullOrEmpty(ui.mMainProgress.text) ? ui.mMainProgress.text + " (" + ui.mSubProgress.text + ")" : string.Empty);
        Show("alert", ui.mAlart.activeSelf ? string.Format("{0}: {1} [{2}]{3}", ui.mAlartTitle.text, ui.mAlartTips.text, ui.mAlartOkLabel.text,
            ui.mAlartCancel.gameObject.activeSelf ? " [" + ui.mAlartCancelLabel.text + "]  (ok/cancel)" : "  (ok)") : string.Empty);

        string command;
        while (sInput.TryDequeue(out command))
        {
            UIButton button = command == "ok" ? ui.mAlartOK : command == "cancel" ? ui.mAlartCancel : null;
            if (ui.mAlart.activeSelf && button != null && button.gameObject.activeSelf)
                button.gameObject.SendMessage("OnClick");
        }
    }

    void Show(string what, string value)
    {
        string old;
        if (mShown.TryGetValue(what, out old) && old == value)
            return;
        mShown[what] = value;
        if (!string.IsNullOrEmpty(value))
            Console.WriteLine("[{0}] {1}", what, value);
    }
}
