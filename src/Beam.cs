/*
 * Each frame copies mainObj's world position and rotation onto blockObj, so blockObj follows it
 * exactly.
 */
using UnityEngine;

public class Beam : MonoBehaviour
{
    [SerializeField]
    GameObject blockObj;

    [SerializeField]
    GameObject mainObj;

    void Update()
    {
        blockObj.transform.position = mainObj.transform.position;
        blockObj.transform.rotation = mainObj.transform.rotation;
    }
}
