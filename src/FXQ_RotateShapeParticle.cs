/*
 * Sets a starting local rotation, then each frame adds m_RotationOvertime scaled by frame time, in
 * degrees per second.
 */
using UnityEngine;

public class FXQ_RotateShapeParticle : MonoBehaviour {
    public Vector3 m_StartRotation;
    public Vector3 m_RotationOvertime;

    void Start()
    {
        transform.localEulerAngles = m_StartRotation;
    }
	
	// Update is called once per frame
	void Update () {
        transform.localEulerAngles = transform.localEulerAngles + m_RotationOvertime * Time.deltaTime;
	}
}
