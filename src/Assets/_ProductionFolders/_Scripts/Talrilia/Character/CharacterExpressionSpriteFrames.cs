/*
 * Inspector-set table from expression to sprite, with a default. GetExpression returns the first
 * matching sprite or m_default, while HasExpression reports whether a real entry exists, letting
 * callers tell a specific frame from the fallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//This class controls a set of expression frames based on a Sprite list
public class CharacterExpressionSpriteFrames : MonoBehaviour {

	[Serializable]
	public class ExpressionSpriteMap
	{
		[SerializeField]
		public CharacterDisposition.ExpressionType m_expression;

		[SerializeField]
		public Sprite m_sprite;
	}

	public Sprite m_default;
	public List<ExpressionSpriteMap> m_expressions;

	internal Sprite GetExpression(CharacterDisposition.ExpressionType expression)
	{
		// With duplicate entries, the earliest one wins.
		for (int i = 0; i < m_expressions.Count; ++i)
		{
			if (expression == m_expressions[i].m_expression)
			{
				return m_expressions[i].m_sprite;
			}
		}
		return m_default;
	}

	internal bool HasExpression(CharacterDisposition.ExpressionType exp)
	{
		for (int i = 0; i < m_expressions.Count; ++i)
		{
			if(exp == m_expressions[i].m_expression)
			{
				return true;
			}
		}
		return false;
	}
}
