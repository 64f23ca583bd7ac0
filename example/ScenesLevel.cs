// Scene builders: every Level scene of the stage config. Each holds the cloud above two gears,
// a bonus item, a floor that removes water, and the level's UI, named as the scripts find them.
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
    static void RegisterLevels()
    {
        // One scene is registered per stage entry, under its sceneName. Each lambda captures that
        // iteration's own data, so every level scene builds with its own stage.
        foreach (var data in Local.GetConfig<StageConfig>().stages)
            Host.RegisterScene(data.sceneName, () => BuildLevel(data));
    }

    static GameObject Body(string name, Vector3 position, string tag)
    {
        var go = Go(name);
        go.tag = tag;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Add reuses a BoxCollider2D that is already on the object, so calling Box twice on one object
    /// resizes the same collider.
    /// </summary>
    static BoxCollider2D Box(GameObject go, Vector2 size, bool trigger = false) => Add<BoxCollider2D>(go, "size", size, "isTrigger", trigger);

    /// <summary>
    /// Each call makes a new controller that starts in the state named Idle.
    /// </summary>
    static PlaceholderController Idle() => new PlaceholderController("Idle");

    // The world a level and a tutorial hold: the water prefab, the cloud with a spawn point over
    // each of two gears, and the floor that removes water.
    static (GameObject cloud, Water water, List<Transform> spawns, List<Gear> gears) World()
    {
        // The water prefab sits under the inactive Prefabs holder. Its Water tag is the one
        // SwitchView's affectTags matches further down.
        var waterPrefab = Prefab("Water");
        waterPrefab.tag = "Water";
        Add<Rigidbody2D>(waterPrefab);
        Add<CircleCollider2D>(waterPrefab, "radius", 0.1f);
        // This Water component, not the GameObject, is what CloudGenerator receives as
        // waterPrefab.
        var water = Add<Water>(waterPrefab, "massNormalWater", 1f, "massFloatWater", 0.5f);
        // The cloud is a solid 8 by 1.5 box at y 3.5; both spawn points sit just under it at y 3.
        var cloud = Body("Cloud", new Vector3(0, 3.5f, 0), "Cloud");
        Box(cloud, new Vector2(8, 1.5f));
        var spawns = new List<Transform>();
        var gears = new List<Gear>();
        // The two x positions pair each spawn point with a gear straight below it. For example, x
        // -3 gives a spawn at (-3, 3) and a gear at (-3, -2).
        foreach (var x in new[] { -3f, 3f })
        {
            spawns.Add(Body("SpawnPoint", new Vector3(x, 3f, 0), "Untagged").transform);
            // spawns.Count is read after the Add, so the gears are named Gear1 and Gear2.
            var gear = Body("Gear" + spawns.Count, new Vector3(x, -2f, 0), "Gear");
            // The gears are triggers, so water passes into them instead of bouncing off.
            Box(gear, new Vector2(1.5f, 1f), true);
            gears.Add(Add<Gear>(gear, "progressPerTake", 10));
            Add<GearView>(gear, "_trfSprMask", Go("Mask", gear.transform).transform,
                "particleTakeGear", Add<ParticleSystem>(Go("GearParticle", gear.transform)), "maxScaleMask", Vector3.one);
        }
        // The floor is a 40-wide bar at y -4.8 on the Ground layer, and its WaterDestroyer removes
        // water that reaches it.
        var floor = Body("Ground", new Vector3(0, -4.8f, 0), "Untagged");
        floor.layer = LayerMask.NameToLayer("Ground");
        Box(floor, new Vector2(40, 0.5f));
        Add<WaterDestroyer>(floor);
        return (cloud, water, spawns, gears);
    }

    static void BuildLevel(StageData data)
    {
        var canvas = CommonUi();
        var gameManager = Add<GameManager>(Go("GameManager"));

        // The gear list is dropped here; the level wires no Gear references itself.
        var (cloudObj, water, spawns, _) = World();
        var gasPrefab = Prefab("Gas");
        gasPrefab.tag = "Gas";
        // Gas has no gravity and a mass of 0.01.
        Add<Rigidbody2D>(gasPrefab, "gravityScale", 0f, "mass", 0.01f);
        Add<CircleCollider2D>(gasPrefab, "radius", 0.1f);
        Add<Gas>(gasPrefab);
        // The spawn points become the cloud's _posList. Water and gas get separate parent objects,
        // and gas is placed from GasPos.
        var cloud = Add<CloudGenerator>(cloudObj, "waterPrefab", water, "gasPrefab", gasPrefab,
            "waterParent", Go("Waters").transform, "gasParent", Go("Gases").transform, "gasPos", Go("GasPos").transform,
            "cloudEmoteAnim", Animator(Go("CloudEmote", cloudObj.transform), Idle()),
            "arrowAnim", Animator(Go("CloudArrow", cloudObj.transform), Idle()),
            "maskTrf", Go("CloudMask", cloudObj.transform).transform, "maskPosAnim", new CloudGenerator.MaskPosAnim(),
            "_posList", spawns);
        Devices(data);
        // The bonus sits at (0, -2), halfway between the two gears at x -3 and 3, and is also a
        // trigger.
        var bonus = Body("Bonus", new Vector3(0, -2f, 0), "Bonus");
        Box(bonus, new Vector2(1f, 1f), true);
        Add<BonusItemView>(bonus, "progressPerTake", 10, "_trfSprMask", Go("Mask", bonus.transform).transform,
            "particleTakeBonus", Add<ParticleSystem>(Go("BonusParticle", bonus.transform)));

        // The round's controllers.
        var stageObj = Go("Stage");
        // The cloud type alternates by stage: an even stage, such as 4, gets ONOFF, and an odd
        // one, such as 7, gets AMOUNT.
        var stage = Add<Stage>(stageObj, "stage", data.stage,
            "_typeCloud", data.stage % 2 == 0 ? CloudGenerator.TypeGenerator.ONOFF : CloudGenerator.TypeGenerator.AMOUNT);
        var score = Add<Score>(Go("Score"));

        var gearUiObj = Go("GearUI", canvas, true);
        // The gear icon is a UI prefab whose animator answers the getgear trigger with GetGear.
        var gearAnim = Animator(Prefab("GearIcon", true), Idle().On("getgear", "GetGear"));
        Set(Add<GearUI>(gearUiObj), "gearAnimPF", gearAnim, "rootGear", Go("Gears", gearUiObj.transform).transform,
            "ghostGearPF", Prefab("GhostGear", true), "stageText", Text("StageName", gearUiObj.transform));

        var countdown = Go("CountDownPanel", canvas, true);
        var timeUpGroup = Panel("TimeUpGroup", countdown.transform);
        // The time-up group starts inactive, which also hides its Restart and TimeUpMap buttons.
        timeUpGroup.gameObject.SetActive(false);
        Text("TimeUpText", timeUpGroup, "TIME UP");
        var clock = Go("Clock", countdown.transform, true);
        // The skip button is made with Add<Button> rather than Kit.Button, so it has no label
        // child and no click sound. Its Text sits on the button object itself.
        var skip = Add<Button>(Go("SkipBonus", clock.transform, true));
        var countdownPanel = Add<CountdownPanel>(countdown,
            "animClock", Animator(clock, new PlaceholderController("Hidden")
                .On("startclock16", "Open").On("startclock4", "Open").On("endclock1", "Timeout").On("endclock2", "Close")),
            "text", Text("ClockText", clock.transform), "skipText", Add<Text>(skip.gameObject, "text", "Tap to skip"),
            "animTextResult", Animator(Go("ResultText", countdown.transform, true), Idle().On("good", "Good").On("great", "Great").On("excellent", "Excellent")),
            "animReadyGo", Animator(Go("ReadyGo", countdown.transform, true), new PlaceholderController("ReadyGoAnim", 1f)),
            "animTimeUp", Animator(Go("TimeUp", countdown.transform, true), new PlaceholderController("TimeUpAnim", 1f)),
            "timeUpGroupRTrf", timeUpGroup);
        // Its listener is wired only here, because countdownPanel is created after the button.
        skip.onClick.AddPersistentListener(countdownPanel, "SkipExtraTime");
        Button("Restart", timeUpGroup, countdownPanel, "ClickRestart");
        Button("TimeUpMap", timeUpGroup, countdownPanel, "ClickBackToSelectStage");

        var starScore = Go("CurrentStarScore", canvas, true);
        // Each star list holds a single animator, whose star trigger plays Lost.
        Add<CurrentStarScoreUI>(starScore,
            "oneStarAnims", new List<Animator> { Animator(Go("Star1", starScore.transform, true), Idle().On("star", "Lost")) },
            "twoStarAnims", new List<Animator> { Animator(Go("Star2", starScore.transform, true), Idle().On("star", "Lost")) },
            "threeStarAnims", new List<Animator> { Animator(Go("Star3", starScore.transform, true), Idle().On("star", "Lost")) },
            "currentScoreSlider", Add<Slider>(Go("StarBar", starScore.transform, true)),
            "ghostScoreSlider", Add<Slider>(Go("GhostBar", starScore.transform, true)),
            "twoStarSlider", Add<Slider>(Go("TwoStarMark", starScore.transform, true)),
            "threeStarSlider", Add<Slider>(Go("ThreeStarMark", starScore.transform, true)));

        // These run before LevelDecor, which finds the SkillInfoUI objects made by SkillsGroup and
        // adds click sounds to them. Reversing the order would leave the skill buttons silent.
        SkillsGroup(canvas);
        HintPanel(canvas);
        StageTutorial(canvas, data); // ScenesGallery.cs
        LevelSettings(canvas);
        var restart = Go("RestartButtonLeftTop", canvas, true);
        // The inner Add runs first, so the RestartGameButton exists when the button's listener is
        // wired to it.
        Add<Button>(restart).onClick.AddPersistentListener(Add<RestartGameButton>(restart), "OnClick");

        var scoreTutorial = Go("ScoreTutorial", canvas, true);
        // Three step panels start inactive. ToList makes them now, because Select alone is lazy,
        // before ScoreTutorialUI and the Next buttons use the list.
        var steps = Enumerable.Range(1, 3).Select(i =>
        {
            var step = Panel("ScoreTutorialStep" + i, scoreTutorial.transform);
            Text("ScoreTutorialText", step, $"How the score works ({i}/3)");
            step.gameObject.SetActive(false);
            return step;
        }).ToList();
        var scoreTutorialUI = Add<ScoreTutorialUI>(scoreTutorial, "tutorialRTrfs", steps);
        steps.ForEach(s => Button("ScoreTutorialNext", s, scoreTutorialUI, "NextStep"));

        var result = ResultPanel(canvas);
        // References are set only after every part they point at exists.
        Set(stage, "gearUI", gearUiObj.GetComponent<GearUI>(), "scoreTutorialUI", scoreTutorialUI);
        Set(gameManager, "cloudGenerator", cloud, "stage", stage, "score", score, "resultUI", result);
        LevelDecor(canvas, cloudObj);
        // FillPlaceholders runs last so it sees every object the level made.
        Host.FillPlaceholders();
    }

    /// <summary>
    /// The order here is the skill index. It is passed to the drag callbacks and used to pick infos
    /// and ghosts in SkillsGroup (0 Obstacle, 1 ChangeDirection, 2 Heater, 3 Cooler).
    /// </summary>
    static readonly string[] skillNames = { "Obstacle", "ChangeDirection", "Heater", "Cooler" };

    // A skill prefab: selectable, kinematic, with a trigger or solid collider.
    static GameObject SkillPrefab(string name, string tag, Vector2 size, bool trigger)
    {
        var go = Prefab(name);
        go.tag = tag;
        // Skill prefabs are kinematic and ignore gravity, so they stay where they are dropped.
        Add<Rigidbody2D>(go, "bodyType", RigidbodyType2D.Kinematic, "gravityScale", 0f);
        Box(go, size, trigger);
        return go;
    }

    /// <summary>
    /// Each selector gets a child named Selected.
    /// </summary>
    static SkillSelector Selector(GameObject go) => Add<SkillSelector>(go, "selector", Go("Selected", go.transform), "OnActive", new SkillSelector.CallbackActive());

    static void SkillsGroup(Transform canvas)
    {
        var group = Go("SkillsGroup", canvas, true);
        var panel = Add<SkillPanel>(group);
        // Each button's BeginDrag, Drag and EndDrag entries call SkillPanel with the button's
        // index. For example, dragging HeaterButton calls DragSkill with 2.
        var infos = skillNames.Select((n, i) =>
        {
            var info = Go(n + "Button", group.transform, true);
            var trigger = Add<UnityEngine.EventSystems.EventTrigger>(info);
            foreach (var (id, method) in new[] { (UnityEngine.EventSystems.EventTriggerType.BeginDrag, "BeginDragSkill"),
                (UnityEngine.EventSystems.EventTriggerType.Drag, "DragSkill"), (UnityEngine.EventSystems.EventTriggerType.EndDrag, "EndDragSkill") })
            {
                var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = id };
                entry.callback.AddPersistentListener(panel, method, i);
                trigger.triggers.Add(entry);
            }
            return Add<SkillInfoUI>(info, "bgImg", Add<Image>(info), "amountText", Text(n + "Amount", info.transform));
        }).ToList();
        // One inactive ghost per skill, in skillNames order, placed on the canvas.
        var ghosts = skillNames.Select(n => { var g = Go(n + "Ghost", canvas, true); g.SetActive(false); return g; }).ToList();
        var error = Go("ErrorIcon", canvas, true);
        error.SetActive(false);

        // The obstacle ghost is a prefab with zero gravity, and its Rigidbody2D is handed to
        // ObstacleView.
        var ghost = Prefab("ObstacleGhost");
        Add<Rigidbody2D>(ghost, "gravityScale", 0f);
        Add<ObstacleGhostView>(ghost);
        // The obstacle is the only solid skill and the only one tagged Obstacle. The other three
        // are triggers tagged Skill, which matters for the DragAndDrop tag lists below.
        var obstacle = SkillPrefab("ObstacleSkill", "Obstacle", new Vector2(1.5f, 0.3f), false);
        Add<Obstacle>(obstacle);
        Add<ObstacleView>(obstacle, "ghostRigidbodyPrefab", ghost.GetComponent<Rigidbody2D>());
        Selector(obstacle);
        var direction = SkillPrefab("ChangeDirectionSkill", "Skill", new Vector2(1f, 1f), true);
        direction.layer = LayerMask.NameToLayer("ChangeDirection");
        Add<ChangeDirectionWater>(direction, "particle", Add<ParticleSystem>(Go("DirectionParticle", direction.transform)));
        var shoot = Go("ShootPoint", direction.transform);
        // The shoot point is one unit to the right of the skill in local space, and it is where
        // ChangeDirectionWaterView applies its force.
        shoot.transform.localPosition = new Vector3(1f, 0, 0);
        Add<ChangeDirectionWaterView>(direction, "_posAddForce", shoot.transform);
        // This selector sits on a child object, not on the prefab itself as with the other skills.
        Selector(Go("DirectionSelector", direction.transform));
        var heater = SkillPrefab("HeaterSkill", "Skill", new Vector2(2f, 2f), true);
        Add<Heater>(heater);
        Selector(heater);
        var cooler = SkillPrefab("CoolerSkill", "Skill", new Vector2(2f, 2f), true);
        Add<Cooler>(cooler);
        Selector(cooler);

        var textUp = Prefab("TextUp", true);
        Add<TextUp>(textUp, "text", Text("TextUpText", textUp.transform));
        // The group animator starts in Closed. Its ghosts and infos are taken by the same indexes
        // as skillNames.
        Set(panel, "anim", Animator(group, new PlaceholderController("Closed").On("Open", "Opened", true).On("Open", "Closed", false)),
            "obstacleGhostImg", ghosts[0], "changeDirectionGhostImg", ghosts[1], "heaterGhostImg", ghosts[2], "coolerGhostImg", ghosts[3],
            "errorIconImg", error, "obstaclePF", obstacle, "changeDirectionPF", direction, "heaterPF", heater, "coolerPF", cooler,
            "obstacleInfo", infos[0], "changeDirectInfo", infos[1], "heaterInfo", infos[2], "coolerInfo", infos[3],
            "textUpPF", textUp.GetComponent<TextUp>(), "parentTextUp", Go("TextUps", canvas, true).transform);
        Add<DragAndDrop>(Go("DragAndDrop"), "dragDropTags", new List<string> { "Skill" }, "limitDragTags", new List<string> { "Obstacle" });
    }

    // The devices a stage holds: an ice block where it has heaters; from world 2 circulating
    // water, a hole and a switch with its gate, all off the cloud's straight fall.
    static void Devices(StageData data)
    {
        // An ice block is built only for stages that give heater skills.
        if (data.skill.heater > 0)
        {
            var group = Go("IceBlockGroup");
            var ice = Body("IceBlock", new Vector3(-6, -1, 0), "Untagged");
            ice.transform.SetParent(group.transform);
            ice.layer = LayerMask.NameToLayer("IceBlock");
            Add<PolygonCollider2D>(ice, "isTrigger", true);
            // Three models share one spot, scaled 1.2 − 0.2 × i, which gives 1.0, 0.8 and 0.6.
            // Only the first starts active, and each collider starts disabled.
            var models = Enumerable.Range(1, 3).Select(i =>
            {
                var model = Body("IceModel" + i, new Vector3(-6, -1, 0), "Untagged");
                model.transform.SetParent(group.transform);
                model.transform.localScale = Vector3.one * (1.2f - 0.2f * i);
                if (i > 1) model.SetActive(false);
                return Add<PolygonCollider2D>(model, "m_Enabled", false);
            }).ToList();
            Add<IceBlockView>(ice, "countWater", 10, "waterModels", models);
        }
        // Stages up to 10 stop here. From stage 11 on, the circulating water, hole, switch and
        // gate are added.
        if (data.stage <= 10) return;
        var circulating = Body("CirculatingWater", new Vector3(6, 0, 0), "Untagged");
        circulating.layer = LayerMask.NameToLayer("CirculatingWater");
        Box(circulating, new Vector2(1.5f, 1.5f), true);
        Add<CirculatingWater>(circulating);
        // The Hole component is added with AddComponent directly, after its trigger box.
        Box(Body("Hole", new Vector3(7.5f, -3.5f, 0), "Untagged"), new Vector2(1, 1), true).gameObject.AddComponent<Hole>();
        var sw = Body("Switch", new Vector3(-7.5f, -3.5f, 0), "Untagged");
        Box(sw, new Vector2(1, 0.5f), true);
        // The switch reacts only to objects tagged Water, the tag given to the water prefab in
        // World.
        var swView = Add<SwitchView>(sw, "affectTags", new List<string> { "Water" }, "anim", Animator(Go("SwitchLamp", sw.transform), Idle().On("isOn", "On", true).On("isOn", "Off", false)));
        var gateObj = Body("Gate", new Vector3(-5.5f, -3f, 0), "Untagged");
        var gateBar = Go("GateBar", gateObj.transform);
        // The gate bar has a closed position of zero and an open one of (0, 2, 0). Its solid
        // collider is 0.3 by 2 when closed and 0.3 by 0.1, offset by (0, 2), when open.
        var gate = Add<GateView>(gateObj, "gate", gateBar.transform, "sec", 0.3f, "posOpen", new Vector3(0, 2, 0), "posClose", Vector3.zero,
            "boxCollider2D", Box(gateObj, new Vector2(0.3f, 2)), "sizeCloseCol", new Vector2(0.3f, 2), "sizeOpenCol", new Vector2(0.3f, 0.1f),
            "offsetOpenCol", new Vector2(0, 2));
        // One switch drives one gate.
        Add<SwitchAndGateView>(Go("SwitchAndGate"), "switches", new List<SwitchView> { swView }, "gates", new List<GateView> { gate });
    }

    static void HintPanel(Transform canvas)
    {
        // The three hint objects are world objects, not under the canvas, and each has a Play
        // controller.
        for (int i = 1; i <= 3; i++) Animator(Go("Hint" + i), new PlaceholderController("Play"));
        var panel = Go("HintPanel", canvas, true);
        var hints = Add<HintsUI>(panel);
        var popupUnlock = Panel("PopupUnlock", panel.transform, true);
        var speaker = Panel("Speaker", canvas);
        // The speaker's top, bottom and filter panels are canvas children and are not hidden.
        var speakerUi = Add<SpeakerHintUI>(speaker.gameObject, "topRect", Panel("SpeakerTop", canvas), "bottomRect", Panel("SpeakerBottom", canvas),
            "messageText", Text("HintMessage", speaker), "filterBlockRect", Panel("HintFilter", canvas),
            "dots", Enumerable.Range(1, 3).Select(i =>
            {
                var dot = Go("Dot" + i, speaker, true);
                // Each dot's imgObjs list runs in the order Active, Inactive, Lock.
                return Add<DotSpeakerHint>(dot, "imgObjs", new List<GameObject> { Go("Active", dot.transform, true), Go("Inactive", dot.transform, true), Go("Lock", dot.transform, true) });
            }).ToList());
        Set(speakerUi, "previousBtn", Button("PreviousHint", speaker, hints, "PreviousHint"), "nextBtn", Button("NextHint", speaker, hints, "NextHint"));
        // CloseHint and CloseUnlock both call CancelUnlock.
        Button("CloseHint", speaker, hints, "CancelUnlock");
        var notEnough = Panel("PopupNotEnoughCandy", panel.transform, true);
        Text("NotEnoughCandyText", notEnough, "Not enough candy");
        Button("CloseNotEnoughCandy", notEnough, hints, "ClickClosePopupNotEnoughCandy");
        var tutorial = Panel("HintTutorialPopup", panel.transform, true);
        Text("HintTutorialText", tutorial, "Unlock a hint for one candy");
        Button("SkipHintTutorial", tutorial, hints, "SkipTutorialHintPopup");
        var unlocked = Go("UnlockedText", popupUnlock, true);
        Text("AllUnlocked", unlocked.transform, "All hints unlocked");
        var locked = Go("LockText", popupUnlock, true);
        Set(hints, "unlockHintStepText", Text("UnlockStep", locked.transform), "unlockedTextGroup", unlocked, "lockTextGroup", locked,
            "amountCandyText", Text("CandyAmount", popupUnlock, "candy $"),
            "hintProgressList", Enumerable.Range(1, 3).Select(i =>
            {
                var slot = Go("HintProgress" + i, popupUnlock, true);
                // Each slot's statusObjs list runs in the order Unlock, Lock, Cannot.
                return Add<HintProgressUI>(slot, "statusObjs", new List<GameObject> { Go("Unlock", slot.transform, true), Go("Lock", slot.transform, true), Go("Cannot", slot.transform, true) });
            }).ToList(),
            "popupUnlock", popupUnlock, "popupNotEnoughCandy", notEnough,
            "hintBtn", Button("Hint", panel.transform, hints, "WatchHints"), "speakerHintUI", speakerUi,
            "unlockHintBtn", Button("UnlockHint", popupUnlock, hints, "ConfirmUnlock"),
            "watchHint", Button("WatchHint", popupUnlock, hints, "ShowCurrentHint"),
            "arrowAnim", Animator(Go("HintArrow", panel.transform, true), Idle()), "tutorialHintPopup", tutorial);
        Button("CloseUnlock", popupUnlock, hints, "CancelUnlock");
    }

    static void LevelSettings(Transform canvas)
    {
        var settings = Go("Settings", canvas, true);
        var view = Add<OtherButtonUIView>(settings, "rectTransformMask", Panel("SettingsMask", settings.transform),
            "sizeDeltaPos", new OtherButtonUIView.Vector2OpenAndClose { openPos = new Vector2(100, 400), closePos = new Vector2(100, 100) });
        var toggle = Toggle("SettingsToggle", settings.transform, view, "OnToggle");
        Set(toggle, "m_IsOn", false); // the settings start closed
        Set(view, "toggle", toggle);
        Button("BackToMap", settings.transform, view, "MoveToSelectStage");
        // This group has a sound toggle and an AutoWin button, with no logout or credits, unlike
        // the title's SettingGroup.
        var setting = Add<Setting>(Go("SettingGroup", settings.transform, true));
        Set(setting, "audioToggle", Toggle("SoundToggle", setting.transform, setting, "ToggleSound"));
        Button("AutoWin", setting.transform, setting, "AutoWin");
    }

    /// <summary>
    /// The rank, name, score and picture parts are created as siblings under parent, not under the
    /// slot, and named with the slot's prefix. For example, ResultFriend2Rank.
    /// </summary>
    public static UserProfileUI ProfileSlot(string name, Transform parent) =>
        Add<UserProfileUI>(Go(name, parent, true), "rank", Text(name + "Rank", parent), "rankBG", Image(name + "RankBG", parent),
            "name", Text(name + "Name", parent), "score", Text(name + "Score", parent), "profile", Add<RawImage>(Go(name + "Picture", parent, true)));

    static ResultUI ResultPanel(Transform canvas)
    {
        var panel = Panel("ResultUI", canvas, true);
        var starAnim = Idle().On("end", "End");
        // The star trigger takes a count n and plays Get{n}StarAnim, so 2 plays Get2StarAnim.
        for (int n = 1; n <= 3; n++) starAnim.On("star", $"Get{n}StarAnim", n);
        var friendGroup = Go("ResultFriends", panel, true);
        var bonusStar = Go("BonusStar", panel, true);
        // The bonus star starts inactive.
        bonusStar.SetActive(false);
        var result = Add<ResultUI>(panel.gameObject, "starAnim", Animator(Go("Stars", panel, true), starAnim),
            "bonusAnim", Animator(bonusStar, Idle().On("play", "Play").On("idle", "Shown")),
            "scoreText", Text("ResultScore", panel), "stageText", Text("ResultStage", panel),
            "friendGroup", friendGroup, "playerProfile", ProfileSlot("ResultPlayer", panel),
            "friends", Enumerable.Range(1, 3).Select(i => ProfileSlot("ResultFriend" + i, friendGroup.transform)).ToList());
        // Share and Skip are both kept on ResultUI. Next and RestartResult are only wired to it.
        Set(result, "shareBtn", Button("Share", panel, result, "Share"), "skipFilterBtn", Button("Skip", panel, result, "SkipAnimation"));
        Button("Next", panel, result, "ClickNextStage");
        Button("RestartResult", panel, result, "Restart");
        return result;
    }
}
