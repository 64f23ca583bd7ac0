/*
 * Activates only the image whose list index equals the Status value (Active 0, Inactive 1, Lock 2)
 * and hides every other image.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DotSpeakerHint : MonoBehaviour
{
    public enum Status
    {
        Active,
        Inactive,
        Lock
    }

    [Tooltip("Must be sorted to match index status")]
    [SerializeField] List<GameObject> imgObjs;

    public void SetDot(Status status)
    {
        Enumerable.Range(0, imgObjs.Count).ToList().ForEach(i => imgObjs[i].SetActive(i == (int)status));
    }
}
