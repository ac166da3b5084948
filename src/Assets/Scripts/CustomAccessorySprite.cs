using UnityEngine;
using UnityEngine.UI;

//this class does nothing, it just marks the sprites as ones that can be swapped
public class CustomAccessorySprite : MonoBehaviour {
	
}
