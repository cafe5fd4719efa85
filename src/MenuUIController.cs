/*
 * Menu screen UI that adds nothing to the base sound-toggle sync.
 */
using UnityEngine;

public class MenuUIController : UIController {
	
}
