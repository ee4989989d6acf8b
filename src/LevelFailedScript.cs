/*
 * Any collision of this object sets the shared static failure flag.
 */
using UnityEngine;

public class LevelFailedScript : MonoBehaviour {
	
	void OnCollisionEnter(Collision other){ 
		GameControllerScript.gameFailed = true;
	}
	
}
