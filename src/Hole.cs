/*
 * A 3×3 exit in the room. Once it is activated, touching it with the player plays a sound and
 * requests the next level, which LDState builds after the current update pass. An inactive hole is
 * drawn crossed out.
 */
using Microsoft.Xna.Framework;
using System.Linq;

namespace MiniLD58
{
	internal class Hole
		: Entity
	{
		public bool Activated;

		public Hole( LDState state, Vector2 position )
			: base( state, position, new Vector2( 3, 3 ) )
		{
			// Active at once in a cleared room; Level activates it when the room is cleared later.
			Activated = State.Level.ClearedRooms.Contains( state.Room );
		}

		public override void Update( float deltaTime )
		{
			if ( !Activated )
			{
				return;
			}

			Player player = State.Player;
			if ( player == null )
			{
				return;
			}

			if ( player.Bounds.Intersects( Bounds ) )
			{
				State.Sound.PlaySound( LDSound.Sample.LongLow );
				// This only sets a flag; the level is rebuilt at the end of UpdateInGame, not
				// while entities are being iterated.
				State.NextLevel();
			}
		}

		public override void Render( LDGraphics graphics )
		{
			if ( Activated )
			{
				graphics.DrawRectangleOutline( Position, Size );
			}
			else
			{
				graphics.DrawRectangleOutline( Position, Size );
				graphics.DrawX( Position, Size );
				// While inactive, an X and a plus are drawn over the outline.
				graphics.DrawPlus( Position, Size, false );
			}
		}
	}
}
