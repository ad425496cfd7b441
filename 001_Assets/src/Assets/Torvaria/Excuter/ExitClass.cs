using UnityEngine;
using Torvaria;
//using Torvaria.Excuter;

namespace Torvaria
{
public class ExitClass : MonoBehaviour
{
    /// <summary>
    /// Kept across scene loads so Exit stays reachable from any scene.
    /// </summary>
    void Awake () 
	{
		DontDestroyOnLoad(gameObject);
  	}
  
  	// Use this for initialization
	void Start () 
	{
  	
  	}
  
  	// Update is called once per frame
	void Update ()
  	{
		
  	}	

  	public void Exit(string a)
	{
		Igaw.EndSession();
		Application.Quit();
	}
}
}
