/*
 * Lets the player move a tutorial forward by clicking an area. In COLLIDER mode, Update raycasts
 * on each left-button release to see whether this object was hit. Otherwise only an outside call
 * to the public Click fires the event. When needPause is set, game time is frozen from Awake until
 * Click runs.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// พื้นที่ให้ผู้เล่นคลิกใน tutorial แล้วเรียก event ต่อ
/// </summary>
public class AreaClickTutorial : MonoBehaviour
{
    public OnClick onClick;
    [SerializeField] private Type type;
    [SerializeField] private bool needPause;
    void Awake()
    {
        if (needPause)
        {
            // Time stays frozen until Click sets the scale back to 1, so nothing time-based moves
            // until this area is clicked.
            Time.timeScale = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (type == Type.COLLIDER && Input.GetMouseButtonUp(0))
        {
            if (IsClickMe())
            {
                Click();
            }
        }
    }

    private bool IsClickMe()
    {
        // Only the first 2D collider along the ray is returned, so another collider in front of
        // this object takes the click instead.
        RaycastHit2D hit = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
        if (hit)
        {
            if (hit.transform.gameObject == this.gameObject)
                return true;
        }
        return false;
    }

    public void Click()
    {
        onClick?.Invoke();
        if (needPause)
        {
            Time.timeScale = 1;
        }
    }

    [Serializable]
    public class OnClick : UnityEvent { }

    public enum Type
    {
        COLLIDER,
        BUTTON
    }
}
