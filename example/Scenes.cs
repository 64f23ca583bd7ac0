// The host's scene builders: each makes the objects that a scene's scripts find or read,
// wires its buttons as the scene did, gives its animators placeholder controllers and lets the
// placeholder helper fill the rest.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
    public const string First = "Init";

    public static void RegisterAll()
    {
        Host.RegisterScene(First, BuildInit);
        Host.RegisterScene("Title", BuildTitle);
        RegisterStories();
        RegisterMaps();
        RegisterLevels();
        RegisterTutorialsAndGalleries();
        Host.RegisterScene("Effects", BuildEffects); // ScenesDecor.cs
    }

    // The objects that live across scenes; each scene holds copies, which destroy themselves.
    static void Persistent()
    {
        Add<UserData>(Go("UserData"));
        var audio = Go("AudioManager");
        var bgm = Add<AudioSource>(Go("BGM", audio.transform), "loop", true, "playOnAwake", false);
        Add<AudioManager>(audio, "bgmSource", bgm, "bgmData", new BGMData(), "sfxData", new SFXData());
    }

    static void BuildInit()
    {
        Kit.Camera();
        Persistent();
        Add<InitManager>(Go("InitManager"));
        Host.FillPlaceholders();
    }

    // Objects most UI scenes hold: event system, fade, no-internet popup, popup.
    static Transform CommonUi()
    {
        Kit.Camera();
        Persistent();
        Add<EventSystem>(Go("EventSystem"));
        var canvas = Canvas();
        var fade = Image("Fade", canvas);
        fade.color = Color.clear;
        fade.rectTransform.anchoredPosition = Vector2.up * 10000;
        Add<SceneTransition>(Go("SceneTransition"), "blackImg", fade);
        var noInternet = Panel("NoInternetPopup", canvas, true);
        var popup = Add<NoInternetPopupUI>(noInternet.gameObject);
        Text("NoInternetText", noInternet, "No internet connection");
        Button("Retry", noInternet, popup, "Retry");
        Button("CloseNoInternet", noInternet, popup, "Close");
        Button("BackToTitle", noInternet, popup, "BackToTitleScreen");
        var popupPanel = Panel("Popup", canvas, true);
        Add<PopupUI>(popupPanel.gameObject, "detail", Text("PopupDetail", popupPanel));
        Button("ClosePopup", popupPanel, popupPanel.GetComponent<PopupUI>(), "Close");
        return canvas;
    }

    // Settings group: sound toggle, logout (once signed in), credits.
    static void SettingGroup(Transform parent, bool logout = true)
    {
        var group = Go("SettingGroup", parent, true);
        var setting = Add<Setting>(group);
        Set(setting, "audioToggle", Toggle("SoundToggle", group.transform, setting, "ToggleSound"));
        if (logout) Button("Logout", group.transform, setting, "Logout");
        var creditPanel = Panel("CreditPanel", parent, true);
        var credit = Add<CreditPanel>(group, "panel", creditPanel, "version", Text("Version", creditPanel));
        Button("Credits", group.transform, credit, "Open");
        Button("CloseCredits", creditPanel, credit, "Close");
    }

    static void BuildTitle()
    {
        var canvas = CommonUi();
        var login = Add<LoginManager>(Go("LoginManager"));
        var facebook = Button("Facebook", canvas, login, "LoginByFacebook");
        var guest = Button("Guest", canvas, login, "LoginByGuest");
        var settings = Go("Settings", canvas, true);
        SettingGroup(settings.transform, false);
        var loading = Panel("Loading", canvas, true);
        Text("LoadingText", loading, "Loading...");
        Set(login, "loadingRectTrf", loading, "facebook", facebook, "guest", guest, "settingGroup", settings);
        TitleDecor(canvas);
        Host.FillPlaceholders();
    }
}
