/*
 * Holds the sound ids the prize spinner plays when it gives a prize, when a node is hit and when
 * it starts.
 */
using UnityEngine;

public class LevelPrizeSpinnerTemplate : EntityTemplateBase  
{
	[SerializeField] public string m_soundGivePrize = @"uiPachinko10coin";
	[SerializeField] public string m_soundHitNode = @"uiNewBest";
	[SerializeField] public string m_soundBeginMode = @"prizeWheelStart";
}
