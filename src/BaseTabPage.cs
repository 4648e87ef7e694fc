/*
 * Base for tab pages that react to an InputManager; the default UpdateWithInput does nothing.
 */
using UnityEngine;

public class BaseTabPage : MonoBehaviour {
	public virtual void UpdateWithInput(InputManager input_manager) { }
}
