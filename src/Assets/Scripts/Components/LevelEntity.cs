/*
 * Base for level objects that follow their spawn placeholder's movement relative to the spawn
 * position, can optionally fly up toward the player, report a persistent sound, and despawn once
 * well below the camera. Init resets per-spawn state. SetSpawnPlaceholder then binds the movement
 * and sets the timer's starting point. Subclasses call UpdateLevelEntity each frame.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;

public class LevelEntity : EntityBase
{
	public enum MoveOption
	{
		NONE,
		NORMAL,
		RESET,
		FLYING
	}

	protected LevelPlaceholder m_spawnPlaceholder;

	protected Vector2 m_spawnPos = Vector2.zero;

	private float m_moveTimer;

	private float m_spawnRot;

	private float m_spawnTime;

	/// <summary>
	/// Either 1 or -1. It multiplies the x offset and the rotation.
	/// </summary>
	protected float m_mirroring = 1f;

	[SerializeField]
	private string m_soundPersistent = string.Empty;

	private float m_extraCullHeight;

	/// <summary>
	/// Accumulated upward distance gained in FLYING mode.
	/// </summary>
	private float m_extraFlyOffset;

	/// <summary>
	/// A per-spawn factor between 0.9 and 1.1 that caps the flying rise and decays over time.
	/// </summary>
	private float m_flyingMaxSpeed;

	public LevelPlaceholder SpawnPlaceholder => m_spawnPlaceholder;

	public float MoveTimer => m_moveTimer;

	public float SpawnRot => m_spawnRot;

	public float SpawnTime => m_spawnTime;

	public void SetExtraCullHeight(float c)
	{
		m_extraCullHeight = c.ClampToFloor(0f);
	}

	public float Mirroring => m_mirroring;

	public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
	{
		m_spawnPos = (Vector2)pos;
		m_spawnRot = rot.eulerAngles.z;
		m_moveTimer = 0f;
		m_spawnPlaceholder = null;
		m_extraCullHeight = 0f;
		m_extraFlyOffset = 0f;
		m_spawnTime = Time.time;
		m_flyingMaxSpeed = UnityEngine.Random.Range(0.9f, 1.1f);
		return base.Init(template, pos, rot);
	}

	internal void SetSpawnPlaceholder(LevelPlaceholder levelPlaceholder)
	{
		m_spawnPlaceholder = levelPlaceholder;
		// The movement timer starts at the placeholder's sync offset, so the motion begins at that
		// point of its cycle.
		SetSync(levelPlaceholder.SyncOffset);
		OnSetSpawnPlaceholder();
	}

	protected virtual void OnSetSpawnPlaceholder()
	{
	}

	protected virtual void SetSync(float syncOffset)
	{
		m_moveTimer = syncOffset;
	}

	public virtual void SetMirrored(bool mirror)
	{
		m_mirroring = ((!mirror) ? 1 : (-1));
	}

	public virtual void OnRevive()
	{
	}

	protected void UpdateLevelEntity(MoveOption moveOption = MoveOption.NORMAL, bool dontCull = false, float flyingSpeed = 0f)
	{
		if (m_soundPersistent.NotNullOrEmpty())
		{
			Game.Level.ReportPersistentSound(m_soundPersistent, m_transform.position.y);
		}
		// NONE skips movement. RESET runs the timer backwards, clamped at 0, easing the entity
		// back toward its starting pose.
		if (moveOption == MoveOption.NORMAL || moveOption == MoveOption.FLYING || moveOption == MoveOption.RESET)
		{
			if (m_spawnPlaceholder != null && m_spawnPlaceholder.MoveParams.HasMovement() && Game.Player != null)
			{
				if (moveOption != MoveOption.RESET)
				{
					m_moveTimer += Time.deltaTime;
				}
				else
				{
					m_moveTimer = (m_moveTimer - Time.deltaTime).ClampToFloor(0f);
				}
				float pr = 0f;
				Vector2 offset = m_spawnPlaceholder.MoveParams.GetOffset(m_moveTimer, ref pr);
				offset.x *= m_mirroring;
				if (moveOption == MoveOption.FLYING)
				{
					float rise;
					if (Game.Player != null)
					{
						// The distance is measured to a target 10 above the player. For example,
						// with the player at 50, the entity at 40, flyingSpeed 2 and deltaTime
						// 0.02, the scaled speed is 0.04. The clamp of 0.8 between 0.08 and 0.8
						// then gives a rise of 0.8 when the factor is 1.
						float distance = Game.Player.Position.y + 10f - (m_spawnPos.y + offset.y + m_extraFlyOffset);
						flyingSpeed *= Time.deltaTime;
						rise = Mathf.Clamp(distance * flyingSpeed, flyingSpeed * 2f, distance * flyingSpeed * m_flyingMaxSpeed);
					}
					else
					{
						rise = 0f;
					}
					m_extraFlyOffset += rise;
					offset.y += m_extraFlyOffset;
					// The factor drops by 0.005 per second, down to a floor of 0.05.
					m_flyingMaxSpeed = Mathf.Max(0.05f, m_flyingMaxSpeed - 0.005f * Time.deltaTime);
				}
				m_transform.SetAbsolutePos2D(m_spawnPos + offset);
				m_transform.SetLocalRotZ((m_spawnRot + pr) * m_mirroring);
			}
		}
		// The entity despawns once its y plus the extra cull height is 10 or more below the
		// camera's south bound, but only while playing and not when dontCull is set.
		if (!dontCull && base.Transform.position.y + m_extraCullHeight <= Game.Camera.BoundSouth - 10f && Game.State.IsPlaying)
		{
			Despawn();
		}
	}

	internal float GetLevelPolarMove()
	{
		if (m_spawnPlaceholder != null && m_spawnPlaceholder.MoveParams.HasMovement())
		{
			// The rotation comes from the first movement at the current timer, mirrored.
			return m_spawnPlaceholder.MoveParams.GetMovement(0).GetPolarRot(m_moveTimer) * m_mirroring;
		}
		return 0f;
	}

	public bool IsOnScreenVertical()
	{
		// True while within 2 units beyond the camera's south and north bounds.
		return base.Transform.position.y > Game.Camera.BoundSouth - 2f && base.Transform.position.y < Game.Camera.BoundNorth + 2f;
	}
}
