/*
 * Draws everything as stretched one-pixel sprites, lines and bitmap-font glyphs. Positions and
 * sizes come in cell units and are scaled to the current viewport. BeginRender opens the sprite
 * batch and refreshes ScreenSize, so draw calls belong between BeginRender and EndRender.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MiniLD58
{
	internal class LDGraphics
	{
		private GraphicsDeviceManager m_graphics;
		private SpriteBatch m_spriteBatch;
		private Texture2D m_texture;

		/// <summary>
		/// Grid size in cells; with a 640-pixel viewport and 32 cells, one cell is 20 pixels.
		/// </summary>
		private Vector2 m_cellsSize;

		public Vector2 ScreenSize
		{
			get;
			set;
		}

		public Color OffWhite = new Color( 0.8f, 0.8f, 0.8f );

		private Texture2D m_font;

		public LDGraphics( ContentManager content, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, Vector2 cellsSize )
		{
			m_graphics = graphics;
			m_spriteBatch = spriteBatch;
			// A single off-white pixel. Drawing it with a White tint keeps its color, and
			// stretching it gives solid rectangles.
			m_texture = new Texture2D( m_graphics.GraphicsDevice, 1, 1, false, SurfaceFormat.Color );
			m_texture.SetData( new[] { OffWhite } );

			m_cellsSize = cellsSize;

			m_font = content.Load<Texture2D>( "font.png" );
		}

		public void BeginRender()
		{
			// Immediate mode draws each call at once, and point sampling keeps the scaled glyphs
			// hard-edged.
			m_spriteBatch.Begin( SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone );
			ScreenSize = new Vector2( m_graphics.GraphicsDevice.Viewport.Width, m_graphics.GraphicsDevice.Viewport.Height );
		}

		public void EndRender()
		{
			m_spriteBatch.End();
		}

		public void DrawRectangle( Vector2 position, Vector2 size )
		{
			// For example, position (2,3) at 20 pixels per cell becomes (40,60); results are
			// truncated to whole pixels.
			Vector2 topLeft = position * ScreenSize / m_cellsSize;
			Vector2 actualSize = size * ScreenSize / m_cellsSize;

			m_spriteBatch.Draw( m_texture, new Rectangle( (int)topLeft.X, (int)topLeft.Y, (int)actualSize.X, (int)actualSize.Y ), Color.White );
		}

		/// <summary>
		/// Draws four one-pixel strips; the right and bottom strips are moved back one pixel so the
		/// outline stays within the area DrawRectangle would fill.
		/// </summary>
		public void DrawRectangleOutline( Vector2 position, Vector2 size )
		{
			Vector2 topLeft = position * ScreenSize / m_cellsSize;
			Vector2 actualSize = size * ScreenSize / m_cellsSize;

            // LEFT
            m_spriteBatch.Draw( m_texture, new Rectangle( (int)topLeft.X, (int)topLeft.Y, 1, (int)actualSize.Y ), Color.White );
			
            // TOP
            m_spriteBatch.Draw( m_texture, new Rectangle( (int)topLeft.X, (int)topLeft.Y, (int)actualSize.X, 1 ), Color.White );
			
            // RIGHT
            m_spriteBatch.Draw( m_texture, new Rectangle( (int)topLeft.X + (int)actualSize.X - 1, (int)topLeft.Y, 1, (int)actualSize.Y ), Color.White );
			
            // BOTTOM
            m_spriteBatch.Draw( m_texture, new Rectangle( (int)topLeft.X, (int)topLeft.Y + (int)actualSize.Y - 1, (int)actualSize.X, 1 ), Color.White );
		}

		public void DrawPlus( Vector2 position, Vector2 size, bool extraPixel = true )
		{
			Vector2 topLeft = position * ScreenSize / m_cellsSize;
			Vector2 actualSize = size * ScreenSize / m_cellsSize;

			// extraPixel lengthens both strokes by one pixel.
			int e = extraPixel ? 1 : 0;
			// VERTICAL
			m_spriteBatch.Draw( m_texture, new Rectangle( (int)topLeft.X + (int)( actualSize.X / 2 ), (int)topLeft.Y, 1, (int)actualSize.Y + e ), Color.White );

			// HORIZONTAL
			m_spriteBatch.Draw( m_texture, new Rectangle( (int)topLeft.X, (int)topLeft.Y + (int)( actualSize.Y / 2 ), (int)actualSize.X + e, 1 ), Color.White );
		}

		public void DrawX( Vector2 position, Vector2 size )
		{
			Vector2 topLeft = position * ScreenSize / m_cellsSize;
			Vector2 actualSize = size * ScreenSize / m_cellsSize;

			// Snaps the corner to whole pixels and moves it up one pixel, then grows the box by
			// one so the diagonals reach the corners; the second diagonal is half width.
			topLeft = new Vector2( (int)topLeft.X, (int)topLeft.Y - 1 );
			actualSize = new Vector2( actualSize.X + 1, actualSize.Y + 1 );
			
			DrawLine( topLeft + new Vector2( 1, 1 ), topLeft + actualSize );
			DrawLine( new Vector2( topLeft.X, topLeft.Y + actualSize.Y ), new Vector2( topLeft.X + actualSize.X - 1, topLeft.Y + 1 ), 0.5f );
		}

		public void DrawLine( Vector2 start, Vector2 end, float width = 1.0f )
		{
			C3.XNA.Primitives2D.DrawLine( m_spriteBatch, start, end, OffWhite, width );
		}

		public void DrawText( string text, Vector2 position )
		{
			for ( int i = 0; i < text.Length; i++ )
			{
				// Each character takes one cell, so a string of n characters spans n cells.
				this.DrawChar( text[i], new Vector2( position.X + i, position.Y ), 1 );
			}
		}

		public void DrawChar( char c, Vector2 position, float size )
		{
			Vector2 topLeft = position * ScreenSize / m_cellsSize;
			Vector2 actualSize = size * ScreenSize / m_cellsSize;

			// Glyph mapping: 'a'–'z' map to 0–25 and '0'–'9' to 26–35. Any other character,
			// including space and capitals, draws nothing but still takes its cell.
			int index = -1;
			if ( c >= 'a' && c <= 'z' )
			{
				index = c - 'a';
			}
			else if ( c >= '0' && c <= '9' )
			{
				index = ( c - '0' ) + 26;
			}

			if ( index >= 0 )
			{
				// The atlas holds ten 6×8-pixel glyphs per row, so 'k' (index 10) comes from
				// (0,8). Height is scaled by 4/3 to keep the 6:8 shape.
				int x = index % 10;
				int y = index / 10;
				m_spriteBatch.Draw( m_font, new Rectangle( (int)topLeft.X, (int)topLeft.Y, (int)actualSize.X, (int)( actualSize.Y * 1.333333f ) ), new Rectangle( x * 6, y * 8, 6, 8 ), OffWhite );
			}
		}
	}
}
