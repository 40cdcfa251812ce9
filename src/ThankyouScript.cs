/*
 * Destroys its own game object when CloseIt is called, for example from a button.
 */
using UnityEngine;

public class ThankyouScript : MonoBehaviour {
	
	// PUBLIC APIs
	public void CloseIt() {
		Destroy (this.gameObject);
	}
}
