/*
 * Base for everything placed in a room: position, size and velocity in cell units, a bounds
 * rectangle and a removal flag. Construction registers the entity with the state, and Update moves
 * it through Terrain.ResolveCollisions, leaving the collision results for subclasses to read.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MiniLD58
{
	/*
	 * A thing that lives in the game, possibly resolves collisions.
	 */
	internal abstract class Entity
	{
		protected bool m_collided;
		protected ICollection<Terrain.CollisionDirection> m_collisionDirections;

		public abstract void Render( LDGraphics graphics );

		public LDState State
		{
			get;
			set;
		}

		public Vector2 Position
		{
			get;
			set;
		}

		public Vector2 Velocity
		{
			get;
			set;
		}

		public Vector2 Size
		{
			get;
			set;
		}

		public bool ShouldDestroy
		{
			get;
			private set;
		}

		public RectangleF Bounds
		{
			get
			{
				return new RectangleF( Position, Size );
			}
		}

		protected Entity( LDState state, Vector2 position, Vector2 size )
		{
			this.State = state;
			this.Position = position;
			this.Size = size;

			// The state queues the new entity and adds it to the live list after the current
			// update pass.
			state.AddEntity( this );
		}

		public void Destroy()
		{
			// This only sets a flag; LDState removes flagged entities after all updates have run.
			this.ShouldDestroy = true;
		}

		public virtual void Update( float deltaTime )
		{
			// The displacement is velocity times elapsed seconds; m_collided and
			// m_collisionDirections are rewritten on every call.
			this.Position = State.Terrain.ResolveCollisions( Bounds, Velocity * deltaTime, out m_collided, out m_collisionDirections ).Position;
		}
	}
}
