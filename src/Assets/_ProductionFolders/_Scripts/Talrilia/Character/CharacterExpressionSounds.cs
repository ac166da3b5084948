/*
 * Inspector-set table mapping expression types to sound names. GetExpression returns the sound of
 * the first matching entry, or null when no entry matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterExpressionSounds
{
	[Serializable]
	public class ExpressionMap
	{
		[SerializeField]
		public CharacterDisposition.ExpressionType m_expression;

		[SerializeField]
		public string m_sound;
	}

	public List<ExpressionMap> m_expressions;

	internal string GetExpression(CharacterDisposition.ExpressionType expression)
	{
		for(int i = 0; i < m_expressions.Count; ++i)
		{
			if (expression == m_expressions[i].m_expression)
			{
				return m_expressions[i].m_sound;
			}
		}
		return null;
	}
}
