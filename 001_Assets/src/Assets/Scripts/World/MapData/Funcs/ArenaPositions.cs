/*
 * Holds ally and enemy spawn point transforms and a test flag.
 */
using UnityEngine;

public class ArenaPositions : MonoBehaviour 
{
	public Transform[] allyPos;
	public Transform[] enemyPos;
	public bool test;
}
