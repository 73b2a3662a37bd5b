using UnityEngine;

/// <summary>
/// Has no behaviour yet; both Unity message methods are empty.
/// </summary>
public class UIPanelsQueue : MonoBehaviour 
{
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
