// Scene builders: the tutorial scenes the stage config names (Tutorial1-4), the galleries
// (Gallery1-3), and what a Level scene adds for its tutorial overlay and hint speaker.
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
    /// <summary>
    /// Registers a builder for each stage whose config names a tutorial scene, then Gallery1 to
    /// Gallery3.
    /// </summary>
    static void RegisterTutorialsAndGalleries()
    {
        // GetConfig runs Local.Init on first use, so this reads StageConfig.json. Stages with a
        // null or empty tutorialSceneName get no scene.
        foreach (var s in Local.GetConfig<StageConfig>().stages.Where(s => !string.IsNullOrEmpty(s.tutorialSceneName)))
            Host.RegisterScene(s.tutorialSceneName, () => BuildTutorial(s));
        for (int w = 1; w <= 3; w++)
        {
            // Each lambda needs its own copy, because the for variable is shared across
            // iterations. Capturing w directly would make every gallery build with 4, its value
            // after the loop.
            int world = w;
            Host.RegisterScene($"Gallery{world}", () => BuildGallery(world));
        }
    }

    // A tutorial scene: a paused intro, the stage's newest skill dropped on its spot, a tap on the
    // cloud; once both gears are full the pass panel leads on to the stage.
    static void BuildTutorial(StageData data)
    {
        var canvas = CommonUi();
        var (cloudObj, water, spawns, gears) = World();
        var cloud = Add<CloudGenerator>(cloudObj, "waterPrefab", water, "_posList", spawns);

        SkillsGroup(canvas);
        var manager = Add<TutorialManager>(Go("TutorialManager"));
        var s = data.skill;
        // Picks the last skill, in obstacle, changeDirection, heater, cooler order, that the stage
        // grants. For example, obstacle 2, changeDirection 0, heater 1, cooler 0 gives 2 (heater).
        // The same index casts to TypeSkill and picks the name in skillNames.
        var skill = new List<int> { s.obstacle, s.changeDirection, s.heater, s.cooler }.FindLastIndex(n => n > 0);

        // Each step panel starts inactive. Its text shows only when the step's objects are turned
        // on.
        GameObject Step(string text)
        {
            var step = Panel("TutorialStep", canvas);
            Text("TutorialText", step, text);
            step.gameObject.SetActive(false);
            return step.gameObject;
        }
        var intro = Step("Lead the water into the gears.");
        // onClick is given a fresh event so that the persistent listener below has something to
        // attach to.
        var introClick = Add<AreaClickTutorial>(intro, "type", AreaClickTutorial.Type.BUTTON, "needPause", true, "onClick", new AreaClickTutorial.OnClick());
        introClick.onClick.AddPersistentListener(manager, "NextStep");
        // The button calls Click on the intro's AreaClickTutorial, and its onClick then moves the
        // manager on a step.
        Button("TutorialNext", intro.transform, introClick, "Click");
        // The drop target for the skill: a 1.5 by 1.5 box at (0, 0.5), hidden until its step.
        var spot = Body("SkillSpot", new Vector3(0, 0.5f, 0), "AreaSkillTutorial");
        Box(spot, new Vector2(1.5f, 1.5f), true);
        Add<TargetSkillTutorial>(spot, "skillTarget", (SkillPanel.TypeSkill)skill);
        spot.SetActive(false);
        // An 8 by 1.5 box over the cloud's row at y 3.5, set at z -6.
        var cloudArea = Body("CloudArea", new Vector3(0, 3.5f, -6), "Untagged");
        Box(cloudArea, new Vector2(8, 1.5f), true);
        var rain = Add<AreaClickTutorial>(cloudArea, "onClick", new AreaClickTutorial.OnClick());
        // Persistent listeners run in the order they are added, so the rain spawns before the
        // manager moves on.
        rain.onClick.AddPersistentListener(cloud, "ClickSpawn");
        rain.onClick.AddPersistentListener(manager, "NextStep");
        cloudArea.SetActive(false);

        var pass = Panel("PassPanel", canvas, true);
        Text("PassText", pass, "Tutorial passed");
        Button("Play", pass, manager, "GoToGameplay");
        // The pass panel is both moved off screen and made inactive.
        pass.gameObject.SetActive(false);
        // objTutorialList holds three steps: the intro; the drag text with the spot; the tap text
        // with the cloud area. Each step becomes a TutorialItems of those objects. nextSceneName
        // is the stage's own scene, so passing leads on to it.
        Set(manager, "cloud", cloud, "skillPanel", canvas.Find("SkillsGroup").GetComponent<SkillPanel>(), "arvyPassPanel", pass,
            "amountWater", data.amountWater, "nextSceneName", data.sceneName, "obstacle", s.obstacle,
            "changeDirection", s.changeDirection, "heater", s.heater, "cooler", s.cooler, "gears", gears,
            "objTutorialList", new[] { new[] { intro }, new[] { Step($"Drag the {skillNames[skill]} skill onto its spot."), spot },
                new[] { Step("Tap the cloud to make it rain."), cloudArea } }
                .Select(objs => new TutorialManager.TutorialItems { objs = objs.ToList() }).ToList());
        Host.FillPlaceholders();
        // After the placeholders: a tutorial scene holds no Stage, Score or ResultUI.
        Add<GameManager>(Go("GameManager"), "tutorialScene", true, "cloudGenerator", cloud);
    }

    // A Level scene's additions: the hint speaker's top and bottom places, and the tutorial
    // overlay of a stage that TutorialConfig names (its animation object and message).
    static void StageTutorial(Transform canvas, StageData data)
    {
        // SpeakerTop and SpeakerBottom must already be under the canvas, or the cast yields null.
        // Top anchors at y 1 with position 150 - 300 = -150. Bottom anchors at y 0 with +150. Both
        // sit 150 units in from their edge.
        foreach (var (name, y) in new[] { ("SpeakerTop", 1f), ("SpeakerBottom", 0f) })
        {
            var rect = (RectTransform)canvas.Find(name);
            rect.anchorMin = new Vector2(0, y);
            rect.anchorMax = new Vector2(1, y);
            rect.anchoredPosition = new Vector2(0, 150 - 300 * y);
        }
        // Only the first TutorialConfig entry for the stage counts. With none, the Level scene has
        // no overlay.
        var tutorial = Local.GetConfig<TutorialConfig>().stages.FirstOrDefault(t => t.stage == data.stage);
        if (tutorial == null) return;
        Animator(Go(tutorial.nameAnim, canvas, true), new PlaceholderController("Tutorial-FirstTime", 2f));
        var panel = Panel("StageTutorial", canvas);
        var overlay = Add<Tutorial>(panel.gameObject, "mainObj", panel.gameObject, "messageText", Text("StageTutorialText", panel));
        Button("SkipStageTutorial", panel, overlay, "SkipTutorial");
    }

    // A world's gallery: a piece of the picture per starred stage (a set for 16:9, one for 4:3),
    // the dry fountain before the world's last stage is won, after it the doors and water.
    static void BuildGallery(int world)
    {
        var canvas = CommonUi();
        // Both borders span x -4 to 4, and the narrow one also sets size 7. The lists start empty
        // rather than null.
        var camera = Add<CameraMove>(GameObject.Find("Main Camera"), "wideBorderCamera", new BorderCamera { minX = -4, maxX = 4 },
            "narrowBorderCamera", new BorderCamera { minX = -4, maxX = 4, size = 7 },
            "otherCameras", new List<Camera>(), "tags", new List<string>(), "layers", new List<string>());
        var picture = Go("Picture");
        var before = Go("BeforeGroup", picture.transform);
        Text("DryText", before.transform, "The fountain is dry");
        var after = Go("AfterGroup", picture.transform);
        Text("FlowText", after.transform, "The fountain flows");
        var tutorial = Panel("GalleryTutorial", canvas, true);
        var manager = Add<GalleryManager>(Go("GalleryManager"), "needGroupPos", true, "camera", camera, "group", picture,
            "beforeGroup", before, "afterGroup", after, "tutorial", tutorial,
            "doors", new[] { 1, 2 }.Select(i => Animator(Go("Door" + i, after.transform), Idle().On("open", "Open").On("forceOpen", "Opened"))).ToList(),
            "maskWaterAnim", Animator(Go("WaterMask", after.transform), Idle().On("open", "Open")));
        // Each shape gets a disabled jigsaw animator and ten pieces. Fields are set by suffixed
        // names such as jigsawAnim16_9 and jigsaws4_3.
        foreach (var shape in new[] { "16_9", "4_3" })
        {
            var anim = Animator(Go("Jigsaw" + shape, picture.transform), new PlaceholderController("GalleryPic", 2f));
            anim.enabled = false;
            var pieces = Go("Pieces" + shape, canvas, true);
            Set(manager, "jigsawAnim" + shape, anim, "jigsaws" + shape, Enumerable.Range(1, 10).Select(i =>
            {
                // Pieces are numbered ten per world: in world 2, i 3 reads "piece 13", so that
                // world shows pieces 11 to 20. Each piece starts inactive.
                var piece = Text("Piece" + i, pieces.transform, $"piece {(world - 1) * 10 + i}").gameObject;
                piece.SetActive(false);
                return piece;
            }).ToList());
        }
        Text("GalleryTutorialText", tutorial, "Every stage won with a star adds a piece of the picture");
        Button("CloseGalleryTutorial", tutorial, manager, "CloseTutorial");
        Button("BackToMap", canvas, manager, "GoBack");
        Host.FillPlaceholders();
    }
}
