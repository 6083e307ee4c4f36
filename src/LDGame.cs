/*
 * Builds a 640 by 640 window and the state, then drives the state from the framework's loop.
 * LoadContent creates the sprite batch and LDGraphics before the state loads its own content.
 * Update passes the frame's elapsed seconds. Draw clears to black and renders the state between
 * BeginRender and EndRender.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiniLD58
{
	/*
	 * Starts the game: opens the window and hands each frame to the state.
	 */
	internal class LDGame
		: Game
	{
		private GraphicsDeviceManager m_graphics;
		private SpriteBatch m_spriteBatch;
		private LDGraphics m_ldGraphics;
		private LDState m_state;

		public LDGame()
		{
			// 640 pixels square, so each of the 32 by 32 cells is 20 pixels.
			m_graphics = new GraphicsDeviceManager( this );
			m_graphics.PreferredBackBufferWidth = 640;
			m_graphics.PreferredBackBufferHeight = 640;

			// Set before Run, so LoadContent hands this plain-file loader to LDGraphics and the
			// state in place of the default one.
			Content = new LDContentManager( Services );
			m_state = new LDState();
		}

		protected override void LoadContent()
		{
			m_spriteBatch = new SpriteBatch( GraphicsDevice );
			m_ldGraphics = new LDGraphics( Content, m_graphics, m_spriteBatch, m_state.CellsSize );
			m_state.LoadContent( Content );
		}

		protected override void Update( GameTime gameTime )
		{
			m_state.Update( (float)gameTime.ElapsedGameTime.TotalSeconds );
			base.Update( gameTime );
		}

		protected override void Draw( GameTime gameTime )
		{
			GraphicsDevice.Clear( Color.Black );
			m_ldGraphics.BeginRender();
			m_state.Render( m_ldGraphics );
			m_ldGraphics.EndRender();
			base.Draw( gameTime );
		}

		public static void Main()
		{
			using ( LDGame game = new LDGame() )
			{
				game.Run();
			}
		}
	}
}
