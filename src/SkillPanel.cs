/*
 * Tracks how many of each of four skill types the player may still place, and lets them be dragged
 * from a panel onto the scene. BeginDragSkill takes one from the count and shows a ghost image.
 * DragSkill moves the ghost and the error icon with the pointer. EndDragSkill hides them and calls
 * PlaceSkill, which spawns the prefab and passes it to the game manager, or gives the count back
 * when the spot is rejected. After play, CountSkillTextUpAsync turns each unused skill into a
 * pooled score popup, one per second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillPanel : MonoBehaviour {
    /// <summary>
    /// World z given to placed skills and used for the drag-time placement check; PlaceSkill uses
    /// -4 instead for change-direction skills.
    /// </summary>
    const int posZskill = -5;

    [Header("Radius Check Place Skill")]
    [SerializeField] float radiusCheckPlaceSkill = 0.9f;

    [Space(15)]
    [SerializeField] Animator anim;

    [SerializeField] GameObject obstacleGhostImg;
    [SerializeField] GameObject changeDirectionGhostImg;
    [SerializeField] GameObject heaterGhostImg;
    [SerializeField] GameObject coolerGhostImg;
    [SerializeField] GameObject errorIconImg;

    [Header("Skill Prefabs")]
    [SerializeField] GameObject obstaclePF;
    [SerializeField] GameObject changeDirectionPF;
    [SerializeField] GameObject heaterPF;
    [SerializeField] GameObject coolerPF;

    /// <summary>
    /// Remaining uses per skill type, filled once by Setup. It is decremented when a drag starts,
    /// so during a drag it already excludes the skill being dragged.
    /// </summary>
    Dictionary<TypeSkill, int> countSkillDict = new Dictionary<TypeSkill, int>();
    /// <summary>
    /// Ghost of the skill being dragged, or null when no drag is active; DragSkill and EndDragSkill
    /// do nothing while it is null.
    /// </summary>
    GameObject currentGhost;

    [Header("UI")]
    [SerializeField] SkillInfoUI obstacleInfo;
    [SerializeField] SkillInfoUI changeDirectInfo;
    [SerializeField] SkillInfoUI heaterInfo;
    [SerializeField] SkillInfoUI coolerInfo;

    [SerializeField] TextUp textUpPF;
    [SerializeField] Transform parentTextUp;
    List<TextUp> unusedTextUps = new List<TextUp>();

    List<string> canPlaceGeneralSkillTags = new List<string> { "Cloud", "RotateSkillArea", "AreaSkillTutorial" };
    /// <summary>
    /// A collider with one of these tags, or on one of these layers, does not block placement of
    /// the change-direction, heater or cooler skills.
    /// </summary>
    List<string> canPlaceGeneralSkillLayers = new List<string> { "IceBlock", "PandoAbsorb", "Gas", "TransparentFX", "MetaBalls", "FloatWater", "CirculatingWater" };

    List<string> canPlaceObstacleSkillTags = new List<string> { "Cloud", "RotateSkillArea", "AreaSkillTutorial" };
    /// <summary>
    /// Obstacle skills use the same tags, but their layer list leaves out "IceBlock" and "Gas", so
    /// an obstacle cannot be placed over those layers.
    /// </summary>
    List<string> canPlaceObstacleSkillLayers = new List<string> { "PandoAbsorb", "TransparentFX", "MetaBalls", "FloatWater", "CirculatingWater" };

    void Start() {
        // In the tutorial scene the counts are not read from the stage data, so Setup has to be
        // called by other code.
        if (GameManager.Instance.tutorialScene) return;

        var data = GameManager.Instance.stage.StageData.skill;

        Setup(data);
    }

    void Setup(NorriLix.StageData.SkillData skillData) {
        Setup(skillData.obstacle, skillData.changeDirection, skillData.heater, skillData.cooler);
    }

    /// <summary>
    /// Uses Dictionary.Add, so calling Setup a second time on the same panel throws
    /// ArgumentException for the duplicate keys.
    /// </summary>
    public void Setup(int obstacle, int changeDirection, int heater, int cooler) {
        countSkillDict.Add(TypeSkill.OBSTACLE, obstacle);
        countSkillDict.Add(TypeSkill.CHANGEDIRECTION, changeDirection);
        countSkillDict.Add(TypeSkill.HEATER, heater);
        countSkillDict.Add(TypeSkill.COOLER, cooler);

        UpdateTextAmount();
    }

    #region Drag Skill
    GameObject GetGhost(TypeSkill type) {
        switch(type) {
            case TypeSkill.OBSTACLE:
                return obstacleGhostImg;
            case TypeSkill.CHANGEDIRECTION:
                return changeDirectionGhostImg;
            case TypeSkill.HEATER:
                return heaterGhostImg;
            case TypeSkill.COOLER:
                return coolerGhostImg;
            default:
                throw new Exception($"Not found this type ({type})");
        }
    }

    public void ShowPanel(bool isShow) {
        anim.SetBool("Open", isShow);
    }

    /// <summary>
    /// typeIdx is the TypeSkill value as an int, e.g. 2 for HEATER. The count is taken at drag
    /// start, and PlaceSkill returns it if placement fails.
    /// </summary>
    public void BeginDragSkill(int typeIdx) {
        if(!CanDragForPlaceSkill(typeIdx)) return;

        currentGhost = GetGhost((TypeSkill)typeIdx);
        currentGhost.SetActive(true);

        RentAmount((TypeSkill)typeIdx);
    }

    void RentAmount(TypeSkill type) {
        countSkillDict[type]--;

        UpdateTextAmount(type);
    }

    void ReturnAmount(TypeSkill type) {
        countSkillDict[type]++;

        UpdateTextAmount(type);
    }

    bool CanDragForPlaceSkill(int typeIdx) {
        return GameManager.Instance.status == GameManager.Status.BEFORE_RAIN
                && countSkillDict[(TypeSkill)typeIdx] > 0;
    }

    public void DragSkill(int typeIdx) {
        if(currentGhost == null) return;

        // The world position is used only for the placement check. The ghost itself follows the
        // screen-space mouse position, as a UI element.
        var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = posZskill;
        CheckActiveErrorIcon(typeIdx, pos);

        currentGhost.transform.position = Input.mousePosition;
    }

    void CheckActiveErrorIcon(int typeIdx, Vector3 position) {
        var canPlace = IsCurrentPointerCanPlaceSkill((TypeSkill)typeIdx,position);
        // The icon stays hidden while the pointer is over UI, even though CanPlaceSkill rejects UI
        // positions, so hovering the panel does not show an error.
        errorIconImg.SetActive(!canPlace && !IsPointerOverUIObject());

        errorIconImg.transform.position = Input.mousePosition;
    }

    public void EndDragSkill(int typeIdx) {
        if(currentGhost == null) return;

        // The ghost is moved far off-screen before it is deactivated, and currentGhost is cleared
        // so that later drag and end calls do nothing until a new drag begins.
        currentGhost.transform.position = Vector3.up * 10000;
        currentGhost.SetActive(false);

        errorIconImg.SetActive(false);
        currentGhost = null;

        PlaceSkill(typeIdx);
    }

    void PlaceSkill(int typeIdx) {
        var type = (TypeSkill)typeIdx;

        var position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        position.z = type == TypeSkill.CHANGEDIRECTION ? -4 : posZskill;

        if(IsCurrentPointerCanPlaceSkill(type, position)) {
            // A tutorial skillTarget of -1 accepts any type. Otherwise a different type, e.g.
            // target 1 with a heater (2), is refunded.
            if(GameManager.Instance.tutorialScene && TutorialManager.Instance.skillTarget != -1 && TutorialManager.Instance.skillTarget != (int)type) {
                ReturnAmount(type);
                return;
            }

            if(GameManager.Instance.tutorialScene) {
                if(!IsCurrentPointerCanPlaceSkillForTutorial(position)) {
                    ReturnAmount(type);
                    return;
                }

                var defaultPos = Vector3.up * 10000;
                // Vector3.up * 10000 is read as "no fixed spawn point". Any other value makes the
                // skill appear at that tutorial point instead of under the pointer.
                var isHasPosSpawnSkill = TutorialManager.Instance.posSpawnSkill != defaultPos;
                GameManager.Instance.ActiveSkill(GenerateSkill(type, isHasPosSpawnSkill ? TutorialManager.Instance.posSpawnSkill : position));
                GameManager.Instance.tutorialManager.NextStep(0.5f);
                return;
            }

            GameManager.Instance.ActiveSkill(GenerateSkill(type, position));
            GameManager.Instance.stage.LogUseSkill();
        } else {
            ReturnAmount(type);
        }
    }

    /// <summary>
    /// For a change-direction skill the SkillSelector is looked up on a child of the prefab; for
    /// the others it is on the root. The result is null if that component is missing.
    /// </summary>
    SkillSelector GenerateSkill(TypeSkill type, Vector3 position) {
        var skill = Instantiate(GetSkillPrefab(type));
        skill.transform.position = position;

        SkillSelector script = null;

        switch(type) {
            case TypeSkill.OBSTACLE:
            case TypeSkill.HEATER:
            case TypeSkill.COOLER:
                script = skill.GetComponent<SkillSelector>();
                break;
            case TypeSkill.CHANGEDIRECTION:
                script = skill.GetComponentInChildren<SkillSelector>();
                break;
        }

        return script;
    }

    bool IsCurrentPointerCanPlaceSkillForTutorial(Vector3 position) {
        // OverlapCircle returns just one collider, so only that collider's tag is checked.
        var hit = Physics2D.OverlapCircle(position, radiusCheckPlaceSkill);
        return (hit != null && hit.tag == "AreaSkillTutorial");
    }

    bool IsCurrentPointerCanPlaceSkill(TypeSkill type, Vector3 position) {
        var hit = Physics2D.OverlapCircle(position, radiusCheckPlaceSkill);
        return CanPlaceSkill(hit, type);
    }

    /// <summary>
    /// Returns false over UI. An empty spot (null hit) returns true. Otherwise the result depends
    /// on the hit collider's tag or layer name, looked up in the lists for the skill type.
    /// </summary>
    bool CanPlaceSkill(Collider2D hit, TypeSkill type) {
        if(IsPointerOverUIObject()) return false;

        if(hit != null) {
            switch(type) {
                case TypeSkill.OBSTACLE:
                    return canPlaceObstacleSkillTags.Contains(hit.tag) || canPlaceObstacleSkillLayers.Contains(LayerMask.LayerToName(hit.gameObject.layer));
                case TypeSkill.CHANGEDIRECTION:
                case TypeSkill.HEATER:
                case TypeSkill.COOLER:                
                    return canPlaceGeneralSkillTags.Contains(hit.tag) || canPlaceGeneralSkillLayers.Contains(LayerMask.LayerToName(hit.gameObject.layer));
                default:
                    throw new Exception($"Not found this type in cases ({type})");
            }
        }

        return true;
    }
    #endregion

    #region Handle UI
    void UpdateTextAmount() {
        UpdateTextAmount(TypeSkill.OBSTACLE);
        UpdateTextAmount(TypeSkill.CHANGEDIRECTION);
        UpdateTextAmount(TypeSkill.HEATER);
        UpdateTextAmount(TypeSkill.COOLER);
    }

    void UpdateTextAmount(TypeSkill type) {
        GetSkillInfo(type).UpdateAmount(countSkillDict[type]);
    }

    SkillInfoUI GetSkillInfo(TypeSkill type) {
        switch(type) {
            case TypeSkill.OBSTACLE:
                return obstacleInfo;
            case TypeSkill.CHANGEDIRECTION:
                return changeDirectInfo;
            case TypeSkill.HEATER:
                return heaterInfo;
            case TypeSkill.COOLER:
                return coolerInfo;
            default:
                throw new Exception($"Not found this type({type})");
        }
    }

    GameObject GetSkillPrefab(TypeSkill type) {
        switch(type) {
            case TypeSkill.OBSTACLE:
                return obstaclePF;
            case TypeSkill.CHANGEDIRECTION:
                return changeDirectionPF;
            case TypeSkill.HEATER:
                return heaterPF;
            case TypeSkill.COOLER:
                return coolerPF;
            default:
                throw new Exception($"Not found this type ({type})");
        }
    }

    /// <summary>
    /// Raycasts every EventSystem raycaster at the mouse position, so a hit on any raycast-target
    /// UI element counts.
    /// </summary>
    bool IsPointerOverUIObject() {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    #endregion

    #region Handle TextUp
    public enum TypeSkill {
        OBSTACLE,
        CHANGEDIRECTION,
        HEATER,
        COOLER
    }

    public async Task CountSkillTextUpAsync() {
        ShowPanel(true);

        // Negative counts are clamped to 0 before summing. For example, obstacle 2, heater 1 and
        // the rest 0 gives three loop passes.
        var countSkills = countSkillDict.ToList().Sum(s => Mathf.Clamp(s.Value, 0, float.MaxValue));
        var scorePerSkill = GameManager.Instance.score.GetScorePerSkill(GameManager.Instance.stage.CountAllSkill);

        await Task.Delay(1000);

        // Each pass pops one skill from the first type that still has any, in enum order. With the
        // counts above that is obstacle, obstacle, heater, with one second between them.
        for(int i = 0; i < countSkills; i++) {
            if(SetTextUpByTypeSkill(TypeSkill.OBSTACLE, scorePerSkill)) {
                await Task.Delay(1000);
            } else if(SetTextUpByTypeSkill(TypeSkill.CHANGEDIRECTION, scorePerSkill)) {
                await Task.Delay(1000);
            } else if(SetTextUpByTypeSkill(TypeSkill.HEATER, scorePerSkill)) {
                await Task.Delay(1000);
            } else if(SetTextUpByTypeSkill(TypeSkill.COOLER, scorePerSkill)) {
                await Task.Delay(1000);
            }
        }
    }

    bool SetTextUpByTypeSkill(TypeSkill type, int score) {
        var canSet = countSkillDict[type] > 0;

        if(canSet) {
            // ReturnTextUp is handed to TextUp.SetUp as the callback that deactivates the popup
            // and adds it to the pool.
            RentTextUp().SetUp(score, GetSkillInfo(type).posTextUp, ReturnTextUp);

            countSkillDict[type]--;
            // Every amount label is refreshed, not only the one for this type.
            UpdateTextAmount();
        }

        return canSet;
    }

    void ReturnTextUp(TextUp textUp) {
        textUp.gameObject.SetActive(false);
        unusedTextUps.Add(textUp);
    }

    /// <summary>
    /// Reuses the oldest pooled popup when the pool has one. Otherwise it instantiates a new popup
    /// under parentTextUp; pooled popups keep the parent they were given then.
    /// </summary>
    public TextUp RentTextUp() {
        TextUp text;
        if(unusedTextUps.Count > 0) {
            text = unusedTextUps[0];
            text.gameObject.SetActive(true);
            unusedTextUps.RemoveAt(0);
        } else {
            text = Instantiate(textUpPF);
            text.transform.SetParent(parentTextUp);
        }
        return text;
    }
    #endregion
}
