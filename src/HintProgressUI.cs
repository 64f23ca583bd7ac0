/*
 * Activates only the status object at the index equal to the Status value, so UNLOCK, LOCK and
 * CANNOT pick 0, 1 and 2, and deactivates all the others.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HintProgressUI : MonoBehaviour
{
    public enum Status
    {
        UNLOCK,
        LOCK,
        CANNOT
    }

    [Tooltip("Must be sorted to match index status 0 = Unlock 1 = Lock 2 = Cannot unlock ")]
    [SerializeField] List<GameObject> statusObjs;
    [SerializeField] GameObject arrowObj;

    public void SetStatus(Status status)
    {
        Enumerable.Range(0, statusObjs.Count).ToList().ForEach(i => statusObjs[i].SetActive(i == (int)status));
    }
}
