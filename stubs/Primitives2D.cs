// Stand-in for the C3.XNA Primitives2D helper, which no registry serves: DrawLine alone, the one call LDGraphics makes.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace C3.XNA
{
	internal static class Primitives2D
	{
		private static Texture2D s_pixel;

		/// <summary>
		/// Draws a line in pixels: a 1 by 1 white texture stretched to the line's length and width
		/// and rotated to its angle.
		/// </summary>
		public static void DrawLine( SpriteBatch spriteBatch, Vector2 start, Vector2 end, Color color, float width )
		{
			if ( s_pixel == null )
			{
				s_pixel = new Texture2D( spriteBatch.GraphicsDevice, 1, 1, false, SurfaceFormat.Color );
				s_pixel.SetData( new[] { Color.White } );
			}

			Vector2 line = end - start;
			float angle = (float)Math.Atan2( line.Y, line.X );
			spriteBatch.Draw( s_pixel, start, null, color, angle, Vector2.Zero, new Vector2( line.Length(), width ), SpriteEffects.None, 0 );
		}
	}
}
