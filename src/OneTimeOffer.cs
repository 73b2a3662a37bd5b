/*
 * A Unity component whose Start and Update callbacks contain no statements, so it does nothing at
 * runtime.
 */
using UnityEngine;

public class OneTimeOffer : MonoBehaviour{
	void Start () {
		
	}
	
	void Update () {
		
	}
}
