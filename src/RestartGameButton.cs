/*
 * Button handler that restarts the game on click and lets callers switch the button's interactable
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestartGameButton : MonoBehaviour
{
    Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }
    public void OnClick()
    {
        GameManager.Instance.RestartGame();
    }

    public void EnableButton(bool isEnable)
    {
        button.interactable = isEnable;
    }
}
