/*
 * Moves an orthographic camera after a target transform when LateUpdateCamera is called from
 * outside each frame. The point it chases depends on the game mode: pachinko mode clamps the
 * height between level markers, normal and daily modes lift a rising floor under the player, and a
 * grabbed player near a screen edge causes a sideways pan. The chase uses a lerp scaled to frame
 * rate, then caps vertical movement per frame and the daily finish height. After positioning, it
 * drives a motion-blur overlay from vertical speed, adds shake, nudge and zoom-nudge offsets to
 * the camera transform, and eases the orthographic size toward a target. Awake zooms out on narrow
 * screens, and Update fades background flashes separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCamera : MonoBehaviour
{
	/// <summary>
	/// Picks the framing and the collision set in SetupPassageOffset.
	/// </summary>
	public enum OffsetType
	{
		NORMAL,
		LEFT,
		RIGHT	// for the right side (main menu)
	}

	/// <summary>
	/// Fraction of the gap closed per frame at 60 fps; LateUpdateCamera rescales it by frame time.
	/// </summary>
	const float DEFAULT_LERP = 0.08f;

	protected Transform m_transform;
	protected float m_z;
	[SerializeField] GameObject m_collisionGame;
	[SerializeField] GameObject m_collisionMainTitle;
	[SerializeField] GameObject m_collisionChallengeTitle;

	[SerializeField] Camera m_camera;
	[SerializeField] GameObject m_particleColliders;
	float m_aspectRatio;

	float m_startPos = 4.42f;

	/// <summary>
	/// Blur thresholds are in world units of vertical movement per frame, not per second.
	/// </summary>
	float m_minBlurSpeed = 0.6f;
	float m_maxBlurSpeed = 1.5f;
	float m_maxSpeed = 12.8f;

	/// <summary>
	/// Pan example: a player at x = 3.5 is 1.0 past the threshold, which is then scaled by
	/// m_panAmount to 0.6.
	/// </summary>
	float m_panThreshold = 2.5f;
	float m_panAmount = 0.6f;

	Color m_baseBgCol;
	Color m_flashCol;
	float m_flashTime;
	float m_flashAmount;
	float m_flashTicker;
	float m_minHeight = 0;
	Vector2 m_offset;
	bool m_trackX;

	CameraNudge m_nudge = new CameraNudge();
	CameraShake m_shake = new CameraShake();
	CameraZoomNudge m_nudgeZoom = new CameraZoomNudge();

	/// <summary>
	/// The original size already includes the narrow-screen widening from Awake, so resets keep
	/// that widening. The target is set by zoom and passage calls, and the current size eases
	/// toward it.
	/// </summary>
	float m_originalOrthoSize = 1.0f;
	float m_targetOrthoSize = 1.0f;
	float m_currentOrthoSize = 1.0f;
	float m_zoomMultiplier = 1.0f;

	float m_challengeFinishHeight = 0;

	float m_skinnyYOffset = 0;

	/// <summary>
	/// Width-to-height ratio below which the screen counts as narrow in portrait.
	/// </summary>
	const float m_minAspectRatio = 0.5525f;

	OffsetType m_currentOffsetType = OffsetType.NORMAL;

	public float StartPos
	{
		get { return m_startPos + m_offset.y; }
	}

	public OffsetType CurrentOffsetType
	{
		get { return m_currentOffsetType; }
	}

	public CameraZoomNudge NudgeZoom
	{
		get { return m_nudgeZoom; }
	}
	public Vector2 Position
	{
		get { return m_position; }
	}

	/// <summary>
	/// Null means DEFAULT_LERP is used.
	/// </summary>
	float? m_lerpOverride;
	public void OverrideLerpFactor(float? lerp)
	{
		m_lerpOverride = lerp;
	}
	public Camera Camera
	{
		get { return m_camera; }
	}
	public CameraNudge Nudge
	{
		get { return m_nudge; }
	}

	public CameraShake Shake
	{
		get { return m_shake;}
	}

	Transform m_target;

	Vector2 m_position;
	Vector2 m_positionPrev;

	internal bool IsSkinnyRatio()
	{
		return m_aspectRatio < m_minAspectRatio;
	}

	void Awake()
	{
		m_transform = transform;
		m_z = m_transform.localPosition.z;
		m_baseBgCol = m_camera.backgroundColor;
		m_position = new Vector2(0, m_startPos);
		// For example, 1080x2340 gives about 0.4615. The size is scaled by 0.5525 / 0.4615, about
		// 1.197, and the Y offset becomes about 0.359. A 1080x1920 screen (0.5625) is left
		// unchanged.
		m_aspectRatio = (float)Screen.width / (float)Screen.height;
		// remember we are in portrait mode
		// on a restricted screen ratio we may need to zoom in the camera and set an offset
		// to keep the playspace consistent.
		if( m_aspectRatio < m_minAspectRatio )
		{
			m_camera.orthographicSize = m_camera.orthographicSize * (m_minAspectRatio / m_aspectRatio);
			m_skinnyYOffset = m_minAspectRatio / m_aspectRatio;
			m_skinnyYOffset *= 0.3f;
		}
		m_originalOrthoSize = m_targetOrthoSize = m_camera.orthographicSize;
	}
	public void EnableWalls( bool enable )
	{
		m_collisionGame.gameObject.SetActive( enable );
	}
	public void EnableParticleCollision( bool enable )
	{
		m_particleColliders.SetActive(enable);
	}

	void Update()
	{
		if (m_flashTicker > 0)
		{
			m_flashTicker -= Time.deltaTime;
			// The blend factor starts at m_flashAmount and falls toward 0 as the ticker counts
			// down. With time 0.5 and amount 1, a ticker of 0.25 gives a half blend.
			m_camera.backgroundColor = Color.Lerp(m_baseBgCol, m_flashCol, (m_flashAmount * m_flashTicker) / m_flashTime);
		}
		else
		{
			m_camera.backgroundColor = m_baseBgCol;
		}
	}

	public void ResetPosition()
	{
		// Setting the previous position too means the next frame sees no speed, so there is no
		// blur and no speed clamp.
		m_positionPrev = m_position = new Vector2(0, m_startPos);
	}

	public void LateUpdateCamera()
	{
		// The previous position is saved before moving, so the difference gives this frame's
		// movement for the speed clamp and the blur.
		m_positionPrev = m_position;
		Vector2 pos = m_position;
		if( m_target )
		{
			var targetPos = (Vector2)m_target.position;
			// Horizontal tracking is off unless SetTarget passed trackX, so the target sits on x =
			// 0.
			if (!m_trackX) targetPos.x = 0;

			if (Game.State.PachinkoMode)
			{                // bound the camera with min and max
				if (Game.Player != null)
				{
					if (Game.Player.IsAttached)
						targetPos += m_offset + new Vector2(0f, 4);
					else
					{
						// While detached, the camera leads by a tenth of vertical velocity and
						// drops 2 units.
						targetPos.y += Game.Player.GetRigidbodyVelocity().y * 0.1f;
						targetPos.y -= 2;
					}

					// Keeps the camera no lower than the wait marker; the next clamp then bounds
					// it between the win marker and 41.2.
					targetPos.y = Mathf.Max(targetPos.y, Game.Level.CamTargetPachinkoWait.position.y);
				}
				// my initial gut instinct on the max camera height. we may need some more fudging
				// but this way we should not see the goal symbol past this point, and 
				// always see the win graphic
				targetPos.y = Mathf.Clamp(targetPos.y, Game.Level.CamTargetPachinkoWin.position.y, 41.2f);
			}
			else
			{
				// do 2d things
				targetPos += m_offset + new Vector2(0f, 3.5f);
				if (Game.Player != null)
				{
					bool followingPlayer = false;
					if( m_target == Game.Player.transform )
					{
						if( Game.State.NormalMode || Game.State.DailyChallengeMode)
						{
							if( Game.State.IsPlaying )
							{
								targetPos.y += Game.Player.GetRigidbodyVelocity().y * 0.05f;
								// The floor only rises until ResetMinHeight. With the camera at y
								// = 30 it becomes 20, so the camera cannot drop more than 10 below
								// where it was.
								m_minHeight = Mathf.Max(m_transform.position.y - 10, m_minHeight);
								targetPos.y = Mathf.Max( new [] { m_minHeight, targetPos.y, m_startPos });
								followingPlayer = true;
							}
						}
					}
					// pan camera to be more central if player is near the edge.
					if (!followingPlayer && Game.Player.IsGrabbed && Game.State.IsPlaying && m_camera.aspect < 0.65f)
					{
						Vector2 p = Game.Player.Transform.position;
						targetPos.x = Mathf.Max(0, Mathf.Abs(p.x) - m_panThreshold);
						targetPos.x = targetPos.x * (p.x.Sign() * m_panAmount);
					}
				}
			}
			// make it smooth
			float lerpFactor = (m_lerpOverride.HasValue ? m_lerpOverride.Value : DEFAULT_LERP) * 60 * Time.deltaTime;
			lerpFactor = lerpFactor.ClampToCeiling(1);
			pos.x = Mathf.Lerp(pos.x, targetPos.x, lerpFactor);
			pos.y = Mathf.Lerp(pos.y, targetPos.y, lerpFactor);
		}
		else if (pos.x != 0)
		{
			// With no target, x eases back to centre using an unscaled factor applied per frame.
			pos.x = pos.x.Lerp(0, DEFAULT_LERP);
		}

		// make no large jumps
		pos.y = pos.y.Clamp(m_positionPrev.y - m_maxSpeed, m_positionPrev.y + m_maxSpeed);

		// attempt to stop the camera pasing the from the top of the finish line
		if (Game.State.DailyChallengeMode && m_challengeFinishHeight > 0)
		{
			// SetMaxHeight stores this height; 0 disables the cap. Otherwise the camera stays 1
			// unit below it.
			pos.y = Mathf.Min(pos.y, m_challengeFinishHeight - 1.0f);
		}

		m_position = pos;
		// apply
		transform.SetAbsolutePos2D(pos);

		// Runs after m_position is updated because it reads this frame's movement.
		UpdateBlur();

		Vector2 extraOffset = Vector2.zero;
		m_shake.UpdateShake();
		extraOffset += m_shake.Offset;

		m_nudge.UpdateNudge();
		extraOffset += m_nudge.Offset;

		m_nudgeZoom.UpdateNudge();
		// Typically, we want to sync up the nudge-zoom effect between camera and bg.
		// However, if the camera becomes wider than the bg, we want to be able to nudge camera without bg.
		// This allows us for a smoother nudge-zoom out logic, avoiding seams between normal (aspect = 9/16) and small (other) aspect ratios.
		m_currentOrthoSize = Mathf.Lerp(m_currentOrthoSize, m_targetOrthoSize * (1.0f/m_zoomMultiplier), DEFAULT_LERP);
		m_camera.orthographicSize = m_nudgeZoom.CamSizeMult * m_currentOrthoSize;
		// Shifts the view toward the nudge target in proportion to how much it zooms. With a
		// multiplier of 0.9 and a target 2 units to the right, the shift is 0.2 to the right.
		extraOffset += (m_nudgeZoom.Target - m_position) * (1.0f - m_nudgeZoom.CamSizeMult);

		// m_position never includes these offsets, so the next frame's chase starts from the
		// position without shake.
		m_camera.transform.SetLocalPos2D(extraOffset);
	}

	void UpdateBlur()
	{
		// Movement per frame, so the blur strength depends on frame rate.
		float thisSpeed = m_position.y - m_positionPrev.y;
		if( Game.State.AllowBlur == true && Mathf.Abs(thisSpeed) > m_minBlurSpeed )
		{
			RawImage blurImage = Game.UI.LevelBlur;
			if( blurImage.gameObject.activeSelf == false )
			{
				blurImage.gameObject.SetActive(true);
			}
			// Alpha ramps from 0 at a speed of 0.6 to 1 at 1.5 and is capped at 0.8; a speed of
			// 1.05 gives 0.5.
			float col = (Mathf.Abs(thisSpeed) - m_minBlurSpeed) / (m_maxBlurSpeed  - m_minBlurSpeed);
			// 1.0f is a bit too blurry, even in these heavy blur scenarios
			blurImage.color = new Color(1, 1, 1, col.ClampToCeiling(0.8f));

			// 2d shift
			float yShift = blurImage.uvRect.y;

			// Scrolls the texture by the movement as a fraction of view height, so the blur moves
			// with the world.
			yShift += thisSpeed * blurImage.uvRect.size.y / Height;

			blurImage.uvRect = new Rect(new Vector2(0.0f, yShift), blurImage.uvRect.size );

			blurImage.rectTransform.position = new Vector3(m_camera.transform.position.x, m_camera.transform.position.y, 0.0f);
		}
		else if( Game.UI.LevelBlur.gameObject.activeSelf == true )
		{
			Game.UI.LevelBlur.gameObject.SetActive(false);
		}
	}

	public void ClearShakes()
	{
		m_shake.Clear();
		m_nudge.Clear();
	}

	public void BackgroundFlash(float time, Color col, float amount = 1.0f)
	{
		m_flashAmount = amount;
		m_flashCol = col;
		m_flashTime = time;
		m_flashTicker = m_flashTime;
	}

	public bool InBounds2D(Vector2 pos)
	{
		Vector2 cp = m_camera.transform.position;
		// Half-width is orthographicSize times aspect; points exactly on an edge count as outside.
		return pos.x > cp.x - m_camera.orthographicSize * m_camera.aspect
			&& pos.x < cp.x + m_camera.orthographicSize * m_camera.aspect
			&& pos.y > cp.y - m_camera.orthographicSize
			&& pos.y < cp.y + m_camera.orthographicSize ;
	}
	// really bad but probably ok for this platform
	public bool InBounds2D(float yPos)
	{
		Vector2 cp = m_camera.transform.position;
		return yPos > cp.y - m_camera.orthographicSize && yPos < cp.y + m_camera.orthographicSize;
	}

	public bool InBoundsPadded2D(Vector2 pos, float padding)
	{
		Vector2 cp = m_camera.transform.position;
		return pos.x > cp.x - (m_camera.orthographicSize * m_camera.aspect + padding)
				&& pos.x < cp.x + (m_camera.orthographicSize * m_camera.aspect + padding)
				&& pos.y > cp.y - (m_camera.orthographicSize + padding)
				&& pos.y < cp.y + (m_camera.orthographicSize + padding);
	}

	public bool InBoundsPadded2DVertical(float posY, float padding)
	{
		Vector2 cp = m_camera.transform.position;
		return posY > cp.y - (m_camera.orthographicSize + padding)
			&& posY < cp.y + (m_camera.orthographicSize + padding);
	}
	/// <summary>
	/// Measures from this object's localPosition, not the camera's world position. X and Y are
	/// tested independently, so a corner point reports two bits, such as WEST and NORTH.
	/// </summary>
	public bool InBounds2D(Vector2 pos, out MapDirection.Bits violatingDir)
	{
		float CamRadiusH = m_camera.orthographicSize * m_camera.aspect;
		float CamRadiusV = m_camera.orthographicSize;

		Vector2 cp = transform.localPosition;

		violatingDir = MapDirection.Bits.NONE;

		if( pos.x < cp.x - CamRadiusH )
		{
			violatingDir |= MapDirection.Bits.WEST;
		}
		else if( pos.x > cp.x + CamRadiusH )
		{
			violatingDir |= MapDirection.Bits.EAST;
		}

		if( pos.y < cp.y - CamRadiusV )
		{
			violatingDir |= MapDirection.Bits.SOUTH;
		}
		else if( pos.y > cp.y + CamRadiusV )
		{
			violatingDir |= MapDirection.Bits.NORTH;
		}

		return (violatingDir == MapDirection.Bits.NONE);
	}

	#region ACCESSORS
	/// <summary>
	/// Bounds come from this object's local position and so leave out the shake and nudge offsets.
	/// </summary>
	public float BoundEast
	{
		get { return m_transform.localPosition.x + (m_camera.orthographicSize * m_camera.aspect); }
	}
	public float BoundWest
	{
		get { return m_transform.localPosition.x - (m_camera.orthographicSize * m_camera.aspect); }
	}
	public float BoundSouth
	{
		get { return m_transform.localPosition.y - m_camera.orthographicSize; }
	}
	public float BoundNorth
	{
		get { return m_transform.localPosition.y + m_camera.orthographicSize; }
	}

	public float Height
	{
		get { return m_camera.orthographicSize * 2; }
	}
	public float Width
	{
		get { return m_camera.orthographicSize * m_camera.aspect * 2; }
	}

	#endregion


	public Vector2 RandomPosOnScreen()
	{
		return new Vector2(
				Random.Range( BoundWest, BoundEast )
				, Random.Range( BoundSouth, BoundNorth )
			);
	}
	public void SetTarget(Transform targ, bool fastCut = false, float? lerpOverride = null, bool trackX = false)
	{
		if (fastCut)
		{ // if we know it's going to be a long way, cut to it instead of slow moving
			// Snapping both positions avoids a slow pan, and the next frame sees no blur or speed
			// clamp.
			m_positionPrev = m_position = targ.position;
		}
		m_target = targ;
		m_trackX = trackX;
		// Every call replaces the override, so passing null goes back to DEFAULT_LERP.
		m_lerpOverride = lerpOverride;
	}

	internal void Init()
	{
		m_target = null;
		ResetMinHeight();
	}

	public void ResetMinHeight()
	{
		m_minHeight = 0;
	}

	internal void ShiftPosition(float p)
	{
		m_position.y += p;
		transform.SetAbsolutePosY(m_position.y);
	}

	internal void SetupPassageOffset(OffsetType type, bool fastCut = false)
	{
		// NORMAL is forced when the daily challenge is not accessible or a frenzy event is active.
		if (!Game.DailyChallengeManager.IsModeAccessible() ||
			Game.LiveEvents.IsFrenzyActive())
		{
			type = OffsetType.NORMAL;
		}

		switch( type )
		{
		case OffsetType.NORMAL:
			{
				// Only screens with aspect 0.6 or below change zoom and offset; wider screens only
				// switch collision sets and the offset type.
				if (m_aspectRatio <= 0.6f)
				{
					m_targetOrthoSize = m_originalOrthoSize;
					if (fastCut)
					{
						m_currentOrthoSize = m_targetOrthoSize;
						m_offset = new Vector3(0, m_skinnyYOffset);
						// Fast cut snaps both size and position; otherwise LateUpdateCamera eases
						// toward the new offset and size.
						m_position = new Vector2(0, m_startPos) + m_offset;                    
					}
					else m_offset = new Vector3(0, m_skinnyYOffset);
				}
				m_currentOffsetType = OffsetType.NORMAL;
				SetCollisionGame();
				break;
			}
		case OffsetType.LEFT:
			{
				// remember we are in portrait mode
				if (m_aspectRatio <= 0.6f)
				{
					// 8.75% wider than the original, for example 5 becomes 5.4375.
					m_targetOrthoSize = m_originalOrthoSize + m_originalOrthoSize * .0875f;
					if (fastCut)
					{
						m_currentOrthoSize = m_targetOrthoSize;
						m_offset = new Vector3(-0.4f, 0.5f + m_skinnyYOffset);
						m_position = new Vector2(0, m_startPos) + m_offset;
					}
					else m_offset = new Vector3(-0.4f, 0.5f + m_skinnyYOffset);
				}
				m_currentOffsetType = OffsetType.LEFT;
				SetCollisionChallengeTitle();
				break;
			}

		case OffsetType.RIGHT:
			{
				// remember we are in portrait mode
				if (m_aspectRatio <= 0.6f)
				{
					m_targetOrthoSize = m_originalOrthoSize + m_originalOrthoSize * .0875f;
					if (fastCut)
					{
						m_currentOrthoSize = m_targetOrthoSize;
						m_offset = new Vector3(0.4f, 0.5f + m_skinnyYOffset);
						m_position = new Vector2(0, m_startPos) + m_offset;
					}
					else m_offset = new Vector3(0.4f, 0.5f + m_skinnyYOffset);
				}
				m_currentOffsetType = OffsetType.RIGHT;
				SetCollisionMainTitle();
				break;
			}
		}
	}
	public void SetZoomMultiplier(float target)
	{
		// The multiplier scales the original size, so 2 doubles the view height; LateUpdateCamera
		// eases toward it.
		m_targetOrthoSize = m_originalOrthoSize * target;
	}
	public void ResetZoomMultiplier()
	{
		m_targetOrthoSize = m_originalOrthoSize;
	}
	/// <summary>
	/// Each of these setters leaves exactly one of the three collision objects active.
	/// </summary>
	public void SetCollisionMainTitle()
	{
		m_collisionGame.SetActive(false);
		m_collisionMainTitle.SetActive(true);
		m_collisionChallengeTitle.SetActive(false);
	}
	public void SetCollisionChallengeTitle()
	{
		m_collisionGame.SetActive(false);
		m_collisionMainTitle.SetActive(false);
		m_collisionChallengeTitle.SetActive(true);
	}
	public void SetCollisionGame()
	{
		m_collisionGame.SetActive(true);
		m_collisionMainTitle.SetActive(false);
		m_collisionChallengeTitle.SetActive(false);
	}

	internal void SetMaxHeight(float height)
	{
		// A height of 0 or below disables the daily-challenge cap in LateUpdateCamera.
		m_challengeFinishHeight = height;
	}
}
