/*
 * Loads three sound effects from content once and plays them by Sample key; each PlaySound call
 * starts the effect through SoundEffect.Play.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace MiniLD58
{
	internal class LDSound
	{
		public enum Sample
		{
			ShortHigh,
			ShortLow,
			LongLow
		}

		private Dictionary<Sample, SoundEffect> Sounds;

		public LDSound( ContentManager content )
		{
			Sounds = new Dictionary<Sample, SoundEffect>
			{
				{ Sample.ShortHigh, content.Load<SoundEffect>( "Short High" ) },
				{ Sample.ShortLow, content.Load<SoundEffect>( "Short Low" ) },
				{ Sample.LongLow, content.Load<SoundEffect>( "Long Low" ) },
			};
		}

		public void PlaySound( Sample sample )
		{
			Sounds[sample].Play();
		}
	}
}
