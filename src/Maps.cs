/*
 * Map switching bar: the button for the map scene that is already active is disabled, and each
 * selection fades the screen through SceneTransition before loading the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Maps : MonoBehaviour
{
    [SerializeField] private Button map1;
    [SerializeField] private Button map2;
    [SerializeField] private Button map3;

    private void Start()
    {
        map1.interactable = "Map1" != SceneManager.GetActiveScene().name;
        map2.interactable = "Map2" != SceneManager.GetActiveScene().name;
        map3.interactable = "Map3" != SceneManager.GetActiveScene().name;
        // The fade-out is not awaited, so Start returns immediately.
        SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_OUT);
    }

    public async void SelectMap(int map)
    {
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        // The number is appended directly, so 2 loads "Map2"; the value is not checked.
        SceneManager.LoadScene($"Map{map}");
    }

    public async void OpenScene(string sceneName)
    {
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        SceneManager.LoadScene(sceneName);
    }
}
