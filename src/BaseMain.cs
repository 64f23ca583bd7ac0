/*
 * Base for main components; Init is an empty virtual hook for subclasses.
 */
using NorriLix;
using UnityEngine;

public class BaseMain : MonoBehaviour
{
    public virtual void Init()
    {
    }
}
