/*
 * An entity that draws a fixed text label at its position, one character per cell, and updates
 * like any other Entity.
 */
using Microsoft.Xna.Framework;

namespace MiniLD58
{
	internal class LabelEntity
		: Entity
	{
		private string Label;

		public LabelEntity( LDState state, string label, Vector2 position )
			: base( state, position, new Vector2( 1, 1 ) )
		{
			Label = label;
		}

		public override void Render( LDGraphics graphics )
		{
			graphics.DrawText( Label, Position );
		}
	}
}
