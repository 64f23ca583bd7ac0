/*
 * Marks a placed skill as selected or deselected: it toggles the selector object and reports the
 * new state through OnActive.
 */
using UnityEngine;

public class SkillSelector : MonoBehaviour {
    [SerializeField] GameObject selector;

    /// <summary>
    /// Invoked with true from Active and false from Inactive, after IsActive and the selector have
    /// changed.
    /// </summary>
    public CallbackActive OnActive;
    [System.Serializable]
    public class CallbackActive : UnityEngine.Events.UnityEvent<bool> { }

    public bool IsActive { get; private set; }

    public void Active() {
        IsActive = true;
        selector.SetActive(true);
        OnActive.Invoke(true);
    }

    public void Inactive() {
        IsActive = false;
        selector.SetActive(false);
        OnActive.Invoke(false);
    }
}
