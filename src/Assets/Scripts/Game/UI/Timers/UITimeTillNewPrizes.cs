/*
 * Each frame shows the time left until prizes next roll over.
 */
using HeavyDutyInspector;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class UITimeTillNewPrizes : UITimerText
{
    void Update()
	{
        Set(Game.Offers.GetTimeTillRolloverNewPrizes());
	}
}
