// Scene builders: the world maps (Map1-3) and the story scenes.
using System.Collections.Generic;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
    // Every story scene of the stage config. Opened from a menu (no target stage) a story goes on
    // to the map of its stage's world: Story1 to Map1, the after-stories of stages 10, 20, 30 to Map1-3.
    static void RegisterStories()
    {
        // Both the story and the after-story of a stage are registered, but only when named. The
        // foreach variables s and story are fresh on each pass, so each builder keeps its own. The
        // map number is (stage - 1) / 10 + 1 in integer division: stage 1 gives Map1, stage 11
        // gives 10 / 10 + 1 = Map2, and stage 30 gives 29 / 10 + 1 = Map3.
        foreach (var s in Local.GetConfig<StageConfig>().stages)
            foreach (var story in new[] { s.storySceneName, s.afterStorySceneName })
                if (!string.IsNullOrEmpty(story)) Host.RegisterScene(story, () => BuildStory(story, $"Map{(s.stage - 1) / 10 + 1}"));
    }

    // Two pages: the first ends by showing Next, Next plays the second, which ends by showing Play
    // (the clips' animation events).
    static void BuildStory(string name, string exit)
    {
        var canvas = CommonUi();
        var story = Go("Story", canvas, true);
        Text("StoryText", story.transform, name);
        // The exit scene name, such as "Map2", goes to the StoryManager as sceneExitName.
        var manager = Add<StoryManager>(story, "sceneExitName", exit);
        // The controller starts in Page1 (1.5 s), and the "next" trigger moves it to Page2 (1.5
        // s); each page carries one named event.
        var anim = Animator(story, new PlaceholderController("Page1", 1.5f).On("next", "Page2", length: 1.5f)
            .Event("Page1", "ShowNextButton").Event("Page2", "ShowGamePlayButton"));
        // The animator and both buttons exist before this call, so anim, nextButton and
        // gamePlayButton are set together. Next names the manager's Next method, and Play names
        // GoToGamePlay.
        Set(manager, "anim", anim, "nextButton", Button("Next", canvas, manager, "Next"), "gamePlayButton", Button("Play", canvas, manager, "GoToGamePlay"));
        Host.FillPlaceholders();
    }

    static void RegisterMaps()
    {
        for (int w = 1; w <= 3; w++)
        {
            // A for variable is shared by all iterations, so lambdas that captured w directly
            // would all see 4, its value after the loop, and call BuildMap(4).
            int world = w;
            Host.RegisterScene($"Map{world}", () => BuildMap(world));
        }
    }

    // An image the scripts show or hide; its text stands for it on screen.
    static Image Mark(string text, Transform parent)
    {
        // The label is a child of the image, so hiding the image hides both. Callers store the
        // returned Image, as starImgs or bonus.
        var image = Image(text, parent);
        Text(text + "Text", image.transform, text);
        image.gameObject.SetActive(false);
        return image;
    }

    /// <summary>
    /// Three separate star marks, each its own hidden image, under the same parent.
    /// </summary>
    static List<Image> Stars(Transform parent) => new List<Image> { Mark("star", parent), Mark("star", parent), Mark("star", parent) };

    static UserProfileUI Rank(string name, Transform parent)
    {
        var go = Go(name, parent, true);
        // Three texts, Rank, Name and Score, under one new object, set as the UserProfileUI's
        // rank, name and score.
        return Add<UserProfileUI>(go, "rank", Text("Rank", go.transform), "name", Text("Name", go.transform), "score", Text("Score", go.transform));
    }

    static void BuildMap(int world)
    {
        var canvas = CommonUi();
        var maps = Add<Maps>(Go("Maps", canvas, true));
        // Buttons Map1 to Map3 are stored in maps as map1 to map3, and each names SelectMap with
        // its own number i.
        for (int i = 1; i <= 3; i++) Set(maps, $"map{i}", Button($"Map{i}", canvas, maps, "SelectMap", i));
        // The gallery follows the world: world 2 gives the scene name Gallery2.
        Button("Gallery", canvas, maps, "OpenScene", $"Gallery{world}");

        // The world's ten stage buttons on a scrolling strip, the locator, the star total and bar.
        var select = Add<SelectStage>(Go("SelectStage", canvas, true), "world", world);
        var scroll = Add<ScrollRect>(Go("Scroll", canvas, true));
        scroll.content = Panel("Content", scroll.transform);
        // The locator is placed inside the scrolling content, so it moves with the stage buttons.
        var locator = Panel("Locator", scroll.content);
        var locatorPicture = Add<RawImage>(Go("LocatorPicture", locator, true));
        var buttons = new List<SelectButtonInfo>();
        for (int i = 0; i < 10; i++)
        {
            // Stage numbers run on across worlds: in world 2 they go from 11 (i = 0) to 20 (i =
            // 9).
            int stage = (world - 1) * 10 + i + 1;
            // The button is made with no target or method, so its only listener is the ClickStage
            // one added below. Its x runs from -675 (i = 0) to 675 (i = 9) in steps of 150, and
            // its y alternates between 0 for even i and 100 for odd i, so the row zigzags.
            var button = Button($"Stage{stage}", scroll.content, null, null);
            ((RectTransform)button.transform).anchoredPosition = new Vector2(-675 + 150 * i, 100 * (i % 2));
            // Each button gets its stage, its own caption text, a LocatorPos point raised 80 units
            // above it, three hidden stars and a hidden bonus mark.
            var info = Add<SelectButtonInfo>(button.gameObject, "stage", stage, "stageText", button.GetComponentInChildren<Text>(),
                "locatorPos", Panel("LocatorPos", button.transform), "starImgs", Stars(button.transform), "bonusImg", Mark("bonus", button.transform));
            ((RectTransform)info.locatorPos).anchoredPosition = Vector2.up * 80;
            button.onClick.AddPersistentListener(info, "ClickStage");
            // buttons keeps stage order, so index 0 holds the world's first stage.
            buttons.Add(info);
        }
        var clouds = Panel("CloudGroup", canvas);
        Text("CloudsText", clouds, "clouds");
        clouds.gameObject.SetActive(false);
        // OpenWorld idles until the trigger opencloud16 or opencloud4 starts a 2-second clip.
        var openWorld = Animator(Go("OpenWorld", canvas, true), new PlaceholderController("Idle")
            .On("opencloud16", "OpenCloudMap2", length: 2f).On("opencloud4", "OpenCloudMap4-3", length: 2f));
        var locked = Panel("WorldLocked", canvas, true);
        Text("WorldLockedText", locked, "World locked");
        var requiredStars = Text("RequiredStars", locked);
        // Leads to the previous world's map: world 3 gives SelectMap(2). World 1 would give 0, and
        // there needCheckWorldUnlock is false.
        Button("BackToMap", locked, maps, "SelectMap", world - 1);
        var ending = Panel("Ending", canvas, true);
        Text("EndingText", ending, "The end");
        Button("CloseEnding", ending, select, "ClosePanelEnding");
        var tutorial = Panel("TutorialUI", canvas, true);
        Text("TutorialUIText", tutorial, "Tap a stage to play");
        Button("SkipTutorial", tutorial, select, "SkipTutorialUI");
        Text("StarLabel", canvas, "Stars");
        // needCheckWorldUnlock is true from world 2 on. requiesStarUnlock is 10 for each earlier
        // world: 0 for world 1, 10 for world 2 and 20 for world 3.
        Set(select, "selectButtonInfos", buttons, "locator", locator, "scrollRect", scroll,
            "starAmountText", Text("StarAmount", canvas, "0"), "starSlider", Add<Slider>(Go("StarBar", canvas, true)),
            "profileLocator", locatorPicture, "openWorldAnim", openWorld, "cloudGroupRTrf", clouds, "blockTouchPanel", Panel("BlockTouch", canvas, true),
            "needCheckWorldUnlock", world > 1, "requiesStarUnlock", 10 * (world - 1), "rTrfPopupWorldLocked", locked,
            "requiesStarUnlockText", requiredStars, "popupEnding", ending, "tutorialUIRTrf", tutorial);

        // The stage popup: name, stars, bonus, the ranking (the player, then friends), Play, Story, Close.
        var popup = Add<StageSelectPopup>(Go("StageSelectPopup", canvas, true));
        Set(select, "stageSelectPopup", popup);
        var panel = Panel("StagePopup", canvas, true);
        var friendGroup = Go("FriendGroup", panel, true);
        var friends = new List<UserProfileUI>();
        // Five friend rows, Friend1 to Friend5, go under FriendGroup; the player's own row is made
        // separately as PlayerRank.
        for (int i = 1; i <= 5; i++) friends.Add(Rank($"Friend{i}", friendGroup.transform));
        var loading = Panel("StageLoading", canvas, true);
        Text("StageLoadingText", loading, "Loading...");
        // The popup panel's animator starts Closed, and the open and close triggers each take 0.5
        // s.
        Set(popup, "panel", panel, "anim", Animator(panel.gameObject, new PlaceholderController("Closed").On("open", "Open", length: 0.5f).On("close", "Closed", length: 0.5f)),
            "loadingPanel", loading, "stage", Text("StageName", panel), "stars", Stars(panel), "bonus", Mark("bonus", panel),
            "friendGroup", friendGroup, "playerProfile", Rank("PlayerRank", panel), "friends", friends,
            "storyBtn", Button("Story", panel, popup, "ClickStory"));
        // Play and CloseStage are not stored in the popup; their buttons only name GoToStage and
        // Close.
        Button("Play", panel, popup, "GoToStage");
        Button("CloseStage", panel, popup, "Close");

        // The daily reward: seven days, each stamped or claimable, and the candy it adds.
        var daily = Add<DailyRewardManager>(Go("DailyRewardManager", canvas, true));
        var dailyPanel = Panel("DailyPanel", canvas, true);
        var checks = new List<Animator>();
        var particles = new List<ParticleSystem>();
        var collects = new List<GameObject>();
        for (int d = 1; d <= 7; d++)
        {
            var day = Go($"Day{d}", dailyPanel, true);
            Text($"Day{d}Text", day.transform, $"Day {d}");
            var check = Go($"Stamp{d}", day.transform, true);
            Add<Text>(check, "text", "stamped");
            // The stamp's controller starts in Stamped, and its stamp trigger leads to Stamp.
            checks.Add(Animator(check, new PlaceholderController("Stamped").On("stamp", "Stamp", length: 0.5f)));
            particles.Add(Add<ParticleSystem>(Go($"StampFx{d}", day.transform, true)));
            // Every Claim button names the same Claim method, with no day argument.
            collects.Add(Button("Claim", day.transform, daily, "Claim").gameObject);
            // particles[d - 1] and collects[d - 1] are the entries just added for this day, since
            // d starts at 1.
            foreach (var go in new[] { check, particles[d - 1].gameObject, collects[d - 1] }) go.SetActive(false);
        }
        var candyUi = Go("CandyUI", canvas, true);
        Text("CandyLabel", candyUi.transform, "Candy");
        Add<CandyUI>(candyUi, "candyAmount", Text("CandyAmount", candyUi.transform), "candyPieceAmount", Text("CandyPieces", candyUi.transform),
            "candyPieceSlider", Add<Slider>(Go("CandyPieceBar", candyUi.transform, true)));
        // checkmarkAnims, stampParticles and collects are in day order, so index 0 is Day1.
        // targetCandy is the CandyUI's transform.
        Set(daily, "block", Panel("DailyBlock", canvas, true), "panel", dailyPanel, "checkmarkAnims", checks, "stampParticles", particles,
            "collects", collects, "close", Button("CloseDaily", dailyPanel, daily, "Close"),
            "candy", Panel("FlyingCandy", canvas, true), "targetCandy", candyUi.transform);
        Button("DailyReward", canvas, daily, "Open");
        Button("Invite", canvas, select, "InviteFacebook");

        // Friends and gifts (Facebook players): the lists, sending and accepting gifts.
        var mapLoading = Panel("MapLoading", canvas, true);
        Text("MapLoadingText", mapLoading, "Loading...");
        var friendsPanel = Panel("FriendsPanel", canvas, true);
        var friendPrefab = Prefab("Friend", true);
        var friend = Add<FriendProfileUI>(friendPrefab, "name", Text("FriendName", friendPrefab.transform));
        // The SendGift button targets the FriendProfileUI of the prefab it sits in.
        Set(friend, "sendGift", Button("SendGift", friendPrefab.transform, friend, "SendGift"));
        var giftTutorial = Panel("SendGiftTutorial", canvas, true);
        // mapLoading is the loading panel both here and for GiftsPanel below.
        var friendsUi = Add<FriendsPanel>(friendsPanel.gameObject, "loadingPanel", mapLoading, "panel", friendsPanel,
            "grid", Panel("FriendGrid", friendsPanel), "friendPrefab", friend, "tutorialSendGiftRTrf", giftTutorial);
        // The Friends button is stored as btnOpenPanel and also names friendsUi's Open.
        Set(friendsUi, "btnOpenPanel", Button("Friends", canvas, friendsUi, "Open"));
        Button("CloseFriends", friendsPanel, friendsUi, "Close");
        Button("SkipSendGiftTutorial", giftTutorial, friendsUi, "SkipTutorial");
        var giftsPanel = Panel("GiftsPanel", canvas, true);
        var giftPrefab = Prefab("Gift", true);
        var gift = Add<GiftProfileUI>(giftPrefab, "name", Text("GiftName", giftPrefab.transform));
        // Only AcceptGift is stored in the gift template, as getGift; IgnoreGift is a button
        // naming its method.
        Set(gift, "getGift", Button("AcceptGift", giftPrefab.transform, gift, "AcceptGift"));
        Button("IgnoreGift", giftPrefab.transform, gift, "IgnoreGift");
        var badge = Go("GiftBadge", canvas, true);
        Add<Text>(badge, "text", "new gifts");
        // notifications holds one object, the GiftBadge.
        var gifts = Add<GiftsPanel>(giftsPanel.gameObject, "loadingPanel", mapLoading, "panel", giftsPanel, "grid", Panel("GiftGrid", giftsPanel),
            "prefab", gift, "notifications", new List<GameObject> { badge });
        Set(gifts, "acceptGiftBtn", Button("AcceptAll", giftsPanel, gifts, "AcceptGifts"));
        Button("Gifts", canvas, gifts, "Open");
        Button("CloseGifts", giftsPanel, gifts, "Close");

        SettingGroup(canvas);
        // MapDecor receives the locator made above inside the scrolling content.
        MapDecor(canvas, locator);
        Host.FillPlaceholders();
    }
}
