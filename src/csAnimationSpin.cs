using UnityEngine;

public class csAnimationSpin : MonoBehaviour {

    Animation an;

	// Update is called once per frame
	void Update () {
        // Needs an Animation component on this object, or this throws every frame.
        an = gameObject.GetComponent<Animation>();
        an.Play();
	}
}
