/*
 * Declares an empty component that has no fields or methods.
 */
using UnityEngine;

public class UIColorPickerHandle : MonoBehaviour 
{

}
