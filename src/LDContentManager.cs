using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;

namespace MiniLD58
{
	/*
	 * Loads the plain files in Content/ by name, since the base ContentManager reads only built
	 * .xnb files.
	 */
	internal class LDContentManager
		: ContentManager
	{
		public LDContentManager( IServiceProvider serviceProvider )
			: base( serviceProvider, "Content" )
		{
		}

		/// <summary>
		/// A Texture2D comes from the file as named; a SoundEffect from the name plus ".wav".
		/// </summary>
		public override T Load<T>( string assetName )
		{
			if ( typeof( T ) == typeof( Texture2D ) )
			{
				IGraphicsDeviceService graphics = (IGraphicsDeviceService)ServiceProvider.GetService( typeof( IGraphicsDeviceService ) );
				using ( Stream stream = TitleContainer.OpenStream( Path.Combine( RootDirectory, assetName ) ) )
				{
					return (T)(object)Texture2D.FromStream( graphics.GraphicsDevice, stream );
				}
			}

			using ( Stream stream = TitleContainer.OpenStream( Path.Combine( RootDirectory, assetName + ".wav" ) ) )
			{
				return (T)(object)SoundEffect.FromStream( stream );
			}
		}
	}
}
