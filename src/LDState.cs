/*
 * Holds the game state and drives the menu, play and game-over screens. Lifecycle and level
 * changes are requested through fields and applied at the end of Update, after the current
 * screen's logic has run. New entities wait in a pending list and join the live list after each
 * play update, once flagged entities have been removed. DoNextLevel builds a level, enters its
 * first room and spawns a fresh Player that carries over health and bullets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;

namespace MiniLD58
{
	internal class LDState
	{
		public enum LifecycleState
		{
			MainMenu,
			InGame,
			PostGame
		}

		public event System.Action<Enemy> OnEnemyDestroyed;

		public Vector2 CellsSize
		{
			get;
			set;
		}

		public Vector2 Room
		{
			get;
			set;
		}

		public Terrain Terrain;

		public Level Level
		{
			get;
			set;
		}

		public Player Player
		{
			get;
			set;
		}

		public LifecycleState CurrentLifecycleState
		{
			get;
			set;
		}

		public int DepthReached
		{
			get;
			set;
		}

		public LDSound Sound
		{
			get;
			set;
		}

		/// <summary>
		/// Live entities of the current room; set to null on the menu and game-over screens.
		/// </summary>
		private List<Entity> m_entities;
		public IEnumerable<Entity> Entities
		{
			get
			{
				return m_entities;
			}
		}
		/// <summary>
		/// Entities created during an update wait here, so the live list is not changed while it is
		/// being iterated.
		/// </summary>
		private List<Entity> m_entitiesToAdd;

		public LDState()
		{
			CellsSize = new Vector2( 32, 32 );
			m_entities = new List<Entity>();
			m_entitiesToAdd = new List<Entity>();

			CurrentLifecycleState = LifecycleState.MainMenu;
			m_nextLifecycleState = LifecycleState.MainMenu;
		}

		public void LoadContent( ContentManager content )
		{
			Sound = new LDSound( content );
		}

		public void NotifyEnemyDestroyed( Enemy enemy )
		{
			if ( OnEnemyDestroyed != null )
			{
				OnEnemyDestroyed( enemy );
			}
		}

		/// <summary>
		/// Replaces the live list, which drops the previous room's entities while keeping pending
		/// ones; Terrain comes from Level.BuildRoom.
		/// </summary>
		public void SetRoom( Vector2 room )
		{
			Room = room;
			m_entities = new List<Entity>();
			Terrain = Level.BuildRoom( Room, CellsSize );
		}

		private bool m_enterWasPressed;
		private bool m_nextLevelRequested;
		private LifecycleState m_nextLifecycleState;

		public void Update( float deltaTime )
		{
			switch ( CurrentLifecycleState )
			{
				case LifecycleState.MainMenu:
					UpdateMainMenu( deltaTime );
					break;
				case LifecycleState.InGame:
					UpdateInGame( deltaTime );
					break;
				case LifecycleState.PostGame:
					UpdatePostGame( deltaTime );
					break;
			}

			if ( m_nextLifecycleState != CurrentLifecycleState )
			{
				DoSetLifecycleState();
			}

			// Recorded last, so UpdateMainMenu and UpdatePostGame react only to a new press and
			// not to a held key.
			m_enterWasPressed = Keyboard.GetState().IsKeyDown( Keys.Enter );
		}

		public void SetLifecycleState( LifecycleState state )
		{
			m_nextLifecycleState = state;
		}

		private void DoSetLifecycleState()
		{
			CurrentLifecycleState = m_nextLifecycleState;
			switch ( CurrentLifecycleState )
			{
				case LifecycleState.MainMenu:
					Terrain = null;
					m_entities = null;
					if ( Level != null )
					{
						Level.Cleanup();
					}
					Level = null;
					break;
				case LifecycleState.InGame:
					// Entering play always starts at depth 0.
					DoNextLevel( 0 );
					break;
				case LifecycleState.PostGame:
					Terrain = null;
					m_entities = null;
					if ( Level != null )
					{
						Level.Cleanup();
					}
					Level = null;
					break;
				default:
					break;
			}
		}

		private void UpdateMainMenu( float deltaTime )
		{
			if ( Keyboard.GetState().IsKeyDown( Keys.Enter ) && !m_enterWasPressed )
			{
				SetLifecycleState( LifecycleState.InGame );
			}
		}

		private void UpdateInGame( float deltaTime )
		{
			foreach ( Entity entity in m_entities )
			{
				entity.Update( deltaTime );
			}

			// Clear out destroyed entities
			{
				// Removal happens after all updates, so a destroyed entity still finished this
				// update.
				List<Entity> destroyedEntities = m_entities.Where( entity => entity.ShouldDestroy ).ToList();
				foreach ( Entity entity in destroyedEntities )
				{
					m_entities.Remove( entity );
				}
			}

			// Add new ones
			m_entities.AddRange( m_entitiesToAdd );
			m_entitiesToAdd.Clear();

			// The level change runs after the merge, so the new Player sits in the pending list
			// and joins at the end of the next update.
			if ( m_nextLevelRequested )
			{
				m_nextLevelRequested = false;
				DoNextLevel();
			}
		}

		private void UpdatePostGame( float deltaTime )
		{
			if ( Keyboard.GetState().IsKeyDown( Keys.Enter ) && !m_enterWasPressed )
			{
				SetLifecycleState( LifecycleState.MainMenu );
			}
		}

		public void Render( LDGraphics graphics )
		{
			switch ( CurrentLifecycleState )
			{
				case LifecycleState.MainMenu:
					RenderMainMenu( graphics );
					break;
				case LifecycleState.InGame:
					RenderInGame( graphics );
					break;
				case LifecycleState.PostGame:
					RenderPostGame( graphics );
					break;
			}
		}

		public void RenderMainMenu( LDGraphics graphics )
		{
			graphics.DrawText( "ponglike", new Vector2( 2, 2 ) );
			graphics.DrawText( "wasd or arrows to move", new Vector2( 2, 6 ) );
			graphics.DrawText( "spacebar to shoot", new Vector2( 2, 8 ) );
			graphics.DrawText( "jordan reyes", new Vector2( 2, 12 ) );
			graphics.DrawText( "mini ludum dare 58", new Vector2( 2, 14 ) );
			graphics.DrawText( "march 20 to 22 2015", new Vector2( 2, 16 ) );
			graphics.DrawText( "press enter", new Vector2( 2, 20 ) );
		}

		public void RenderInGame( LDGraphics graphics )
		{
			foreach ( Entity entity in m_entities )
			{
				entity.Render( graphics );
			}
			// Terrain is drawn after the entities, so it appears on top.
			Terrain.Render( graphics );
		}

		public void RenderPostGame( LDGraphics graphics )
		{
			graphics.DrawText( "game over", new Vector2( 2, 2 ) );
			// Depth counts from 0, so the first level shows as level 1.
			graphics.DrawText( "you made it to level " + ( DepthReached + 1 ), new Vector2( 2, 4 ) );
			graphics.DrawText( "press enter", new Vector2( 2, 8 ) );
		}

		public void AddEntity( Entity entity )
		{
			// Player is set at once even though the entity joins the live list later; DoNextLevel
			// relies on this to give the new Player its carried-over values.
			m_entitiesToAdd.Add( entity );
			Player player = entity as Player;
			if ( player != null )
			{
				Player = player;
			}
		}

		public void NextLevel()
		{
			m_nextLevelRequested = true;
		}

		public void DoNextLevel()
		{
			if ( Level != null )
			{
				DoNextLevel( Level.Depth + 1 );
			}
			else
			{
				DoNextLevel( 0 );
			}
		}

		public void DoNextLevel( int depth )
		{
			DepthReached = depth;

			Terrain = new Terrain( CellsSize );

			if ( Level != null )
			{
				Level.Cleanup();
			}
			Level = new Level( this, depth );
			SetRoom( Level.FirstRoom );

			// A value of -1 means keep the new Player's defaults, used at depth 0 or when there is
			// no player. Otherwise the values are read from the old Player before it is replaced.
			int healthToHave = depth == 0 || Player == null ? -1 : Player.Health;
			int bulletsToHave = depth == 0 || Player == null ? -1 : Player.Bullets;
			// With 32 cells, the spawn position is (15,13).
			new Player( this, new Vector2( CellsSize.X / 2 - 1, CellsSize.Y / 2 - 3 ) );
			if ( healthToHave >= 0 )
			{
				Player.Health = healthToHave;
			}
			if ( bulletsToHave >= 0 )
			{
				Player.Bullets = bulletsToHave;
			}
		}

		public void RemoveEntity( Entity entity )
		{
			// Removes directly from the live list, so it must not run while that list is being
			// enumerated.
			m_entities.Remove( entity );
		}
	}
}
