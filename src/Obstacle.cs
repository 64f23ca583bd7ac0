/*
 * Obstacle component whose own Start and Update are empty.
 */
using UnityEngine;

public class Obstacle : BaseMain
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

}
