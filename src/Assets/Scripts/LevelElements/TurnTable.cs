using System;
using FullInspector;
using FullSerializer;
using UnityEngine;

/// <summary>
/// Turns the table through the template's m_rotPoints angles, one move at a time, pausing
/// m_waitTime between moves unless m_skipWait is set.
/// </summary>
public class TurnTable : EntityTemplated<TurnTableTemplate> 
{
	[Header( "Object Components" )]
	[SerializeField] GameObject m_centreObj;

	[Header( "Table Type Objects" )]
	[SerializeField] GameObject[] m_quarters;
	[SerializeField] GameObject[] m_edges;

	[SerializeField] SpriteMask m_tunnelMask;
	[SerializeField] Collider2D[] m_collisionByType;

	const float TUNNEL_WIDTH_HALF = 2.0f;
	const float EDGE_OFFSET_WITH_CENTER = 0.5f;

	LevelDecorationCircle 		m_bgTurner;
	ArrayPosition 			m_rotArrayPos = new ArrayPosition(); //Keeps track of the current and next arraypostions in Templates rotPoint[], which is an array of all the motion the turntable will do
	ArrayPosition			m_tweenArrayPos = new ArrayPosition(); //Keeps track of the current and next arraypositions in Template's tweenType[], which is an array of all the leanTweens the turntable will use

	bool m_inSwing; 		//Used to keep track if the swing motion is going fowards or backwards;
	bool m_inMotion;		//Bool to ensure nothing is interrupted mid motion
	bool m_clockwise;		//To allow us to switch the direction of the spin if needed.

	float m_waitTimer;		//Timer to keep track of the delay between transitions
	float m_tweenTimer; 		//Timer to keep track of leanTween
	float m_startRot;
	float m_endRot;

    public override bool InitTemplate()
    {
		m_rotArrayPos.Current = 0;
		m_tweenArrayPos.Current = 0;

		m_waitTimer = Template.m_waitTime;
		m_clockwise = Template.m_clockwise;

		SelectComponents();
		// Snaps to rotPoints[0] before the first move so that move starts from a known angle;
		// m_rotPoints must hold at least one entry.
		ExtensionsTransform.SetAbsoluteRotZ( transform, Template.m_rotPoints[ m_rotArrayPos.Current ] );
		MoveToNextPos();

		Debug.Log("Initialised Template");

		return true;
    }

	void Update ()
	{
		if( !Template.m_skipWait )
		{
			// The timer also counts down during a move, but ResetTurn refills it, so the pause is
			// measured from the end of each move.
			if( m_waitTimer > 0 )
				m_waitTimer -= Time.deltaTime;
			else if( !m_inMotion )
				MoveToNextPos();
			} else
				if( !m_inMotion ) MoveToNextPos();

		UpdateLevelEntity( MoveOption.NORMAL );
		// Runs after the entity update so the centre piece stays upright each frame however far
		// the table has turned.
		ExtensionsTransform.SetAbsoluteRotZ(m_centreObj.transform, 0);
	}

	void FixedUpdate ()
	{
		if( m_inMotion )
		{
			// Progress is elapsed over m_moveTime, e.g. 0.25 of 0.5s eases halfway; m_moveTime
			// must be above zero. No tween types, or constant motion, means linear.
			if(Template.m_tweenTypes.Length == 0){ ApplyRotate(LeanTween.EvaluateTween(LeanTweenType.linear, m_startRot, m_endRot, (m_tweenTimer/Template.m_moveTime))); }
			
			else if(!Template.m_constantMotion)
			{ ApplyRotate(LeanTween.EvaluateTween(Template.m_tweenTypes[m_tweenArrayPos.Current], m_startRot, m_endRot, (m_tweenTimer/Template.m_moveTime))); }
			else
			{ ApplyRotate(LeanTween.EvaluateTween(LeanTweenType.linear, m_startRot, m_endRot, (m_tweenTimer/Template.m_moveTime))); }
			
			m_tweenTimer += Time.deltaTime;

			// The move ends once the elapsed time reaches m_moveTime.
			if( m_tweenTimer >= Template.m_moveTime ) ResetTurn();
		}
	}

	public override void SetMirrored(bool mirror)
    {
       base.SetMirrored(mirror);
       // Direction flips only on a mirror=true call while idle, so a move already under way keeps
       // its end angle.
       if(mirror && Template.m_reverseOnMirror && !m_inMotion)
	   	{
		   m_clockwise = !m_clockwise;	
	   	}
    }

