/*
 * Runs a gallery scene for one level, parsed from the scene name, and shows a jigsaw piece for
 * each of that level's stages cleared with at least one star. It then chooses between the unlock
 * animation and a static before/after layout. Static fields carry requests between scenes:
 * animationLevel asks for the animation once, and needShowTutorial shows the tutorial panel. Start
 * selects the 16:9 or 4:3 jigsaw set before counting pieces, and GoBack fades out and loads a Map
 * scene.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NorriLix;

public class GalleryManager : MonoBehaviour
{
    /// <summary>
    /// -1 means no animation is pending; PlayAnimation resets it, so the animation plays only on
    /// the first visit after it is set.
    /// </summary>
    public static int animationLevel = -1;

    [Header("SetGroupPosition")]
    [SerializeField]
    private bool needGroupPos;
    [SerializeField]
    private CameraMove camera;
    [SerializeField]
    private GameObject group;
    [SerializeField]
    private Vector3 widePos = new Vector3(0, 2.8f, 0);
    [SerializeField]
    private Vector3 narrowPos = new Vector3(0, 1, 0);

    [Space(20)]
    [SerializeField]
    private GameObject beforeGroup;
    [SerializeField]
    private GameObject afterGroup;

    [Header("After Group")]
    [SerializeField]
    private List<Animator> doors;
    [SerializeField]
    private Animator maskWaterAnim;

    [Header("Tutorial")]
    [SerializeField]
    private RectTransform tutorial;

    [Header("Jigsaw")]
    [SerializeField]
    private Animator jigsawAnim16_9;
    [SerializeField]
    private Animator jigsawAnim4_3;
    [SerializeField]
    private List<GameObject> jigsaws16_9;
    [SerializeField]
    private List<GameObject> jigsaws4_3;

    private Animator jigsawAnim;
    private List<GameObject> jigsaws;

    public static bool needShowTutorial = false;

    static string open = "open";
    static string forceOpen = "forceOpen";

    private int level;
    private bool playedAnimation = false;

    private void Start()
    {
        SetJigsaws();
        if (needGroupPos)
        {
            if (camera.Wide)
            {
                group.transform.position = widePos;
            }
            else
            {
                group.transform.position = narrowPos;
            }
        }
        // Example: scene Gallery2 gives level 2; a name without digits after the prefix makes
        // int.Parse throw.
        level = int.Parse(SceneManager.GetActiveScene().name.Substring("Gallery".Length));
        int jigsawCount = SetJigsawsActive();
        if (animationLevel == level)
        {
            PlayAnimation();
        }
        else
        {
            SetupStaticScene();
            // The jigsaw animator object stays visible only while fewer than ten pieces are
            // cleared.
            jigsawAnim.gameObject.SetActive(jigsawCount < 10);
        }

        if (needShowTutorial)
        {
            // The tutorial is shown by moving it to the anchored origin; CloseTutorial hides it by
            // moving it 10000 units up.
            tutorial.anchoredPosition = Vector2.zero;
        }
    }

    private int SetJigsawsActive()
    {
        // A stage name like Level2-3 becomes 2-3 and then 2, which is compared as a string with
        // level. The i-th matching config stage drives jigsaws[i], and stages beyond the list's
        // length are counted but not shown.
        var stageConfigList = Local.GetConfig<StageConfig>().stages.Where(stage => stage.sceneName.Substring("Level".Length).Split('-')[0] == level + "").ToList();
        var stageData = Local.GetProfile<StageProfile>();
        int jigsawCount = 0;
        for (int i = 0; i < stageConfigList.Count; i++)
        {

            // SingleOrDefault returns null for an unplayed stage and throws if the profile holds
            // two records for it.
            var data = stageData.stages.Where(s => s.stage == stageConfigList[i].stage).SingleOrDefault();

            bool active = false;
            if (data != null)
            {
                if (data.star > 0)
                {
                    active = true;
                }
            }

            if (jigsaws.Count > i)
            {
                jigsaws[i].SetActive(active);
            }

            if (active)
            {
                jigsawCount++;
            }
        }

        return jigsawCount;
    }

    /// <summary>
    /// Start does not await this, so it runs across frames: once the GalleryPic state finishes the
    /// doors open, and three seconds later the water mask is triggered.
    /// </summary>
    private async void PlayAnimation()
    {
        AudioManager.Instance.ChangeBGM(BGMType.SELECTSTAGE_WATER);
        jigsawAnim.enabled = true;
        playedAnimation = true;
        animationLevel = -1;
        beforeGroup.SetActive(false);
        afterGroup.SetActive(true);
        maskWaterAnim?.gameObject.SetActive(true);
        await WaitAnimationEnded(jigsawAnim, "GalleryPic");
        doors.ForEach(d => d.SetTrigger(open));
        await Task.Delay(3000);
        maskWaterAnim?.SetTrigger(open);

    }

    private void SetupStaticScene()
    {
        // The level's last stage in config order decides the layout; Last throws if the config has
        // no stage for this level.
        var lastLevel = Local.GetConfig<StageConfig>().stages.Where(s => s.sceneName.Split('-')[0] == string.Format("Level{0}", level)).ToList().Last();
        var data = Local.GetProfile<StageProfile>().stages.Where(s => s.stage == lastLevel.stage && s.star > 0).SingleOrDefault();
        if (data != null)
        {
            beforeGroup.SetActive(false);
            afterGroup.SetActive(true);
            maskWaterAnim?.gameObject.SetActive(false);
            doors.ForEach(d => d.SetTrigger(forceOpen));
            AudioManager.Instance.ChangeBGM(BGMType.SELECTSTAGE_WATER);
        }
        else
        {
            beforeGroup.SetActive(true);
            afterGroup.SetActive(false);
            AudioManager.Instance.ChangeBGM(BGMType.SELECTSTAGE_NOWATER);
        }
    }

    private void SetJigsaws()
    {
        // An aspect above 1.5 selects the 16:9 set, so 16:9 (about 1.78) counts as wide and 4:3
        // (about 1.33) does not.
        bool is16_9 = Camera.main.aspect > 1.5f;
        jigsaws = is16_9 ? jigsaws16_9 : jigsaws4_3;
        jigsawAnim = is16_9 ? jigsawAnim16_9 : jigsawAnim4_3;
        jigsawAnim4_3.gameObject.SetActive(!is16_9);
        jigsawAnim16_9.gameObject.SetActive(is16_9);
    }

    public void CloseTutorial()
    {
        tutorial.anchoredPosition = Vector2.up * 10000;
        needShowTutorial = false;
        UserData.Instance.StampTutorialGallery(level);
    }

    public async void GoBack()
    {
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        if (playedAnimation)
        {
            // After the unlock animation the player moves on to the next map, so level 1 loads
            // Map2, except level 3, which returns to Map3.
            int mapNum = level == 3 ? level : level + 1;
            SceneManager.LoadScene(string.Format("Map{0}", mapNum));
        }
        else
        {
            SceneManager.LoadScene(string.Format("Map{0}", level));
        }
    }

    /// <summary>
    /// Polls every 20 ms until layer 0 enters the named state, then until its normalizedTime passes
    /// 1; if the state is never entered, the task never completes.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
        {
            await Task.Delay(20);
        }
    }


}
