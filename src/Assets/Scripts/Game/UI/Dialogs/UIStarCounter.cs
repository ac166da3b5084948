/*
 * Plain class, not a MonoBehaviour, with no members or behaviour inside its region markers.
 */
using UnityEngine;

public class UIStarCounter
{
	#region constants

	#endregion

	#region members

	#region inspector

	#endregion

	#endregion

	#region methods

	#region initializing

	#endregion

	#region updating

	#endregion

	#region getters

	#endregion

	#region setters

	#endregion

	#region is

	#endregion

	#endregion
}
