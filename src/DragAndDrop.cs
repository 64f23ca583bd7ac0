/*
 * Lets the player drag tagged objects with the mouse, except in the tutorial before rain and after
 * game over. A press raycasts for an object whose tag is in one of two lists and records the
 * offset from the cursor to the object; on each later frame the object is moved until release.
 * Objects in dragDropTags are placed at the cursor directly. Objects in limitDragTags are made
 * dynamic and steered by velocity, so physics can still stop them, then frozen and made kinematic
 * on release. Pressing a limit-drag object or a blocked direction changer activates its
 * SkillSelector through GameManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DragAndDrop : MonoBehaviour
{
    [SerializeField] List<string> dragDropTags;
    [SerializeField] List<string> limitDragTags;

    [Header("Settings")]
    private float _speedDragOfObstacle = 40f;
    [SerializeField] private float _maxSpeedOfObstacle = 10000;

    private GameObject _objDrag;
    private Rigidbody2D _rgbdDrag;
    /// <summary>
    /// Object position minus cursor position at grab time, added to the cursor each frame so the
    /// object keeps its grip offset instead of snapping to the cursor.
    /// </summary>
    private Vector3 distortedPos = Vector3.zero;

    /// <summary>
    /// True while the held object comes from limitDragTags and is moved through _rgbdDrag.
    /// </summary>
    private bool _limitDrag;


    /// <summary>
    /// Press, drag and release run in this order within a frame, so a grab is applied on the frame
    /// it starts and a release comes after that frame's move.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            CheckObjectCanDrag();
        }

        if (_objDrag != null)
        {
            DragingObject();
        }

        if (Input.GetMouseButtonUp(0))
        {
            ResetObject();
        }
    }

    /// <summary>
    /// Limit-drag bodies are stopped, fully frozen and made kinematic so they stay where they were
    /// dropped; plain-drag objects keep the body settings they already had.
    /// </summary>
    private void ResetObject()
    {

        if (_limitDrag)
        {
            _rgbdDrag.velocity = Vector3.zero;
            _rgbdDrag.constraints = RigidbodyConstraints2D.FreezeAll;
            _rgbdDrag.bodyType = RigidbodyType2D.Kinematic;
            _rgbdDrag = null;
        }
        _limitDrag = false;
        _objDrag = null;
        distortedPos = Vector3.zero;

    }

    private void DragingObject()
    {

        // Same blocked states as in CheckObjectCanDrag. A limit-drag hold is released at once; a
        // plain-drag object stays held but stops moving until mouse up.
        if ((GameManager.Instance.tutorialScene && GameManager.Instance.status == GameManager.Status.BEFORE_RAIN) ||
                GameManager.Instance.status == GameManager.Status.GAME_OVER)
        {
            if (_rgbdDrag != null)
            {
                ResetObject();
            }
            return;
        }

        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePos = distortedPos + mousePos;
        // Keeps the object's own depth so only x and y follow the cursor.
        mousePos.z = _objDrag.transform.position.z;

        if (_limitDrag)
        {
            Vector3 dir = (mousePos - _objDrag.transform.position);
            float speed = GetSpeedDraging(dir.magnitude);
            _rgbdDrag.velocity = dir.normalized * speed;
        }
        else
        {
            _objDrag.transform.position = mousePos;
        }

    }

    /// <summary>
    /// Example: a distance of 0.5 gives 20 units per second, and a distance of 300 gives 12000,
    /// which is capped to 10000.
    /// </summary>
    private float GetSpeedDraging(float magnitude)
    {
        var speed = magnitude * _speedDragOfObstacle;
        if (speed < _maxSpeedOfObstacle)
        {
            return speed;
        }
        return _maxSpeedOfObstacle;
    }

    private void CheckObjectCanDrag()
    {
        RaycastHit2D hit = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);

        // && binds tighter than ||, so this is the same test as in DragingObject.
        if (GameManager.Instance.tutorialScene && GameManager.Instance.status == GameManager.Status.BEFORE_RAIN ||
                GameManager.Instance.status == GameManager.Status.GAME_OVER)
        {
            return;
        }
        if (hit)
        {
            var hitTag = hit.collider.gameObject.tag;
            if (dragDropTags.Contains(hitTag) || limitDragTags.Contains(hitTag))
            {
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                mousePos.z = hit.transform.position.z;

                // Direction changers cannot be moved once rain has started; a press on one only
                // activates its skill.
                if (BlockDragDirectionSkill(ref hit))
                {
                    var skillActive = hit.transform.GetComponent<SkillSelector>();
                    if (skillActive)
                    {
                        GameManager.Instance.ActiveSkill(skillActive);
                    }

                    return;
                }

                _objDrag = hit.collider.gameObject;
                _limitDrag = limitDragTags.Contains(hitTag);
                if (_limitDrag)
                {
                    _rgbdDrag = hit.transform.GetComponent<Rigidbody2D>();
                    _rgbdDrag.constraints = RigidbodyConstraints2D.FreezeRotation;
                    _rgbdDrag.bodyType = RigidbodyType2D.Dynamic;

                    var skillActive = hit.transform.GetComponent<SkillSelector>();
                    if (skillActive)
                    {
                        GameManager.Instance.ActiveSkill(skillActive);
                    }
                }
                distortedPos = _objDrag.transform.position - mousePos;
            }

        }
    }

    /// <summary>
    /// True once status has left BEFORE_RAIN and the hit collider is on the ChangeDirection layer.
    /// </summary>
    private bool BlockDragDirectionSkill(ref RaycastHit2D hit)
    {
        return (GameManager.Instance.status !=
            GameManager.Status.BEFORE_RAIN && hit.collider.gameObject.layer == LayerMask.NameToLayer("ChangeDirection"));
    }
}
