/*
 * An enemy that wanders under a random, timed state machine, fires one bullet per shooting phase,
 * hurts the player on contact and dies after two hits. Each Update advances the timers, picks a
 * new state when the switch timer runs out, stops outward moves near the room edge, then moves
 * through the base class before handling shooting and contact. Damage is called by friendly
 * bullets and starts a half-second blink in Render.
 */
using Microsoft.Xna.Framework;
using System;

namespace MiniLD58
{
	internal class Enemy
		: Entity
	{
		public enum EnemyState
		{
			Standing,
			Shooting,
			MovingUp,
			MovingDown,
			MovingLeft,
			MovingRight
		}

		/// <summary>
		/// Last nonzero move direction, used to aim bullets; it starts pointing right.
		/// </summary>
		private Vector2 m_facingDirection = new Vector2( 1, 0 );
		/// <summary>
		/// Edge detection for the Shooting state, so holding that state does not fire every frame.
		/// </summary>
		private bool m_shootWasPressed = false;
		private float m_timeSinceShoot = 0;
		/// <summary>
		/// Seconds left until the next state change; the constructor seeds it with a random 0–3 s.
		/// </summary>
		private float m_nextStateSwitch = 0;
		private bool m_takingDamage = false;
		private float m_timeSinceDamage = 0;

		public EnemyState CurrentState
		{
			get;
			set;
		}

		public Random Random
		{
			get;
			set;
		}

		public int Health
		{
			get;
			set;
		}

		/// <summary>
		/// Each enemy has its own Random, so its choices follow from the seed alone.
		/// </summary>
		public Enemy( LDState state, Vector2 position, int seed )
			: base( state, position, new Vector2( 1, 3 ) )
		{
			this.Random = new Random( seed );
			this.Position = position;
			this.CurrentState = EnemyState.Standing;
			m_nextStateSwitch = (float)Random.NextDouble() * 3;
			this.Health = 2;
		}

		public override void Update( float deltaTime )
		{
			m_timeSinceShoot += deltaTime;

			m_timeSinceDamage += deltaTime;
			if ( m_timeSinceDamage > 0.5f )
			{
				m_takingDamage = false;
			}

			m_nextStateSwitch -= deltaTime;
			// The cycle is Standing, then one of four moves (25% each, lasting 0.5–2.5 s), then
			// Shooting for 1.1 s, then Standing for 0.5–4.5 s.
			if ( m_nextStateSwitch <= 0 )
			{
				switch ( CurrentState )
				{
					case EnemyState.Shooting:
						CurrentState = EnemyState.Standing;
						m_nextStateSwitch = (float)Random.NextDouble() * 4 + 0.5f;
						break;
					case EnemyState.Standing:
						float d = (float)Random.NextDouble();
						if ( d < 0.25f )
						{
							CurrentState = EnemyState.MovingUp;
						}
						else if ( d < 0.5f )
						{
							CurrentState = EnemyState.MovingDown;
						}
						else if ( d < 0.75f )
						{
							CurrentState = EnemyState.MovingLeft;
						}
						else
						{
							CurrentState = EnemyState.MovingRight;
						}
						m_nextStateSwitch = (float)Random.NextDouble() * 2 + 0.5f;
						break;
					case EnemyState.MovingUp:
					case EnemyState.MovingDown:
					case EnemyState.MovingLeft:
					case EnemyState.MovingRight:
						CurrentState = EnemyState.Shooting;
						m_nextStateSwitch = 1.1f;
						break;
					default:
						break;
				}
			}

			// With 32×32 cells the inner area spans x 4–28 and y 5–27. An enemy wholly outside it
			// that is still moving away from the center, along the axis where it is farthest out,
			// is stopped. For example, at x 29 with MovingRight, Position.X > 16, so it switches
			// to Standing.
			if ( !Bounds.Intersects( new RectangleF( 4, 5, State.CellsSize.X - 8, State.CellsSize.Y - 10 ) ) )
			{
				if ( Math.Abs( Position.X + Size.X / 2 - State.CellsSize.X / 2 ) > Math.Abs( Position.Y + Size.Y / 2 - State.CellsSize.Y / 2 ) )
				{
					switch ( CurrentState )
					{
						case EnemyState.MovingLeft:
							if ( Position.X < State.CellsSize.X / 2 )
							{
								CurrentState = EnemyState.Standing;
							}
							break;
						case EnemyState.MovingRight:
							if ( Position.X > State.CellsSize.X / 2 )
							{
								CurrentState = EnemyState.Standing;
							}
							break;
						default:
							break;
					}
				}
				else
				{
					switch ( CurrentState )
					{
						case EnemyState.MovingUp:
							if ( Position.Y < State.CellsSize.Y / 2 )
							{
								CurrentState = EnemyState.Standing;
							}
							break;
						case EnemyState.MovingDown:
							if ( Position.Y > State.CellsSize.Y / 2 )
							{
								CurrentState = EnemyState.Standing;
							}
							break;
						default:
							break;
					}
				}
			}

			base.Update( deltaTime );

			bool moveLeft = CurrentState == EnemyState.MovingLeft;
			bool moveRight = CurrentState == EnemyState.MovingRight;
			bool moveUp = CurrentState == EnemyState.MovingUp;
			bool moveDown = CurrentState == EnemyState.MovingDown;

			bool actingLeft = moveLeft && !moveRight;
			bool actingRight = moveRight && !moveLeft;
			bool actingUp = moveUp && !moveDown;
			bool actingDown = moveDown && !moveUp;

			// Speed is 7 cells per second; only one moving state can be active, so at most one
			// axis is nonzero here.
			float enemySpeed = 7.0f;
			float xMove = actingLeft ? -1.0f : actingRight ? 1.0f : 0.0f;
			float yMove = actingUp ? -1.0f : actingDown ? 1.0f : 0.0f;

			bool movingBothWays = xMove != 0.0f && yMove != 0.0f;
			float moveMultiply = movingBothWays ? 0.7071067812f : 1.0f;

			Velocity = new Vector2( xMove * enemySpeed * moveMultiply, yMove * enemySpeed * moveMultiply );

			if ( xMove != 0.0f || yMove != 0.0f )
			{
				m_facingDirection = new Vector2( xMove, yMove );
			}

			// There is a 0.2 s cooldown. While cooling down, the pressed flag is cleared, so a
			// Shooting state that begins during the cooldown still fires once it ends, and each
			// Shooting phase yields one bullet.
			if ( m_timeSinceShoot > 0.2f )
			{
				bool shootPressed = CurrentState == EnemyState.Shooting;
				if ( shootPressed && !m_shootWasPressed )
				{
					// Bullets travel 20 cells per second from the enemy's center; with a lifetime
					// of 2 they cover at most 40 cells.
					Vector2 bulletVelocity = m_facingDirection * 20.0f * moveMultiply;
					new Bullet( State, Position + Size / 2, bulletVelocity, 2, false );

					m_timeSinceShoot = 0;
				}

				m_shootWasPressed = shootPressed;
			}
			else
			{
				m_shootWasPressed = false;
			}

			Player player = State.Player;
			if ( player != null )
			{
				// This runs on every update in which the two overlap.
				if ( player.Bounds.Intersects( Bounds ) )
				{
					player.Damage();
				}
			}
		}

		public override void Render( LDGraphics graphics )
		{
			if ( m_takingDamage )
			{
				// For 0.5 s after a hit, the enemy is hidden for the first 0.1 s of every 0.2 s,
				// which makes it blink.
				if ( m_timeSinceDamage % 0.2f < 0.1f )
				{
					return;
				}
			}

			graphics.DrawRectangle( Position, Size );
		}

		/// <summary>
		/// Health starts at 2, so the second hit kills.
		/// </summary>
		public void Damage()
		{
			Health -= 1;

			m_takingDamage = true;
			m_timeSinceDamage = 0;

			if ( Health <= 0 )
			{
				Destroy();
				State.NotifyEnemyDestroyed( this );
				if ( Random.NextDouble() < 1.25f )
				{
					Pickup pickup = new Pickup( State, Position, Pickup.PickupType.Bullet );
					// The pickup was built at the enemy's top-left, so this recenters it on the
					// enemy's center.
					pickup.Position = new Vector2( Position.X + Size.X / 2 - pickup.Size.X / 2, Position.Y + Size.Y / 2 - pickup.Size.Y / 2 );
				}
			}
		}
	}
}
