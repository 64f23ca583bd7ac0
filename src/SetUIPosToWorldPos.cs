/*
 * Places this UI element once, at Start, over the screen position of trfTarget as seen by the main
 * camera; later movement of the target or camera is not followed.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class SetUIPosToWorldPos : MonoBehaviour
{
    [SerializeField] private Transform trfTarget;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void Start()
    {
        rectTransform.position = Camera.main.WorldToScreenPoint(trfTarget.position);
    }
}
