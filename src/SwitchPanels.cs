/*
 * Turns a Toggle into a two-way switch: when it is checked Menu shows and Panel hides, and when
 * unchecked the reverse.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchPanels : MonoBehaviour
{
    public GameObject Menu;
    public GameObject Panel;

    // Use this for initialization
    private void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(OnToggleClick);

    }

    // listen for toggle check
    public void OnToggleClick(bool isActive)
    {
        Menu.SetActive(isActive);
        Panel.SetActive(!isActive);
    }

}
