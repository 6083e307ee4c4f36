/*
 * A small projectile that moves through terrain for a limited time and hurts the side it doesn't
 * belong to. Friendly bullets test every Enemy in the state's entity list, others test only the
 * current Player, and a hit damages the target and flags the bullet for removal.
 */
using Microsoft.Xna.Framework;

namespace MiniLD58
{
	internal class Bullet
		: Entity
	{
		private float m_lifetime;
		/// <summary>
		/// Set when terrain stopped the bullet; removal waits one update so the bullet is still
		/// drawn at the wall.
		/// </summary>
		private bool m_destroyNextTick;

		public bool Friendly
		{
			get;
			set;
		}

		/// <summary>
		/// The 0.5×0.5 box is shifted a quarter cell so the given position is its center, e.g.
		/// (10,10) gives a box at (9.75,9.75).
		/// </summary>
		public Bullet( LDState state, Vector2 position, Vector2 velocity, float lifetime, bool friendly )
			: base( state, position - new Vector2( 0.25f, 0.25f ), new Vector2( 0.5f, 0.5f ) )
		{
			this.Velocity = velocity;
			m_lifetime = lifetime;
			this.Friendly = friendly;
		}

		public override void Update( float deltaTime )
		{
			if ( m_destroyNextTick )
			{
				Destroy();
				return;
			}


			base.Update( deltaTime );

			// Destroy only flags the entity, so an expired bullet can still hit something during
			// this tick.
			m_lifetime -= deltaTime;
			if ( m_lifetime < 0.0f )
			{
				Destroy();
			}

			RectangleF bounds = Bounds;
			if ( Friendly )
			{
				// Damage may create entities, but those go to the state's pending list, so the
				// list being walked here is not changed.
				foreach ( Entity e in State.Entities )
				{
					Enemy enemy = e as Enemy;
					if ( enemy != null )
					{
						if ( enemy.Bounds.Intersects( bounds ) )
						{
							enemy.Damage();
							Destroy();
							State.Sound.PlaySound( LDSound.Sample.ShortLow );
						}
					}
				}
			}
			else
			{
				Player player = State.Player;
				if ( player != null )
				{
					if ( player.Bounds.Intersects( bounds ) )
					{
						player.Damage();
						Destroy();
					}
				}
			}

			if ( m_collided )
			{
				m_destroyNextTick = true;
			}
		}

		public override void Render( LDGraphics graphics )
		{
			graphics.DrawRectangleOutline( Position, Size );
		}
	}
}
