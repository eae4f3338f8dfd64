/*
 * Shows an outline glow on the active player character after a stretch with no controller input,
 * in single-user sessions only. Each LateUpdate finds the active camera's OutlineGlowEffectScript
 * and the active player if they are not already held. It then advances a state machine whose
 * single timer restarts on every transition. NotGlowing waits out the idle period, EnterGlowing
 * ramps the camera glow along the enter curve, Glowing follows the stay curve, and LeaveGlowing
 * follows the leave curve back to NotGlowing. Controller input starts the leave fade, or ends the
 * glow at once if the active player has changed; ignored player input or disabling the component
 * also clears the glow.
 */
using UnityEngine;

namespace Miviro
{
	public class PrototypePlayerIdleHighlightBehavior : MonoBehaviour
	{
		private enum State
		{
			None = 0,
			NotGlowing,
			EnterGlowing,
			/// <summary>
			/// Glowing is 4 and LeaveGlowing is 5. None is only set in OnDisable, and OnEnable
			/// replaces it before LateUpdate runs again, so the default case is not reached.
			/// </summary>
			Glowing = EnterGlowing + 2,
			LeaveGlowing,
		}

		[SerializeField] [Range(0.0f, 60.0f)] private float m_idlePeriod = 3.0f;
		/// <summary>
		/// For the enter and leave curves, the time of the last key sets how long that phase lasts.
		/// </summary>
		[SerializeField] private AnimationCurve m_glowStrengthEnter;
		[SerializeField] private AnimationCurve m_glowStrengthStay;
		[SerializeField] private AnimationCurve m_glowStrengthLeave;
		
		private State					m_state;
		private Timer					m_stateTimer;
		private GameObject				m_observedIdleCharacterGo;
		private OutlineGlowEffectScript	m_observedCameraGlow;
		
		private void OnEnable()
		{
			// Make sure we start from a clean slate.
			m_observedIdleCharacterGo = null;
			m_observedCameraGlow = null;
			m_state = State.NotGlowing;
			// OnDisable discards the timer, so each enable creates and starts a fresh one.
			m_stateTimer = new Timer();
			m_stateTimer.StartTiming();
		}
		
		private void LateUpdate()
		{
			// Only operate if there is exactly 1 human player.
			if( SessionManager.Instance.GetUserCount() != 1 )
				return;

			// Find the scene's ActiveCamera if not observed.
			if( m_observedCameraGlow == null )
			{
				// A camera found here is kept until it reads as null, for example after it is
				// destroyed, and only then looked up again.
				GameObject cameraGo = CameraManager.Instance.ActiveCameraObject;
				if( cameraGo != null )
				{
					m_observedCameraGlow = cameraGo.GetComponentInChildren<OutlineGlowEffectScript>();
				}
			}

			// Only operate when ActiveCamera has OutlineGlowEffectScript. Note that this effectively disallows outline glow in the talk camera.
			if( m_observedCameraGlow == null )
			{
				return;
			}

			// Disable highlight when input is disabled.
			if( InputSystem.IsPlayerInputIgnored() )
			{
				// This runs every frame while input is ignored, so the idle period counts from the
				// moment input returns.
				m_state = State.NotGlowing;
				m_stateTimer.StartTiming();
				SetCameraGlowStrength( m_observedCameraGlow, 0.0f );
				SetCharacterGlowEnabled( m_observedIdleCharacterGo, false );
				return;
			}

			// Find the idle character if not observed.
			if( m_observedIdleCharacterGo == null )
			{
				m_observedIdleCharacterGo = GamestateManager.Instance.GetActivePlayer();
			}
			
			// Execute highlight state machine.
			switch( m_state )
			{
			// While no glow, do nothing unless the idle period elapses without controller input.
			case State.NotGlowing:
				// The timeout is checked before input, so with a 3-unit idle period, glow starts
				// even if input arrives on the frame it elapses. The character's renderer is
				// switched on while camera strength starts at 0.
				if( m_stateTimer.HasElapsed( m_idlePeriod ) )
				{
					m_state = State.EnterGlowing;
					m_stateTimer.StartTiming();
					SetCameraGlowStrength( m_observedCameraGlow, 0.0f );
					SetCharacterGlowEnabled( m_observedIdleCharacterGo, true );
				}
				else if( GetControllerActive() )
				{
					m_stateTimer.StartTiming();
					// Re-reading the active player on input makes a character swap target the new
					// character.
					m_observedIdleCharacterGo = GamestateManager.Instance.GetActivePlayer();
				}
				break;
				
			// While entering glow, on controller input reverse back out of glow, or abort back to not-glow if the active player has changed.
			case State.EnterGlowing:
				if( GetControllerActive() )
				{
					if( m_observedIdleCharacterGo == GamestateManager.Instance.GetActivePlayer() )
					{
						// Leaving starts from strength 1 even if the enter ramp had not finished.
						m_state = State.LeaveGlowing;
						m_stateTimer.StartTiming();
						SetCameraGlowStrength( m_observedCameraGlow, 1.0f );
						SetCharacterGlowEnabled( m_observedIdleCharacterGo, true );
					}
					else
					{
						m_state = State.NotGlowing;
						m_stateTimer.StartTiming();
						SetCameraGlowStrength( m_observedCameraGlow, 0.0f );
						SetCharacterGlowEnabled( m_observedIdleCharacterGo, false );
					}
				}
				else if( m_stateTimer.GetElapsed() >= ( m_glowStrengthEnter[ m_glowStrengthEnter.length - 1 ] ).time )
				{
					// If the enter curve's last key is at 0.5, the state switches to full glow
					// once 0.5 has elapsed.
					m_state = State.Glowing;
					m_stateTimer.StartTiming();
					SetCameraGlowStrength( m_observedCameraGlow, 1.0f );
					SetCharacterGlowEnabled( m_observedIdleCharacterGo, true );
				}
				else
				{
					SetCameraGlowStrength( m_observedCameraGlow, m_glowStrengthEnter.Evaluate( m_stateTimer.GetElapsed() ) );
				}
				break;
				
			// While full glow, do nothing unless controller input.
			case State.Glowing:
				if( GetControllerActive() )
				{
					if( m_observedIdleCharacterGo == GamestateManager.Instance.GetActivePlayer() )
					{
						m_state = State.LeaveGlowing;
						m_stateTimer.StartTiming();
						SetCameraGlowStrength( m_observedCameraGlow, 1.0f );
						SetCharacterGlowEnabled( m_observedIdleCharacterGo, true );
					}
					else
					{
						m_state = State.NotGlowing;
						m_stateTimer.StartTiming();
						SetCameraGlowStrength( m_observedCameraGlow, 0.0f );
						SetCharacterGlowEnabled( m_observedIdleCharacterGo, false );
					}
				}
				else
				{
					// The stay curve is sampled from the start of Glowing with no end, so times
					// past its last key follow the curve's wrap mode.
					SetCameraGlowStrength( m_observedCameraGlow, m_glowStrengthStay.Evaluate( m_stateTimer.GetElapsed() ) );
				}
				break;

			// When leaving glow, glow strength decays regardless of input. A change of the active player aborts back to not-glow.
			case State.LeaveGlowing:
				// Input is ignored during the fade-out, and only a change of the active player
				// cuts it short.
				if( m_observedIdleCharacterGo != GamestateManager.Instance.GetActivePlayer() )
				{
					m_state = State.NotGlowing;
					m_stateTimer.StartTiming();
					SetCameraGlowStrength( m_observedCameraGlow, 0.0f );
					SetCharacterGlowEnabled( m_observedIdleCharacterGo, false );
				}
				else if( m_stateTimer.GetElapsed() >= ( m_glowStrengthLeave[ m_glowStrengthLeave.length - 1 ] ).time )
				{
					m_state = State.NotGlowing;
					m_stateTimer.StartTiming();
					SetCameraGlowStrength( m_observedCameraGlow, 0.0f );
					SetCharacterGlowEnabled( m_observedIdleCharacterGo, false );
				}
				else
				{
					SetCameraGlowStrength( m_observedCameraGlow, m_glowStrengthLeave.Evaluate( m_stateTimer.GetElapsed() ) );
				}
				break;
				
			default:
				throw new System.NotImplementedException( m_state.ToString() );
			}
		}
		
