using Microsoft.Xna.Framework;

namespace MiniLD58
{
	/*
	 * An axis-aligned box in cell units, with float position and size.
	 */
	internal struct RectangleF
	{
		public Vector2 Position
		{
			get;
			set;
		}

		public Vector2 Size
		{
			get;
			set;
		}

		public float Left
		{
			get
			{
				return Position.X;
			}
		}

		public float Right
		{
			get
			{
				return Position.X + Size.X;
			}
		}

		public float Top
		{
			get
			{
				return Position.Y;
			}
		}

		public float Bottom
		{
			get
			{
				return Position.Y + Size.Y;
			}
		}

		public RectangleF( Vector2 position, Vector2 size )
		{
			this.Position = position;
			this.Size = size;
		}

		public RectangleF( float x, float y, float width, float height )
			: this( new Vector2( x, y ), new Vector2( width, height ) )
		{
		}

		/// <summary>
		/// True only where the two share some area; boxes that just touch at an edge do not
		/// intersect.
		/// </summary>
		public bool Intersects( RectangleF other )
		{
			return Left < other.Right && other.Left < Right && Top < other.Bottom && other.Top < Bottom;
		}
	}
}
