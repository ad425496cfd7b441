/*
 * A Unity component whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class LoginUI : MonoBehaviour 
{
    void Start()
    {

    }

    void Update()
    {

    }
}
