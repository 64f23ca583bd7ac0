using UnityEngine;

public class csDestroyEffect : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // Same keys csShowAllEffect uses to spawn an effect, so any press removes this one.
        if (Input.GetKeyDown(KeyCode.X) || (Input.GetKeyDown(KeyCode.Z)) || (Input.GetKeyDown(KeyCode.C)))
        {
            Destroy(gameObject);
        }
	}
}
