/*
 * Checks Terrain's collision resolution, its out-of-bounds test and its random free-cell pick, and
 * the rule that RectangleF boxes sharing only an edge do not intersect.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Xunit;

namespace MiniLD58.Tests
{
	public class TerrainTests
	{
		[Fact]
		public void ResolveCollisionsStopsFlushAtTheCellMovedIntoSettlingXBeforeY()
		{
			Terrain terrain = new Terrain( new Vector2( 10, 10 ) );
			terrain.SetCellIsOccupied( new Vector2( 5, 5 ), true );

			// Moved on X first, the box passes above the cell, then stops on top of it; settled on
			// Y first it would stop against the cell's left side instead.
			RectangleF moved = terrain.ResolveCollisions( new RectangleF( 4, 3.5f, 1, 1 ), new Vector2( 1, 1 ), out bool collided, out var directions );

			// Moved on X, the box covers x 5 to 6 and y 3.5 to 4.5, clear of the cell's top at 5.
			// Moved on Y to 4.5, its bottom at 5.5 would overlap the cell, so it is pushed back to
			// 4.
			Assert.Equal( new Vector2( 5, 4 ), moved.Position );
			Assert.True( collided );
			Assert.Equal( new[] { Terrain.CollisionDirection.Down }, directions );
		}

		/// <summary>
		/// With a 32-cell terrain, a 1 by 1 box at 31 ends exactly at 32 and stays in bounds. At
		/// 31.5 it ends at 32.5 and is past the edge.
		/// </summary>
		[Theory]
		[InlineData( 0, 0, false )]
		[InlineData( 31, 31, false )]
		[InlineData( 31.5f, 0, true )]
		[InlineData( -0.5f, 0, true )]
		[InlineData( 0, 31.5f, true )]
		[InlineData( 0, -0.5f, true )]
		public void RectangleIsOutOfBoundsOnlyPastAnEdge( float x, float y, bool outOfBounds )
		{
			Terrain terrain = new Terrain( new Vector2( 32, 32 ) );

			Assert.Equal( outOfBounds, terrain.RectangleIsOutOfBounds( new RectangleF( x, y, 1, 1 ) ) );
		}

		[Fact]
		public void GetUnocupiedCellInRectangleNeverReturnsASolidCell()
		{
			Terrain terrain = new Terrain( new Vector2( 4, 4 ) );
			for ( int i = 0; i < terrain.Cells.Length; i++ )
			{
				terrain.Cells[i] = true;
			}
			terrain.SetCellIsOccupied( new Vector2( 2, 1 ), false );
			Random random = new Random( 1 );

			// Only one cell is free, so every one of the 50 seeded picks must be that cell.
			Assert.All( Enumerable.Range( 0, 50 ), i => Assert.Equal( new Vector2( 2, 1 ), terrain.GetUnocupiedCellInRectangle( new RectangleF( 0, 0, 4, 4 ), random ) ) );
		}

		[Fact]
		public void RectanglesThatOnlyTouchDoNotIntersect()
		{
			RectangleF box = new RectangleF( 0, 0, 1, 1 );

			// The boxes share the edge at x = 1 but no area.
			Assert.False( box.Intersects( new RectangleF( 1, 0, 1, 1 ) ) );
			Assert.False( box.Intersects( new RectangleF( 0, 1, 1, 1 ) ) );
			Assert.True( box.Intersects( new RectangleF( 0.5f, 0.5f, 1, 1 ) ) );
		}
	}
}
