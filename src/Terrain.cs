/*
 * Stores a rectangular grid of solid or empty unit cells and moves axis-aligned rectangles through
 * it. Cells live in a flat row-major array, and the index helpers convert between grid coordinates
 * and that array. Overlap queries turn a rectangle into the indexes of the cells it touches,
 * clamped to the grid. Collision resolution uses those queries to move a rectangle horizontally
 * and then vertically, snapping it against newly touched solid cells. Render outlines every solid
 * cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MiniLD58
{
    class Terrain
    {
        /// <summary>
        /// Reports which side of the moving rectangle struck a cell, following screen coordinates
        /// where negative Y is up.
        /// </summary>
        public enum CollisionDirection
        {
            Up,
            Down,
            Left,
            Right
        }

        public Vector2 Size { get; set; }
        /// <summary>
        /// Holds one flag per cell in row-major order, where true means solid; its length is the
        /// floored width times the floored height.
        /// </summary>
        public bool[] Cells { get; set; }

        public Terrain(Vector2 size)
        {
            this.Size = size;
            this.Cells = new bool[(int)this.Size.X*(int)this.Size.Y];
        }

        /// <summary>
        /// Returns -1 for any cell outside the grid, so callers can reject it. For example, with
        /// Size (10,5), cell (3,2) maps to 3 + 2*10 = 23.
        /// </summary>
        public int GetIndexForCell(Vector2 cell)
        {
            if (cell.X < 0 || cell.Y < 0 || cell.X >= this.Size.X || cell.Y >= this.Size.Y)
                return -1;
            return (int)cell.X + (int)cell.Y * (int)this.Size.X;
        }

        /// <summary>
        /// Reverses the row-major mapping without a range check; index 23 on a width of 10 gives
        /// (3,2).
        /// </summary>
        public Vector2 GetCellForIndex(int index)
        {
            return new Vector2(index%this.Size.X, (int)(index/this.Size.X));
        }

        public RectangleF GetBoundsForCell(int index)
        {
            return new RectangleF(this.GetCellForIndex(index), new Vector2(1, 1));
        }

        public RectangleF GetBoundsForCell(Vector2 cell)
        {
            return new RectangleF(cell, new Vector2(1, 1));
        }

        /// <summary>
        /// Writes outside the grid are silently ignored.
        /// </summary>
        public void SetCellIsOccupied(Vector2 cell, bool occupied)
        {
            int index = this.GetIndexForCell(cell);
            if (index<0 || index >= this.Cells.Length)
                return;
            this.Cells[index] = occupied;
        }

        /// <summary>
        /// Any cell outside the grid reads as empty.
        /// </summary>
        public bool GetCellIsOccupied(Vector2 cell)
        {
            int index = this.GetIndexForCell(cell);
            if (index < 0 || index >= this.Cells.Length)
                return false;
            return this.Cells[index];
        }

        public Vector2 GetUnocupiedCellInRectangle(RectangleF rectangle, Random random)
        {
            var unoccupied = this.GetIndexesOfCellsOverlappingRectangle(rectangle).Where(t => !this.Cells[t]).ToList();
            // If the rectangle covers no free grid cell, the list is empty and indexing it throws.
            return this.GetCellForIndex(unoccupied[random.Next(unoccupied.Count)]);
        }

        /// <summary>
        /// Floors the near edges and ceils the far edges, then clamps to the grid, so each index
        /// returned is valid. The upper bounds are exclusive: a rectangle from x 1.5 to 3.0 touches
        /// columns 1 and 2 only. Indexes come out column by column.
        /// </summary>
        public List<int> GetIndexesOfCellsOverlappingRectangle(RectangleF rectangle)
        {
            int left = Math.Max(0, (int)Math.Floor(rectangle.Left));
            int right = Math.Min((int)this.Size.X, (int)Math.Ceiling(rectangle.Right));
            int top = Math.Max(0, (int)Math.Floor(rectangle.Top));
            int bottom = Math.Min((int)this.Size.Y, (int)Math.Ceiling(rectangle.Bottom));
            var returnValue = new List<int>();
            for (int xIndex = left; xIndex < right; xIndex++)
            {
                for (int yIndex = top; yIndex < bottom; yIndex++)
                {
                    returnValue.Add(this.GetIndexForCell(new Vector2(xIndex, yIndex)));
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Uses the same rounding as the overlap query, so a rectangle that crosses the edge even
        /// partly counts as out, while a right edge exactly on Size.X does not.
        /// </summary>
        public bool RectangleIsOutOfBounds(RectangleF rectangle)
        {
            int left = (int)Math.Floor(rectangle.Left);
            int right = (int)Math.Ceiling(rectangle.Right);
            int top = (int)Math.Floor(rectangle.Top);
            int bottom = (int)Math.Ceiling(rectangle.Bottom);
            return left < 0 || top < 0 || right > this.Size.X || bottom > this.Size.Y;   
        }

        public List<int> GetIndexesOfOccupiedCellsOverlappingRectangle(RectangleF rectangle)
        {
            return this.GetIndexesOfCellsOverlappingRectangle(rectangle).Where(t => this.Cells[t]).ToList();
        }

        /// <summary>
        /// Runs the full resolution and discards the collision flag and directions.
        /// </summary>
        public RectangleF ResolveCollisions(RectangleF originalLocation, Vector2 scaledVelocity)
        {
            bool collided;
            ICollection<CollisionDirection> collisionDirections;
            return ResolveCollisions(originalLocation, scaledVelocity, out collided, out collisionDirections);
        }

        public RectangleF ResolveCollisions(RectangleF originalLocation, Vector2 scaledVelocity, out bool collided, out ICollection<CollisionDirection> collisionDirections)
        {
            collided = false;

            collisionDirections = new HashSet<CollisionDirection>();
            // Cells already overlapped before the move are excluded below, so a rectangle that
            // starts inside solid ground can still move out of it.
            var originalOverlappingCells = this.GetIndexesOfOccupiedCellsOverlappingRectangle(originalLocation);

            var horizontalMove = new Vector2(scaledVelocity.X, 0);
            var verticalMove = new Vector2(0, scaledVelocity.Y);
            bool movingRight = horizontalMove.X > 0;
            bool movingLeft = horizontalMove.X < 0;
            bool movingUp = verticalMove.Y < 0;
            bool movingDown = verticalMove.Y > 0;

            var newLocation = originalLocation;
            // Resolves the X step before the Y step, and the Y step starts from the corrected X
            // position. Moving each axis separately lets a rectangle slide along a wall instead of
            // stopping dead.
            if (movingLeft || movingRight)
            {
                newLocation = new RectangleF(originalLocation.Position + horizontalMove, originalLocation.Size);
                var newOverlappingCells = this.GetIndexesOfOccupiedCellsOverlappingRectangle(newLocation);
                // Each newly touched solid cell snaps the rectangle flush against that cell's near
                // face, so the last cell in the list sets the final position.
                foreach (var index in newOverlappingCells.Where(index => !originalOverlappingCells.Contains(index)).ToList())
                {
                    collided = true;
                    var cellBounds = this.GetBoundsForCell(index);
                    if (movingRight)
                    {
                        collisionDirections.Add(CollisionDirection.Right);
                        // Example: a unit box at x 2.5 moving 0.7 right spans 3.2 to 4.2; if cell
                        // column 4 is solid, the box's left edge becomes 4 - 1 = 3.
                        newLocation.Position = new Vector2(cellBounds.Left - newLocation.Size.X, newLocation.Position.Y);
                    }
                    else
                    {
                        collisionDirections.Add(CollisionDirection.Left);
                        newLocation.Position = new Vector2(cellBounds.Right, newLocation.Position.Y);
                    }
                }
            }
            if (movingUp || movingDown)
            {
                // The unchanged size is carried into the new rectangle so that only its position
                // changes.
                newLocation = new RectangleF(newLocation.Position + verticalMove, newLocation.Size);
                var newOverlappingCells = this.GetIndexesOfOccupiedCellsOverlappingRectangle(newLocation);
                foreach (var index in newOverlappingCells.Where(index => !originalOverlappingCells.Contains(index)).ToList())
                {
                    collided = true;
                    var cellBounds = this.GetBoundsForCell(index);
                    if (movingDown)
                    {
                        collisionDirections.Add(CollisionDirection.Down);
                        newLocation.Position = new Vector2(newLocation.Position.X, cellBounds.Top - newLocation.Size.Y);
                    }
                    else
                    {
                        collisionDirections.Add(CollisionDirection.Up);
                        newLocation.Position = new Vector2(newLocation.Position.X, cellBounds.Bottom);
                    }
                }
            }

            return newLocation;
        }

        /// <summary>
        /// Walks every cell and draws a one-unit outline in grid units for each solid one.
        /// </summary>
        public void Render(LDGraphics graphics)
        {
            for (int x = 0; x < this.Size.X; x++)
            {
                for (int y = 0; y < this.Size.Y; y++)
                {
                    var location = new Vector2(x, y);
                    if (!this.GetCellIsOccupied(location))
                        continue;
                    graphics.DrawRectangleOutline(location, new Vector2(1, 1));
                }
            }
        }
    }
}
