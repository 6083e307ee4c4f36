using Microsoft.Xna.Framework;

namespace MiniLD58
{
	internal class Pickup
		: Entity
	{
		public enum PickupType
		{
			Bullet
		}

		/// <summary>
		/// Bullet is the only kind, so the type changes nothing yet.
		/// </summary>
		public Pickup( LDState state, Vector2 position, PickupType type )
			: base( state, position, new Vector2( 1, 1 ) )
		{
		}

		public override void Update( float deltaTime )
		{
			Player player = State.Player;
			if ( player == null )
			{
				return;
			}

			if ( player.Bounds.Intersects( Bounds ) )
			{
				// Enough for the next enemy, which takes two hits.
				player.Bullets += 3;
				Destroy();
			}
		}

		public override void Render( LDGraphics graphics )
		{
			graphics.DrawPlus( Position, Size );
		}
	}
}
