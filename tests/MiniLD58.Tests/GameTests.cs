/*
 * Runs a real LDState in fixed one-sixtieth-second ticks and checks gameplay through its entities
 * and level. Entities created or re-added only join on a later tick, so most steps are followed by
 * an Update before anything is asserted. EnterRoom and EnterHoleRoom change rooms as a doorway
 * would. The level test walks the built terrain of every room, so each BuildRoom call also queues
 * that room's entities into the state.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MiniLD58.Tests
{
	/*
	 * The game driven through LDState as LDGame drives it; keys cannot be pressed here, so the
	 * screens change through SetLifecycleState.
	 */
	public class GameTests
	{
		private const float Tick = 1.0f / 60;
		/// <summary>
		/// Same order as Level's sides: up, down, left, right.
		/// </summary>
		private static readonly Vector2[] Sides = { new Vector2( 0, -1 ), new Vector2( 0, 1 ), new Vector2( -1, 0 ), new Vector2( 1, 0 ) };

		private static LDState NewState()
		{
			LDState state = new LDState();
			// The empty container has no graphics device service, which LDContentManager looks up
			// only when loading a Texture2D.
			state.LoadContent( new LDContentManager( new GameServiceContainer() ) );
			return state;
		}

		/// <summary>
		/// A new game after its second tick, when the first room's entities have joined.
		/// </summary>
		private static LDState NewGame()
		{
			LDState state = NewState();
			state.SetLifecycleState( LDState.LifecycleState.InGame );
			state.Update( Tick );
			state.Update( Tick );
			return state;
		}

		/// <summary>
		/// As the player enters a room through a doorway.
		/// </summary>
		private static void EnterRoom( LDState state, Vector2 room )
		{
			// Same order as Player.LeaveRoom: SetRoom drops the entity list, so the player is
			// queued again, and the tick lets it and the room's entities join.
			state.SetRoom( room );
			state.AddEntity( state.Player );
			state.Update( Tick );
		}

		/// <summary>
		/// Visits the rooms in list order, rebuilding each one, and stops at the first that shows a
		/// hole. The level always puts the hole in one of its rooms, so null only comes back if
		/// that breaks.
		/// </summary>
		private static Hole EnterHoleRoom( LDState state )
		{
			foreach ( Vector2 room in state.Level.Rooms )
			{
				EnterRoom( state, room );
				Hole hole = state.Entities.OfType<Hole>().SingleOrDefault();
				if ( hole != null )
				{
					return hole;
				}
			}
			return null;
		}

		private static bool HasDoorway( Terrain terrain, Vector2 side )
		{
			// The wall's middle cell on that side.
			Vector2 cell = ( terrain.Size - Vector2.One ) / 2 * ( Vector2.One + side );
			return !terrain.GetCellIsOccupied( cell );
		}

		[Fact]
		public void StartingAGameBuildsLevelZeroInItsFirstRoomWithAPlayer()
		{
			LDState state = NewState();

			state.SetLifecycleState( LDState.LifecycleState.InGame );
			state.Update( Tick );

			Assert.Equal( LDState.LifecycleState.InGame, state.CurrentLifecycleState );
			Assert.Equal( 0, state.Level.Depth );
			Assert.Equal( state.Level.FirstRoom, state.Room );
			Assert.Equal( state.CellsSize, state.Terrain.Size );
			// A corner is never in a doorway, so it is always solid.
			Assert.True( state.Terrain.GetCellIsOccupied( Vector2.Zero ) );
			Assert.NotNull( state.Player );
		}

		// Player

		[Fact]
		public void DamageTakesOneHealthAFlickerAndAtZeroEndsTheGameAtTheDepthReached()
		{
			LDState state = NewGame();
			state.DoNextLevel();
			// Lets the new level's player join, so the game ends at depth 1.
			state.Update( Tick );
			Player player = state.Player;
			int health = player.Health;

			player.Damage();
			// Ignored, since the flicker from the first hit is still running.
			player.Damage();
			Assert.Equal( health - 1, player.Health );

			// Longer than the 0.5 second flicker, so the next hit counts.
			state.Update( 0.6f );
			player.Health = 1;
			player.Damage();
			Assert.Equal( 0, player.Health );
			// The game does not end until the next Update.
			Assert.Equal( LDState.LifecycleState.InGame, state.CurrentLifecycleState );

			state.Update( Tick );
			Assert.Equal( LDState.LifecycleState.PostGame, state.CurrentLifecycleState );
			Assert.Equal( 1, state.DepthReached );
		}

		[Fact]
		public void APlayerMovingThroughADoorwayEndsTheTickInsideTheNeighbouringRoom()
		{
			LDState state = NewGame();
			Vector2 firstRoom = state.Level.FirstRoom;
			// The second room is always grown beside the first, which is the only room at that
			// point, so a neighbour one step away exists.
			Vector2 step = state.Level.Rooms.First( room => Vector2.Distance( room, firstRoom ) == 1 ) - firstRoom;
			Player player = state.Player;

			// 200 cells a second for 0.1 seconds is 20 cells, enough to leave the room. The player
			// starts in the middle, inside the doorway's span on both axes.
			player.Velocity = step * 200;
			state.Update( 0.1f );

			Assert.Equal( firstRoom + step, state.Room );
			Assert.Contains( player, state.Entities );
			Assert.False( state.Terrain.RectangleIsOutOfBounds( player.Bounds ) );
			Assert.Empty( state.Terrain.GetIndexesOfOccupiedCellsOverlappingRectangle( player.Bounds ) );
		}

		[Fact]
		public void AnEnemyKilledByTwoFriendlyBulletsDropsBulletsForThePlayer()
		{
			LDState state = NewGame();
			Enemy enemy = new Enemy( state, new Vector2( 6, 20 ), 1 );
			state.Update( Tick );
			Vector2 centre = enemy.Position + enemy.Size / 2;
			new Bullet( state, centre, Vector2.Zero, 2, true );
			new Bullet( state, centre, Vector2.Zero, 2, true );
			state.Update( Tick );
			state.Update( Tick );

			Assert.DoesNotContain( enemy, state.Entities );
			Pickup pickup = state.Entities.OfType<Pickup>().Single();
			Vector2 pickupCentre = pickup.Position + pickup.Size / 2;
			// Recomputed, since the enemy may have moved during the ticks. The pickup is centred
			// on the enemy's last position, to three decimal places.
			centre = enemy.Position + enemy.Size / 2;
			Assert.Equal( centre.X, pickupCentre.X, 3 );
			Assert.Equal( centre.Y, pickupCentre.Y, 3 );

			int bullets = state.Player.Bullets;
			// Overlapping bounds trigger the pickup on the next tick.
			state.Player.Position = pickup.Position;
			state.Update( Tick );

			Assert.Equal( bullets + 3, state.Player.Bullets );
			Assert.DoesNotContain( pickup, state.Entities );
		}

		// Level

		[Fact]
		public void ANewLevelHasItsLabelFirstItsHoleElsewhereAndEveryRoomBehindMatchingDoorways()
		{
			LDState state = NewGame();
			Level level = state.Level;

			Assert.Contains( state.Entities, entity => entity is LabelEntity );
			// The first room starts cleared, so its build adds the label but no enemies.
			Assert.DoesNotContain( state.Entities, entity => entity is Enemy );
			EnterHoleRoom( state );
			Assert.NotEqual( level.FirstRoom, state.Room );

			// Walks the doorways from the first room; each must be met by one on the facing side.
			HashSet<Vector2> reached = new HashSet<Vector2> { level.FirstRoom };
			Queue<Vector2> toVisit = new Queue<Vector2>( reached );
			while ( toVisit.Count > 0 )
			{
				Vector2 room = toVisit.Dequeue();
				Terrain terrain = level.BuildRoom( room, state.CellsSize );
				foreach ( Vector2 side in Sides.Where( side => HasDoorway( terrain, side ) ) )
				{
					Assert.True( HasDoorway( level.BuildRoom( room + side, state.CellsSize ), -side ) );
					if ( reached.Add( room + side ) )
					{
						toVisit.Enqueue( room + side );
					}
				}
			}
			// A doorway into a place outside the list would add it to the reached set, so equal
			// sets mean every room is reachable and no doorway leads anywhere else.
			Assert.True( reached.SetEquals( level.Rooms ) );
		}

		[Fact]
		public void KillingEveryEnemyOfARoomClearsItAndActivatesItsHole()
		{
			LDState state = NewGame();
			Hole hole = EnterHoleRoom( state );
			List<Enemy> enemies = state.Entities.OfType<Enemy>().ToList();

			// Damaged past zero, an enemy sends its notice more than once.
			foreach ( Enemy enemy in enemies.Skip( 1 ) )
			{
				enemy.Damage();
				enemy.Damage();
				enemy.Damage();
			}
			// The enemies killed so far only count as gone through ShouldDestroy, and one is still
			// alive.
			Assert.DoesNotContain( state.Room, state.Level.ClearedRooms );
			Assert.False( hole.Activated );

			enemies[0].Damage();
			enemies[0].Damage();
			Assert.Contains( state.Room, state.Level.ClearedRooms );
			Assert.True( hole.Activated );

			// Rebuilding a cleared room adds no enemies.
			EnterRoom( state, state.Room );
			Assert.DoesNotContain( state.Entities, entity => entity is Enemy );
		}

		[Fact]
		public void OnlyAnActiveHoleLeadsToTheNextLevelCarryingHealthAndBullets()
		{
			LDState state = NewGame();
			Hole hole = EnterHoleRoom( state );
			Player player = state.Player;
			player.Health = 2;
			player.Bullets = 5;
			player.Position = hole.Position;

			// The hole is not yet active, so standing on it leaves the depth at 0.
			state.Update( Tick );
			Assert.Equal( 0, state.Level.Depth );

			hole.Activated = true;
			state.Update( Tick );

			Assert.Equal( 1, state.Level.Depth );
			Assert.Equal( 1, state.DepthReached );
			// The next level brings a new Player object, but its health and bullets are carried
			// over.
			Assert.NotSame( player, state.Player );
			Assert.Equal( player.Health, state.Player.Health );
			Assert.Equal( player.Bullets, state.Player.Bullets );
		}
	}
}
