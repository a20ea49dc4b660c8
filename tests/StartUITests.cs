/*
 * Checks the start screen from StartScene.Build: the logo giving way to the loading view, the
 * progress bars and tips driven by SendMessage, and the alert with one or two buttons. Each
 * message carries its arguments in one object array. The tests expect an argument of the wrong
 * type, or a missing callback, to be ignored rather than applied.
 */
using UnityEngine;
using Xunit;

public class StartUITests
{
    [Fact]
    public void Logos_fade_in_then_give_way_to_the_loading_view_fading_in()
    {
        using (TestGame game = new TestGame())
        {
            StartUI ui = StartScene.Build();
            UISprite bar = ui.mainProgress.GetComponent<UISprite>();
            // Within 3 seconds the loading view must be active but still transparent, while the
            // company logo is still fully shown.
            Assert.True(Engine.RunUntil(() => ui.load.activeSelf && bar.alpha == 0f, 3));
            Assert.Equal(1f, ui.companyIcon.alpha);
            Assert.True(ui.companyIcon.gameObject.activeSelf);

            // Over the next 2 seconds the bar fades in fully, and the logo ends hidden at alpha 0.
            Assert.True(Engine.RunUntil(() => bar.alpha == 1f, 2));
            Assert.Equal(0f, ui.companyIcon.alpha);
            Assert.False(ui.companyIcon.gameObject.activeSelf);
        }
    }

    [Fact]
    public void Progress_and_tips_follow_their_messages_and_ignore_wrong_arguments()
    {
        using (TestGame game = new TestGame())
        {
            StartUI ui = StartScene.Build();
            // _StartProgress opens a stage with its share of the main bar, and _EndProgress closes
            // it. The expected values fit 0.4 from the finished first stage plus half of the 0.25
            // second stage: 0.4 + 0.125 = 0.525, shown as 52%, with the sub bar at 50%.
            ui.gameObject.SendMessage("_StartProgress", new object[] { 0.4f, "a" });
            ui.gameObject.SendMessage("_EndProgress", new object[] { "b" });
            ui.gameObject.SendMessage("_StartProgress", new object[] { 0.25f, "c" });
            ui.gameObject.SendMessage("_SetSubProgress", new object[] { 0.5f, "d" });
            Assert.Equal("52%", ui.mMainProgress.text);
            Assert.Equal("50%", ui.mSubProgress.text);
            Assert.Equal("d", ui.mTips.text);

            // An int 1 in place of a float is expected to make the whole message be ignored, so
            // the tips stay "d" and the main bar stays at 0.525.
            ui.gameObject.SendMessage("_SetSubProgress", new object[] { 1, "e" });
            Assert.Equal("d", ui.mTips.text);
            ui.gameObject.SendMessage("_SetTips", new object[] { "f" });
            Assert.Equal("f", ui.mTips.text);
            Assert.Equal(0.525f, ui.mainProgress.value, 3);
        }
    }

    [Fact]
    public void Alert_shows_one_or_two_buttons_and_calls_back_on_click()
    {
        using (TestGame game = new TestGame())
        {
            StartUI ui = StartScene.Build();
            string clicked = null;
            UIEventListener.VoidDelegate ok = go => clicked = "ok";
            UIEventListener.VoidDelegate cancel = go => clicked = "cancel";
            // A null cancel callback makes _ShowAlart do nothing, so the alert stays hidden.
            ui.gameObject.SendMessage("_ShowAlart", new object[] { "two", ok, null });
            Assert.False(ui.mAlart.activeSelf);

            ui.gameObject.SendMessage("_ShowAlart", new object[] { "two", ok, cancel });
            Assert.Equal(InternalLang.Start_3, ui.mAlartTitle.text);
            Assert.Equal("two", ui.mAlartTips.text);
            Assert.True(ui.mAlartCancel.gameObject.activeSelf);
            // With two buttons, OK moves left to x = -96 to make room for cancel; with one button
            // it is centred at 0. Clicking either button runs its callback and closes the alert.
            Assert.Equal(-96, ui.mAlartOK.transform.localPosition.x);
            ui.mAlartCancel.gameObject.SendMessage("OnClick");
            Assert.Equal("cancel", clicked);
            Assert.False(ui.mAlart.activeSelf);

            ui.gameObject.SendMessage("_ShowAlart2", new object[] { "one", ok });
            Assert.False(ui.mAlartCancel.gameObject.activeSelf);
            Assert.Equal(0, ui.mAlartOK.transform.localPosition.x);
            ui.mAlartOK.gameObject.SendMessage("OnClick");
            Assert.Equal("ok", clicked);

            // The direct methods are exercised too, and HideAlart closes whatever alert is shown.
            ui.ShowAlart("again", null);
            ui.HideAlart();
            Assert.False(ui.mAlart.activeSelf);
        }
    }
}
