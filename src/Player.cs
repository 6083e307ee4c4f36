using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MiniLD58
{
	internal class Player
		: Entity
	{
		private Vector2 m_facingDirection = new Vector2( 1, 0 );
		private bool m_shootWasPressed = false;
		private float m_timeSinceShoot = 0;
		private bool m_takingDamage = false;
		private float m_timeSinceDamage = 0;

		public int Health
		{
			get;
			set;
		}

		public int Bullets
		{
			get;
			set;
		}

		/// <summary>
		/// A 2 by 6 box, so the spot LDState.DoNextLevel gives, half that size up and left of the
		/// room's centre, puts it in the middle of the room.
		/// </summary>
		public Player( LDState state, Vector2 position )
			: base( state, position, new Vector2( 2, 6 ) )
		{
			this.Health = 3;
			this.Bullets = 10;
		}

		public override void Update( float deltaTime )
		{
			m_timeSinceShoot += deltaTime;

			m_timeSinceDamage += deltaTime;
			if ( m_timeSinceDamage > 0.5f )
			{
				m_takingDamage = false;
			}

			// Moves with the velocity set on the previous tick; the new velocity below takes
			// effect next frame.
			base.Update( deltaTime );

			if ( State.Terrain.RectangleIsOutOfBounds( Bounds ) )
			{
				LeaveRoom();
			}

			KeyboardState keyboard = Keyboard.GetState();
			bool moveLeft = keyboard.IsKeyDown( Keys.A ) || keyboard.IsKeyDown( Keys.Left );
			bool moveRight = keyboard.IsKeyDown( Keys.D ) || keyboard.IsKeyDown( Keys.Right );
			bool moveUp = keyboard.IsKeyDown( Keys.W ) || keyboard.IsKeyDown( Keys.Up );
			bool moveDown = keyboard.IsKeyDown( Keys.S ) || keyboard.IsKeyDown( Keys.Down );

			bool actingLeft = moveLeft && !moveRight;
			bool actingRight = moveRight && !moveLeft;
			bool actingUp = moveUp && !moveDown;
			bool actingDown = moveDown && !moveUp;

			float playerSpeed = 7.0f;
			float xMove = actingLeft ? -1.0f : actingRight ? 1.0f : 0.0f;
			float yMove = actingUp ? -1.0f : actingDown ? 1.0f : 0.0f;

			bool movingBothWays = xMove != 0.0f && yMove != 0.0f;
			// Scales a diagonal to unit length.
			float moveMultiply = movingBothWays ? 0.7071067812f : 1.0f;

			Velocity = new Vector2( xMove * playerSpeed * moveMultiply, yMove * playerSpeed * moveMultiply );

			if ( xMove != 0.0f || yMove != 0.0f )
			{
				// Kept at unit length, so a shot after a diagonal move is as fast as any other.
				m_facingDirection = new Vector2( xMove * moveMultiply, yMove * moveMultiply );
			}

			// Fires on the rising edge of the spacebar, once the cooldown is over and while
			// bullets are left.
			bool shootPressed = keyboard.IsKeyDown( Keys.Space );
			if ( shootPressed && !m_shootWasPressed && m_timeSinceShoot > 0.2f && Bullets > 0 )
			{
				new Bullet( State, Position + Size / 2, m_facingDirection * 20.0f, 2, true );
				Bullets -= 1;
				State.Sound.PlaySound( LDSound.Sample.ShortHigh );

				m_timeSinceShoot = 0;
			}
			m_shootWasPressed = shootPressed;
		}

		/// <summary>
		/// Out of the terrain means through a doorway: the room one step that way is built, and the
		/// player joins it just inside the matching doorway.
		/// </summary>
		private void LeaveRoom()
		{
			RectangleF bounds = Bounds;
			Vector2 step = new Vector2(
				bounds.Left < 0 ? -1 : bounds.Right > State.CellsSize.X ? 1 : 0,
				bounds.Top < 0 ? -1 : bounds.Bottom > State.CellsSize.Y ? 1 : 0 );

			State.SetRoom( State.Room + step );
			// SetRoom drops the entity list, so the player queues itself again.
			State.AddEntity( this );

			// One cell in from the wall the doorway is in, keeping the place along it.
			float x = step.X > 0 ? 1 : step.X < 0 ? State.CellsSize.X - 1 - Size.X : Position.X;
			float y = step.Y > 0 ? 1 : step.Y < 0 ? State.CellsSize.Y - 1 - Size.Y : Position.Y;
			Position = new Vector2( x, y );
		}

		public override void Render( LDGraphics graphics )
		{
			if ( m_takingDamage )
			{
				// Flickers for the 0.5 second damage window: hidden in the first 0.1 of every 0.2
				// seconds.
				if ( m_timeSinceDamage % 0.2f < 0.1f )
				{
					return;
				}
			}

			graphics.DrawRectangle( Position, Size );
		}

		/// <summary>
		/// Takes one health, then none while the 0.5 second flicker lasts; at 0 health the game is
		/// over.
		/// </summary>
		public void Damage()
		{
			if ( m_takingDamage )
			{
				return;
			}

			Health -= 1;

			m_takingDamage = true;
			m_timeSinceDamage = 0;

			if ( Health <= 0 )
			{
				State.SetLifecycleState( LDState.LifecycleState.PostGame );
			}
		}
	}
}
