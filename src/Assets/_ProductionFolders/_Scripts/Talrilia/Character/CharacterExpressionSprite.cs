/*
 * Wraps one face part's transform and SpriteRenderer together with a frame set, so the part can
 * switch sprite by expression. InitTemplate must run first. It clears all references, then binds
 * them only when both the transform and the sprite template are present. While unbound, the later
 * calls do nothing and HasExpression returns false.
 */
using System;

using UnityEngine;
using Random = UnityEngine.Random;

//---------------------------------------------------
//
//
//	Takes care of creating the components for a face
//	To simplify instancing
//
//---------------------------------------------------

public class CharacterExpressionSprite
{
	Transform m_transform;
	SpriteRenderer m_sprite;
	CharacterExpressionSpriteFrames m_expressions;

	public Transform Transform { get { return m_transform; } }

	public CharacterExpressionSprite()
	{

	}

	public void InitTemplate(Transform trans, SpriteTemplate sprTpl, CharacterExpressionSpriteFrames exp)
	{
		m_transform = null;
		m_sprite = null;
		m_expressions = null;

		if (trans.NotNull() && sprTpl != null)
		{
			m_transform = trans;
			sprTpl.ApplyTo(trans, false);
			m_expressions = exp;
			m_sprite = trans.GetComponent<SpriteRenderer>();
		}
	}

	public bool HasExpression(CharacterDisposition.ExpressionType exp)
	{
		if(m_expressions.NotNull())
		{
			return m_expressions.HasExpression(exp);
		}
		return false;
	}

	public void SetExpression(CharacterDisposition.ExpressionType exp)
	{
		if(m_sprite.NotNull() && m_expressions.NotNull())
		{
			// For an expression with no entry, GetExpression returns the frame set's default
			// sprite.
			m_sprite.sprite = m_expressions.GetExpression(exp);
		}
	}

	internal void SetLocalPos(Vector2 pupilPos)
	{
		if(m_transform)
		{
			m_transform.localPosition = pupilPos;
		}
	}
}
