/*
 * Runs a tutorial scene as an ordered list of object groups. Awake sets the static instance,
 * configures the clouds and skill panel, hooks each gear's success callback and starts the first
 * step. Each NextStep hides the current group, waits, then shows the next group. Once every step
 * is used and every gear is taken, the tutorial is saved and the pass panel appears. The public
 * skill fields hold the current skill target set by TargetSkillTutorial.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// class จัด flow ของ tutorial
/// </summary>
public class TutorialManager : MonoBehaviour
{
    //เหตุผลที่ต้องใส่ singleton เพี้ยงเพราะว่าให้ skill ใช้แบบ target enums
    private static TutorialManager instance;
    [SerializeField] private CloudGenerator cloud;
    [SerializeField] private SkillPanel skillPanel;
    [SerializeField] private RectTransform arvyPassPanel;

    [Header("Skills")]
    public int skillTarget = -1;
    public Vector3 posSpawnSkill = Vector3.up * 10000f;

    [Header("Settings")]
    [SerializeField] private int amountWater;
    [SerializeField] private string nextSceneName;
    [SerializeField] private int obstacle;
    [SerializeField] private int changeDirection;
    [SerializeField] private int heater;
    [SerializeField] private int cooler;

    [SerializeField] private List<Gear> gears;
    private int gearAmount = 0;

    [SerializeField] private List<TutorialItems> objTutorialList = new List<TutorialItems>();

    /// <summary>
    /// This starts as an empty item, so the first NextStep has nothing to hide.
    /// </summary>
    private TutorialItems currentTutorial = new TutorialItems();

    /// <summary>
    /// The step starts at -1 so that the first increment selects index 0.
    /// </summary>
    private int step = -1;
    public static TutorialManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;

        cloud.SetCloud(CloudGenerator.TypeGenerator.ONOFF, amountWater);
        skillPanel.Setup(obstacle, changeDirection, heater, cooler);

        gears.ForEach((g) =>
        {
            g.callBackProgressSuccess += TakeGear;
        });

        NextStep(0.5f);
    }

    /// <summary>
    /// จัดการ flow ของ tutorialproceed toturial
    /// </summary>
    /// <param name="secDelay"> เวลาหน่วงก่อนไปขั้นถัดไป (วินาที) </param>
    public async void NextStep(float secDelay = 0.5f)
    {
        if (currentTutorial != null && currentTutorial.objs.Count > 0)
        {
            currentTutorial.objs.ForEach((o) =>
            {
                o.SetActive(false);
            });
        }

        // The delay is in seconds and converted to milliseconds. For example, 0.5 becomes 500 ms.
        await Task.Delay((int)(secDelay * 1000));

        step++;

        if (step < objTutorialList.Count)
        {
            objTutorialList[step].objs.ForEach((o) =>
            {
                o.SetActive(true);
            });
            currentTutorial = objTutorialList[step];
        }
        else
        {
            CheckPassTutorial();
        }
    }

    /// <summary>
    /// เช็ค state ผ่ามด่านตัว tutorial
    /// </summary>
    private async void CheckPassTutorial()
    {
        // Both conditions must hold. For example, with three gears and all steps shown but only
        // two gears taken, nothing happens until the third TakeGear call.
        if (step >= objTutorialList.Count && gearAmount >= gears.Count)
        {
            UserData.Instance.SaveTutorial(SceneManager.GetActiveScene().name);

            await Task.Delay(1500);

            arvyPassPanel.gameObject.SetActive(true);
            arvyPassPanel.anchoredPosition = Vector2.zero;
        }
    }

    public void TakeGear(Transform transform)
    {
        // Each success callback counts once toward the gear total, and every callback re-runs the
        // pass check.
        gearAmount++;
        CheckPassTutorial();
    }

    public async void GoToGameplay()
    {
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);

        SceneManager.LoadScene(nextSceneName);
    }

    public void SetTargetSkill(int idxTypeSkill, Vector3 posSpawnSkill)
    {
        skillTarget = idxTypeSkill;
        this.posSpawnSkill = posSpawnSkill;
    }

    [System.Serializable]
    public class TutorialItems
    {
        public List<GameObject> objs = new List<GameObject>();
    }
}
