/*
 * Shows one effect prefab at a time. Z and X step the index i backward or forward, wrapping
 * between 0 and 51, and spawn that effect at the origin. C spawns the current effect again, and
 * the label shows its number and name.
 */
using UnityEngine;

public class csShowAllEffect : MonoBehaviour {
	public string[] EffectName;
	public Transform[] Effect;
	public GUIText Text1;
	public int i;
    void Start()
    {
        Instantiate(Effect[i], new Vector3(0, 0, 0), Quaternion.identity);
    }

	void Update () {
		Text1.text =(i+1)+":"+EffectName[i];
        if (Input.GetKeyDown(KeyCode.Z))
        {
            
			if(i<=0){
				i=51;
			}else{
				i--;
			}
            Instantiate(Effect[i], new Vector3(0, 0, 0), Quaternion.identity);
        }
        if (Input.GetKeyDown(KeyCode.X))
        {


			if (i < 51)
			{
                i++;
			}else{
				i=0;
			}
			Instantiate(Effect[i], new Vector3(0, 0, 0), Quaternion.identity);
        }
		if(Input.GetKeyDown(KeyCode.C)){
			Instantiate(Effect[i], new Vector3(0, 0, 0), Quaternion.identity);
		}
	}
}
