/*
 * Each frame after movement, copies this object's x and y, and optionally its rotation, onto
 * followerObj and leaves the follower's z unchanged.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    [SerializeField] private bool rotateFollow;
    [SerializeField] private GameObject followerObj;

    private void LateUpdate()
    {
        followerObj.transform.position = new Vector3(transform.position.x, transform.position.y, followerObj.transform.position.z);
        if (rotateFollow)
        {
            followerObj.transform.eulerAngles = transform.eulerAngles;
        }
    }
}
