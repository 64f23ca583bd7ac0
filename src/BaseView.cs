/*
 * Generic view base that caches the same GameObject's T component into _main during Awake.
 */
using UnityEngine;

public class BaseView<T> : MonoBehaviour where T : BaseMain
{
    protected T _main;
    protected virtual void Awake()
    {
        _main = GetComponent<T>();
    }
}
