// Scene builders' additions for the screen's shape and the decorations (jobs 20, 21), the Effects
// scene that holds the effect assets' demo scripts, and the host commands that show them.
using System.Linq;
using Destructible2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using static Kit;

public static partial class Scenes
{
    static RectTransform Stretch(string name, Transform canvas)
    {
        var area = Panel(name, canvas);
        area.anchorMin = Vector2.zero;
        area.anchorMax = Vector2.one;
        area.sizeDelta = Vector2.zero;
        return area;
    }

    // A UI area kept 16:9 on wider screens.
    static void UiArea(string name, Transform canvas)
    {
        var area = Stretch(name, canvas);
        Add<AspectRatioUIControl>(area.gameObject, "panel", area);
    }

    static GameObject At(string name, float x, float y, float z = 0)
    {
        var go = Go(name);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    // A star that twinkles one of four ways, picked as its animator starts (WhiteStar).
    static void Twinkle(Transform parent)
    {
        var controller = new PlaceholderController("Twinkle").With(new WhiteStar());
        for (int i = 0; i < 4; i++) controller.On("random", "Star" + i, i);
        Animator(Go("WhiteStar", parent, true), controller);
    }

    static void TitleDecor(Transform canvas)
    {
        UiArea("TitleArea", canvas);
        Twinkle(canvas);
    }

    // The map's UI area, its 16:9 or 4:3 background, a bird flying over now and then with its
    // shadow, trees swaying out of step, a blinking sparkle, a star and a beam on the locator.
    static void MapDecor(Transform canvas, Transform locator)
    {
        UiArea("MapArea", canvas);
        var background = Go("Background");
        Add<ObjectActiveAspectRatio>(background, "obj16_9", Go("Background16_9", background.transform), "obj4_3", Go("Background4_3", background.transform));
        var bird = At("Bird", 9, 4);
        Add<BirdDecoration>(Go("Birds"), "posStart", At("BirdStart", -9, 3).transform, "posTarget", At("BirdTarget", 9, 4).transform,
            "birdTrf", bird.transform, "secFly", 2f, "minDelay", 0.5f, "maxDelay", 1.5f);
        Add<FollowObject>(bird, "followerObj", At("BirdShadow", 9, 4, 1));
        for (int i = 1; i <= 3; i++)
            Add<DelayActiveAnimation>(Animator(At("Tree" + i, 3 * i - 6, -3), new PlaceholderController("Sway")).gameObject, "minSec", 0.5f, "maxSec", 1.5f);
        Add<ActiveObjectLoop>(Go("SparkleLoop"), "targetObj", At("Sparkle", 6, 2), "secActive", 1f, "secInactive", 0.5f);
        Twinkle(canvas);
        Add<Beam>(Go("Beam"), "mainObj", locator.gameObject, "blockObj", Go("LocatorBeam", canvas, true));
    }

    // The level's letterbox (the camera and the game area), a marker on the cloud, and a touch
    // on a skill button plays the click sound (its EventTrigger's PointerClick).
    static void LevelDecor(Transform canvas, GameObject cloud)
    {
        Add<AspectRatioControl>(GameObject.Find("Main Camera"), "panel", Stretch("GameArea", canvas));
        Add<SetUIPosToWorldPos>(Go("CloudMarker", canvas, true), "trfTarget", cloud.transform);
        foreach (var skill in Object.FindObjectsOfType<SkillInfoUI>())
        {
            skill.GetComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerClick });
            Add<ButtonSoundScript>(skill.gameObject, "buttonType", ButtonSoundScript.ButtonType.TRIGGERCLICK);
        }
    }

    // The effect assets' demo: Z and X step through the 52 effects, C plays the shown one again;
    // each effect goes at the next key. Up and Down spin the wheel.
    static void BuildEffects()
    {
        Kit.Camera();
        var kinds = new[] { Effect("Spin", typeof(Animation), typeof(csAnimationSpin)), Effect("Drift", typeof(ParticleSystem), typeof(csParticleMove)),
            Effect("Swirl", typeof(ParticleSystem), typeof(FXQ_RotateShapeParticle)), Effect("Liquid", typeof(LiquidGenarate)) };
        Set(kinds[2].GetComponent<FXQ_RotateShapeParticle>(), "m_RotationOvertime", new Vector3(0, 0, 90));
        Set(kinds[3].GetComponent<LiquidGenarate>(), "_prefab", Prefab("Drop"));
        Add<csShowAllEffect>(Go("EffectBrowser"), "Effect", Enumerable.Range(0, 52).Select(i => kinds[i % 4].transform).ToArray(),
            "EffectName", Enumerable.Range(0, 52).Select(i => kinds[i % 4].name).ToArray(), "Text1", Add<GUIText>(Go("EffectName")));
        var wheel = Go("Wheel");
        Add<Rigidbody>(wheel);
        var motion = Add<SpriteRenderer>(Go("MotionVectors", wheel.transform));
        Add<D2dSorter>(motion.gameObject).SortingOrder = 1;
        Add<ExampleWheelController>(wheel, "acceleration", 100f, "motionVectorRenderer", motion);
    }

    static GameObject Effect(string name, params System.Type[] parts)
    {
        var effect = Prefab(name);
        foreach (var t in parts.Append(typeof(csDestroyEffect))) effect.AddComponent(t);
        return effect;
    }

    // Host commands: screen W H, scene NAME, audio, where NAME (see README.md).
    public static string Command(string[] w)
    {
        string arg = string.Join(" ", w.Skip(1));
        switch (w[0])
        {
            case "screen":
                if (w.Length < 3 || !int.TryParse(w[1], out var width) || !int.TryParse(w[2], out var height) || width <= 0 || height <= 0) return "screen W H: two sizes in pixels";
                (Screen.width, Screen.height) = (width, height);
                return "";
            case "scene":
                if (!Host.HasScene(arg)) return $"no scene named {arg}";
                SceneManager.LoadScene(arg);
                return "";
            case "audio":
                var audio = AudioManager.Instance;
                if (!audio) return "no AudioManager";
                return $"music: {audio.bgmSource.clip?.name} ({(audio.bgmSource.isPlaying ? "playing" : "stopped")}), volume {AudioListener.volume}, effects: "
                    + string.Join(", ", audio.sfxSourceList.Where(s => s.isPlaying).Select(s => s.clip?.name));
            default:
                var go = GameObject.Find(arg);
                if (!go) return $"no object named {arg}";
                var t = go.transform;
                var text = $"{go.name} at {t.position}, turned {t.eulerAngles}";
                if (t is RectTransform r) text += $", anchors x {r.anchorMin.x:F3} to {r.anchorMax.x:F3}, size {r.sizeDelta}";
                if (go.GetComponent<Camera>() is Camera c) text += $", rect {c.rect}, size {c.orthographicSize}";
                if (go.GetComponent<Animator>() is Animator a) text += a.enabled ? ", animator on" : ", animator off";
                return text;
        }
    }
}
