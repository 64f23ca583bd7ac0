// The host's scene-building kit: what a Unity scene file holds, made in code (scene files are
// not written). Objects, UI elements, buttons wired as the inspector wires them, fields set by
// name, animators with blank placeholder controllers.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Kit
{
    public static Transform Canvas(string name = "Canvas")
    {
        var canvas = (RectTransform)Go(name, null, true).transform;
        canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        return canvas;
    }

    public static GameObject Go(string name, Transform parent = null, bool ui = false)
    {
        var go = new GameObject(name, ui || parent is RectTransform ? typeof(RectTransform) : typeof(Transform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    // Adds a component and sets its fields: Add<T>(go, "field", value, "field", value...).
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    public static T Set<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2) Host.Set(target, (string)fields[i], fields[i + 1]);
        return target;
    }

    public static RectTransform Panel(string name, Transform parent, bool hidden = false)
    {
        var rt = (RectTransform)Go(name, parent, true).transform;
        if (hidden) rt.anchoredPosition = Vector2.up * 10000;
        return rt;
    }

    public static Text Text(string name, Transform parent, string text = "") => Add<Text>(Go(name, parent, true), "text", text);

    public static Image Image(string name, Transform parent) => Add<Image>(Go(name, parent, true));

    // A button whose onClick calls target.method(args) as the scene's inspector wires it; buttons
    // and toggles play the click sound (ButtonSoundScript).
    public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, params object[] args)
    {
        var button = Add<Button>(Go(name, parent, true));
        Text(name + "Label", button.transform, name);
        Add<ButtonSoundScript>(button.gameObject);
        if (target != null) button.onClick.AddPersistentListener(target, method, args);
        return button;
    }

    public static Toggle Toggle(string name, Transform parent, UnityEngine.Object target, string method)
    {
        var toggle = Add<Toggle>(Go(name, parent, true));
        Add<ButtonSoundScript>(toggle.gameObject, "buttonType", ButtonSoundScript.ButtonType.TOGGLE);
        if (target != null) toggle.onValueChanged.AddPersistentListener(target, method);
        return toggle;
    }

    public static Animator Animator(GameObject go, PlaceholderController controller)
    {
        var animator = Add<Animator>(go);
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    // A prefab asset: kept under an inactive holder, out of the scene as Unity keeps assets.
    public static GameObject Prefab(string name, bool ui = false)
    {
        if (!prefabs) prefabs = Go("Prefabs");
        prefabs.SetActive(false);
        return Go(name, prefabs.transform, ui);
    }
    static GameObject prefabs;

    public static GameObject Camera(float size = 5f)
    {
        var go = Go("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(go, "orthographicSize", size);
        return go;
    }
}