	/// <summary>
	/// SWING runs 0,1,2,1,0,1… for three points, with m_inSwing true while heading back to 0; CYCLE
	/// runs 0,1,2,0. ResetTurn copies Next into Current when the move ends.
	/// </summary>
	void DetermineNextPos(ArrayPosition arrayPos)
	{ 
		if(Template.m_moveType == TurnTableTemplate.MovementType.SWING)
		{ 
			if( !m_inSwing )
			{
				if( arrayPos.Current != Template.m_rotPoints.Length - 1 )
					arrayPos.GoToNext();
				else
				{
					m_inSwing = true;
					arrayPos.GoToPrevious();
				} 
			} else
			{
				if( arrayPos.Current != 0 )
					arrayPos.GoToPrevious();
				else
				{
					m_inSwing = false;
					arrayPos.GoToNext();
				}
			}
		} else if( Template.m_moveType == TurnTableTemplate.MovementType.CYCLE )
		{ 
			if( arrayPos.Current != Template.m_rotPoints.Length - 1 )
				arrayPos.GoToNext();
			else
				arrayPos.GoToZero();
		}
		
		Debug.Log("Determined Next Pos");
	}


		/// <summary>
		/// Adds or takes 360 so the tween turns the set way from an angle in 0..360. Anticlockwise
		/// 270→0 gives 360 (+90); clockwise 0→90 gives -270. Swinging back reverses the test. Equal
		/// points give a full turn.
		/// </summary>
		float DetermineNextAngle ()
		{ /* ##### FIGURE OUT WHICH ROTATION TO PERFOMR WHEN SPINNING ##### 
		 * This fixes two possible issues 
		 * 		1. Spinning to current rotation instead of tween time
		 * 		2. Rotating the wrong way around */

			 float cyclicDirectionCheck = Template.m_rotPoints[m_rotArrayPos.Next] - Template.m_rotPoints[m_rotArrayPos.Current];

			if( !m_clockwise) //ANTI-Clockwise
			{ 
				if( m_inSwing == false )
				{ if( cyclicDirectionCheck <= 0 ) return( Template.m_rotPoints[m_rotArrayPos.Next] + 360 ); 
				else return Template.m_rotPoints[m_rotArrayPos.Next];  
				} else
				{ if( cyclicDirectionCheck <= 0 ) return Template.m_rotPoints[m_rotArrayPos.Next]; 
				else return( Template.m_rotPoints[m_rotArrayPos.Next] - 360 );  
				}
			} else //Clockwise
			{ 
				if( m_inSwing == false )
				{ 
					if( cyclicDirectionCheck <= 0 ) return Template.m_rotPoints[m_rotArrayPos.Next]; 
					else return( Template.m_rotPoints[m_rotArrayPos.Next] - 360 );  
				} else
				{ 
					if( cyclicDirectionCheck <= 0 ) return( Template.m_rotPoints[m_rotArrayPos.Next] + 360 ); 
					else return( Template.m_rotPoints[m_rotArrayPos.Next] );  
				}
			}
		}


		
		void MoveToNextPos ()
		{ 
			// Set first so Update starts no second move before this one ends.
			m_inMotion = true; 
			DetermineNextPos( m_rotArrayPos ); 
			// A single tween type stays at index 0; with more, the index wraps to 0 after the
			// last.
			if( Template.m_tweenTypes.Length > 1) { if( m_tweenArrayPos.Current != Template.m_tweenTypes.Length - 1 ) m_tweenArrayPos.GoToNext(); else m_tweenArrayPos.GoToZero(); }
			// eulerAngles.z is always within 0..360, which DetermineNextAngle's ±360 relies on.
			m_startRot = transform.eulerAngles.z;	//Setting where the rotation should ease from 
			m_endRot = DetermineNextAngle();		//Setting where  the rotation should ease into
		}

		void ApplyRotate( float val )
		{ 
			ExtensionsTransform.SetLocalRotZ( transform, val );
		}

		void ResetTurn()
		{ 
			m_waitTimer = Template.m_waitTime;			//Reset the delay between trasition timer
			m_rotArrayPos.Current = m_rotArrayPos.Next;		//Set current array pos to the value of next array pos, as we're just about to finish the transition
			if( Template.m_tweenTypes.Length > 1) m_tweenArrayPos.Current = m_tweenArrayPos.Next;
			m_inMotion = false;					//Allow the Turntable to accept a new set of  motions
			m_tweenTimer = 0;					//Reset the tween timer
		}

