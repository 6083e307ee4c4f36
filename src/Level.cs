using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiniLD58
{
	/*
	 * A handful of rooms at grid positions, each next to another; the player walks between them
	 * through doorways and leaves the level through the hole.
	 */
	internal class Level
	{
		private static readonly Vector2[] Sides = { new Vector2( 0, -1 ), new Vector2( 0, 1 ), new Vector2( -1, 0 ), new Vector2( 1, 0 ) };
		private const int DoorwayWidth = 8;

		private LDState m_state;
		private Random m_random;
		private Vector2 m_holeRoom;

		public int Depth
		{
			get;
			private set;
		}

		public Vector2 FirstRoom
		{
			get;
			private set;
		}

		public List<Vector2> Rooms
		{
			get;
			private set;
		}

		public HashSet<Vector2> ClearedRooms
		{
			get;
			private set;
		}

		/// <summary>
		/// Grows the rooms from the first one, each new room beside one already there, so all are
		/// reachable; deeper levels have more. The hole goes in the room farthest from the first.
		/// </summary>
		public Level( LDState state, int depth )
		{
			m_state = state;
			m_random = new Random();
			this.Depth = depth;

			this.FirstRoom = Vector2.Zero;
			this.Rooms = new List<Vector2> { FirstRoom };
			while ( Rooms.Count < 3 + depth )
			{
				Vector2 room = Rooms[m_random.Next( Rooms.Count )] + Sides[m_random.Next( Sides.Length )];
				if ( !Rooms.Contains( room ) )
				{
					Rooms.Add( room );
				}
			}
			m_holeRoom = Rooms.OrderByDescending( room => Vector2.Distance( room, FirstRoom ) ).First();

			// The first room starts cleared, so it never holds enemies.
			this.ClearedRooms = new HashSet<Vector2> { FirstRoom };

			m_state.OnEnemyDestroyed += EnemyDestroyed;
		}

		public void Cleanup()
		{
			m_state.OnEnemyDestroyed -= EnemyDestroyed;
		}

		/// <summary>
		/// Solid border cells with a doorway in the middle of each side that faces another room;
		/// the room's entities join through the state's add queue.
		/// </summary>
		public Terrain BuildRoom( Vector2 room, Vector2 cellsSize )
		{
			Terrain terrain = new Terrain( cellsSize );
			int width = (int)cellsSize.X;
			int height = (int)cellsSize.Y;
			BuildWall( terrain, room, Sides[0], new Vector2( 0, 0 ), new Vector2( 1, 0 ), width );
			BuildWall( terrain, room, Sides[1], new Vector2( 0, height - 1 ), new Vector2( 1, 0 ), width );
			BuildWall( terrain, room, Sides[2], new Vector2( 0, 0 ), new Vector2( 0, 1 ), height );
			BuildWall( terrain, room, Sides[3], new Vector2( width - 1, 0 ), new Vector2( 0, 1 ), height );

			if ( room == FirstRoom )
			{
				// Depth counts from 0, so the shown level is one higher.
				new LabelEntity( m_state, "level " + ( Depth + 1 ), new Vector2( 2, 2 ) );
			}

			if ( room == m_holeRoom )
			{
				new Hole( m_state, cellsSize / 2 - new Vector2( 1.5f, 1.5f ) );
			}

			if ( !ClearedRooms.Contains( room ) )
			{
				// Enemies start in the inner area that Enemy.Update keeps them in.
				RectangleF innerArea = new RectangleF( 4, 5, cellsSize.X - 8, cellsSize.Y - 10 );
				for ( int i = 0; i < 2 + Depth; i++ )
				{
					new Enemy( m_state, terrain.GetUnocupiedCellInRectangle( innerArea, m_random ), m_random.Next() );
				}
			}

			return terrain;
		}

		private void BuildWall( Terrain terrain, Vector2 room, Vector2 side, Vector2 start, Vector2 step, int length )
		{
			bool hasDoorway = Rooms.Contains( room + side );
			for ( int i = 0; i < length; i++ )
			{
				bool inDoorway = hasDoorway && Math.Abs( i - ( length - 1 ) / 2.0f ) < DoorwayWidth / 2;
				terrain.SetCellIsOccupied( start + step * i, !inDoorway );
			}
		}

		/// <summary>
		/// Counts what is left rather than the notices, since one enemy can send several.
		/// </summary>
		private void EnemyDestroyed( Enemy enemy )
		{
			if ( m_state.Entities.OfType<Enemy>().Any( e => !e.ShouldDestroy ) )
			{
				return;
			}

			ClearedRooms.Add( m_state.Room );
			foreach ( Hole hole in m_state.Entities.OfType<Hole>() )
			{
				hole.Activated = true;
			}
		}
	}
}
