/*
 * Spawns _numLiquid copies of _prefab as children at random local positions within a _width by
 * _height rectangle centred on this object, at z = 0.
 */
using UnityEngine;

public class LiquidGenarate : MonoBehaviour {
    public int _numLiquid = 10;
    public float _width = 1;
    public float _height = 1;
    public GameObject _prefab;
	// Use this for initialization
    void Start()
    {
        for (int i = 0; i < _numLiquid; i++)
        {
            GameObject newLiquid = Instantiate(_prefab);
            float posx = Random.Range(-1f, 1f) * _width / 2;
            float posy = Random.Range(-1f, 1f) * _height / 2;
            newLiquid.transform.parent = transform;
            newLiquid.transform.localPosition = new Vector3(posx, posy, 0f);
        }
    }
}
