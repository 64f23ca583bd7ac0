/*
 * Stage button on a map. SelectStage calls Setup to register itself, then UpdateStage to set
 * whether the stage is playable and show its stars and bonus. A click forwards the stage number
 * back to SelectStage.Select.
 */
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class SelectButtonInfo : MonoBehaviour
{
    public int stage;
    [SerializeField] public RectTransform locatorPos;
    [SerializeField] private Text stageText;
    [SerializeField] private Image gearActiveImg;
    [SerializeField] private System.Collections.Generic.List<Image> starImgs;
    [SerializeField] private Image bonusImg;

    private Button button;
    private SelectStage selectStage;

    private void Awake()
    {
        // UpdateStage uses this button, so it must run after Awake.
        button = GetComponent<Button>();
    }

    public void Setup(SelectStage selectStage)
    {
        this.selectStage = selectStage;
    }

    public void ClickStage()
    {
        selectStage.Select(stage);
    }

    public void UpdateStage(StageProfileData stage, bool canPlay)
    {
        button.interactable = canPlay;
        stageText.gameObject.SetActive(canPlay);
        gearActiveImg.gameObject.SetActive(stage != null && stage.star > 0);
        // With star 2 and three images, images 0 and 1 are shown and image 2 is hidden. When stage
        // is null or has no stars, the star and bonus images keep their previous state.
        if (stage != null && stage.star > 0)
        {
            Enumerable.Range(0, starImgs.Count).ToList().ForEach(i => {
                starImgs[i].gameObject.SetActive(i < stage.star);
                bonusImg.gameObject.SetActive(stage.bonus);
            });
        }
    }
}