		private void OnDisable()
		{
			// The glow is cleared before the references are dropped, so a disabled component
			// leaves neither the camera nor the character glowing.
			SetCameraGlowStrength( m_observedCameraGlow, 0.0f );
			SetCharacterGlowEnabled( m_observedIdleCharacterGo, false );
			m_observedIdleCharacterGo = null;
			m_observedCameraGlow = null;
			
			m_stateTimer.StopTiming();
			m_stateTimer = null;
			
			m_state = State.None;
		}
		
		private static bool GetControllerActive()
		{
			bool controllerActive = false;
			// Returns true at the first non-null device that is outside the shared idle deadzone.
			for( int deviceIndex=0; deviceIndex<InputSystem.GetDeviceCount(); ++deviceIndex )
			{
				InputDevice device = InputSystem.GetDeviceByIndex( deviceIndex );
				if( device != null && !device.IsIdle( InputSystem.IdleDeadzoneThreshold ) )
				{
					controllerActive = true;
					break;
				}
			}
			return controllerActive;
		}
		
		private static void SetCharacterGlowEnabled( GameObject characterGo, bool enable )
		{
			if( characterGo != null )
			{
				OutlineGlowRenderer glow = characterGo.GetComponentInChildren<OutlineGlowRenderer>();
				if( glow != null )
				{
					glow.enabled = enable;
				}
			}
		}
		
		private static void SetCameraGlowStrength( OutlineGlowEffectScript cameraOutlineGlow, float strength )
		{
			if( cameraOutlineGlow != null )
			{
				cameraOutlineGlow.OutlineStrength = strength;
			}
		}
		
		private static void PlayCharacterAudio( GameObject activeCharacterGo )
		{
			// Picks "SwapToNuna" when the character is the Girl actor and "SwapToFox" otherwise,
			// and plays it on the dynamic objects container.
			bool playerIsNuna = ( activeCharacterGo == PlayerManager.GetPlayer( ActorType.Girl ) );
			string dialogueName = playerIsNuna ? "SwapToNuna" : "SwapToFox";
			AudioController.Play( dialogueName, GamestateManager.Instance.DynamicObjectsContainer.transform );
		}
	}
}
