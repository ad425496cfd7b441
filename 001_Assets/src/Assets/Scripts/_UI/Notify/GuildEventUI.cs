/*
 * An empty MonoBehaviour: Start and Update have no bodies, so it does nothing.
 */
using UnityEngine;

public class GuildEventUI : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}
}
