/*
 * While enabled, this publishes its skill type and position to TutorialManager as the skill
 * target. Disabling it resets the target to -1 and an off-screen position.
 */
using UnityEngine;

/// <summary>
/// อันนี้ตัว tutorial
/// </summary>
public class TargetSkillTutorial : MonoBehaviour
{
    public SkillPanel.TypeSkill skillTarget;

    private void OnEnable()
    {
        TutorialManager.Instance.SetTargetSkill((int)skillTarget, transform.position);
    }

    private void OnDisable()
    {
        TutorialManager.Instance.SetTargetSkill(-1, Vector3.up * 10000f);
    }
}
