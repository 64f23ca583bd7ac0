/*
 * Broadcasts panel show and hide requests through OnActive for listeners to apply; Init starts
 * hidden.
 */
using UnityEngine;
using UnityEngine.Events;

public class BasePanelUI : MonoBehaviour
{
    public UnityAction<bool> OnActive;

    public virtual void SetPanelActive(bool isActive)
    {
        OnActive?.Invoke(isActive);
    }

    public virtual void Init()
    {
        SetPanelActive(false);
    }
}