		/// <summary>
		/// Quarters shown: all for TUNNEL, index 0 for QUARTER, 0 and 1 for SEMI. Edges 2 and 3 are
		/// used only by TUNNEL.
		/// </summary>
		void SelectComponents()
		{
			for( int i = 0; i < m_quarters.Length; i++ )
				m_quarters[i].SetActive( Template.m_tableType == TurnTableTemplate.TableType.TUNNEL || (Template.m_tableType == TurnTableTemplate.TableType.QUARTER && i == 0) || (Template.m_tableType == TurnTableTemplate.TableType.SEMI && i < 2) );

			m_centreObj.SetActive( Template.m_tableType != TurnTableTemplate.TableType.TUNNEL );
			m_tunnelMask.gameObject.SetActive( Template.m_tableType == TurnTableTemplate.TableType.TUNNEL );

			m_edges[0].SetActive( true );
			m_edges[1].SetActive( true );
			m_edges[2].SetActive( false );
			m_edges[3].SetActive( false );

			for ( int i = 0; i < m_collisionByType.Length; i++ )
			{ 
				m_collisionByType[i].tag = "TurnTable";
				// The collider index must match TableType order: TUNNEL 0, QUARTER 1, SEMI 2.
				m_collisionByType[i].enabled = i == (int)Template.m_tableType;
			}

			switch( Template.m_tableType )
			{ 
				case TurnTableTemplate.TableType.TUNNEL:
					ExtensionsTransform.SetLocalRotZ( m_edges[0].transform, 0 );
					ExtensionsTransform.SetLocalRotZ( m_edges[1].transform, 180 );

					// Tunnel walls sit TUNNEL_WIDTH_HALF (2) units each side of the centre, one
					// pair facing each way.
					m_edges[0].transform.localPosition = new Vector3( 0, TUNNEL_WIDTH_HALF );
					m_edges[1].transform.localPosition = new Vector3( 0, TUNNEL_WIDTH_HALF );

					m_edges[2].SetActive( true );
					m_edges[3].SetActive( true );

					ExtensionsTransform.SetLocalRotZ( m_edges[2].transform, 180 );
					ExtensionsTransform.SetLocalRotZ( m_edges[3].transform, 0 );

					m_edges[2].transform.localPosition = new Vector3( 0, -TUNNEL_WIDTH_HALF );
					m_edges[3].transform.localPosition = new Vector3( 0, -TUNNEL_WIDTH_HALF );

                    // Only tunnels spawn this decoration; parenting makes it turn with the table.
                    m_bgTurner = Game.Entities.Spawn("trackCircular", null, transform.position) as LevelDecorationCircle;
                    m_bgTurner.transform.SetParent( transform );
					break;
				case TurnTableTemplate.TableType.QUARTER:
					m_edges[0].transform.localPosition = new Vector3( EDGE_OFFSET_WITH_CENTER, 0 );
					m_edges[1].transform.localPosition = new Vector3( 0, EDGE_OFFSET_WITH_CENTER );
					ExtensionsTransform.SetLocalRotZ( m_edges[0].transform, 0 );
					ExtensionsTransform.SetLocalRotZ( m_edges[1].transform, 90 );
					break;
				case TurnTableTemplate.TableType.SEMI:
					m_edges[0].transform.localPosition = new Vector3( EDGE_OFFSET_WITH_CENTER, 0 );
					m_edges[1].transform.localPosition = new Vector3( -EDGE_OFFSET_WITH_CENTER, 0 );
					ExtensionsTransform.SetLocalRotZ( m_edges[0].transform, 0 );
					ExtensionsTransform.SetLocalRotZ( m_edges[1].transform, 180 );
					break;
			}
		}

	public override void OnDespawn()
	{ 
		// m_bgTurner is null for non-tunnel tables; clearing it stops a second despawn call.
		if( m_bgTurner.NotNull() )
		{
			m_bgTurner.Despawn();
			m_bgTurner = null;
		}
	}
}

/// <summary>
/// m_rotPoints are degrees; m_moveTime and m_waitTime are seconds.
/// </summary>
public class TurnTableTemplate: EntityTemplateBase
{
	[Header( "Movement Pattern" )]
	public MovementType m_moveType;

    [Header("Turn Table Type")]
	public TableType m_tableType;

	[Header( "Rotational Points" )]
	public float[] m_rotPoints;

	[Header( "Tween Type" )]
	public LeanTweenType[] m_tweenTypes;

	[Header( "Rotation Direction" )]
	public bool m_clockwise;
	public bool m_reverseOnMirror;

	[Header( "Constant Motion" )]
	public bool	m_constantMotion;

	public bool m_skipWait;

	[Header( "Movement Duration" )]
	public float 			m_moveTime = 0.5f; 		

	[Header( "Wait Duration" )]
	public float 			m_waitTime = 1.0f; 		
	

	public enum MovementType { CYCLE, SWING	}

	public enum TableType { TUNNEL, QUARTER, SEMI }
}
