/*
 * A component with empty Start and Update; attaching it adds no behaviour.
 */
using UnityEngine;

public class ChatAlarmUI : MonoBehaviour
{
	void Start()
    {
	
	}
	
	void Update()
    {
	
	}
}
