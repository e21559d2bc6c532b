using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GFramework.Environment.LOD
{
    /// <summary>
    /// Right-angled triangle of the height grid, a node of a binary triangle tree. Points are grid
    /// coordinates (X is x, Y is z): the apex holds the right angle, left and right end the
    /// hypotenuse. A triangle splits at its hypotenuse's midpoint together with its base partner,
    /// so that no edge ever has a vertex on one side only.
    /// </summary>
    public class TerrainTriangle
    {
        #region "Fields"

        /// <summary>
        /// Longest edge on screen, in normalized device coordinates (the screen is 2 wide), above
        /// which a triangle in view is split.
        /// </summary>
        private const float SplitThreshold = 0.08f;

        /// <summary>
        /// Heights are read from a colour channel, 0 to 255; the bounding box spans them all, so a
        /// peak inside a coarse triangle is not culled.
        /// </summary>
        private const float MaxHeight = 255f;

        private readonly TerrainTriangle _parent;
        private readonly Vector2 _apex;
        private readonly Vector2 _left;
        private readonly Vector2 _right;
        private readonly float[,] _heightData;
        private readonly Vector3[] _positions;
        private readonly BoundingBox _bounds;

        /// <summary>
        /// Children: the left one borders the edge apex-left, the right one the edge apex-right.
        /// Both are null on a leaf.
        /// </summary>
        private TerrainTriangle _leftChild;
        private TerrainTriangle _rightChild;

        /// <summary>
        /// Neighbours across the edges apex-left, apex-right and left-right (the hypotenuse). They
        /// are kept right on leaves only.
        /// </summary>
        private TerrainTriangle _leftNeighbour;
        private TerrainTriangle _rightNeighbour;
        private TerrainTriangle _baseNeighbour;

        /// <summary>
        /// The list of the pass that this triangle was last added to.
        /// </summary>
        private List<TerrainTriangle> _addedTo;

        #endregion

        #region "Constructors"

        public TerrainTriangle(TerrainTriangle parent, Vector2 apex, Vector2 left, Vector2 right, float[,] heightData)
        {
            _parent = parent;
            _apex = apex;
            _left = left;
            _right = right;
            _heightData = heightData;
            _positions = new Vector3[] { GridPosition(apex), GridPosition(left), GridPosition(right) };

            _bounds = BoundingBox.CreateFromPoints(_positions);
            _bounds.Min.Y = 0;
            _bounds.Max.Y = MaxHeight;
        }

        #endregion

        #region "Public methods"

        /// <summary>
        /// Sets the neighbours across the edges apex-left, apex-right and the hypotenuse.
        /// </summary>
        public void SetNeighbours(TerrainTriangle leftNeighbour, TerrainTriangle rightNeighbour, TerrainTriangle baseNeighbour)
        {
            _leftNeighbour = leftNeighbour;
            _rightNeighbour = rightNeighbour;
            _baseNeighbour = baseNeighbour;
        }

        /// <summary>
        /// Appends the three vertex indices, clockwise as seen from above (the points are given
        /// counter-clockwise), so the face is kept by counter-clockwise culling.
        /// </summary>
        public void AddIndices(List<int> indices)
        {
            indices.Add(GridIndex(_apex));
            indices.Add(GridIndex(_right));
            indices.Add(GridIndex(_left));
        }

        /// <summary>
        /// Pushes this triangle on splitList when it should split, else on remainderList. Writes
        /// no shared state, so it runs in parallel.
        /// </summary>
        public void FillSplitList(ConcurrentStack<TerrainTriangle> splitList, ConcurrentStack<TerrainTriangle> remainderList, Matrix wvp, BoundingFrustum frustum)
        {
            if (ShouldSplit(wvp, frustum))
                splitList.Push(this);
            else
                remainderList.Push(this);
        }

        /// <summary>
        /// Splits this triangle with its base partner and adds the new leaves; a triangle that
        /// can't split in this pass adds itself. One split earlier in this pass, as a neighbour,
        /// has had its children added already.
        /// </summary>
        public void ProcessSplitList(List<TerrainTriangle> newTriangles)
        {
            if (IsLeaf && !Split(newTriangles))
                AddTo(newTriangles);
        }

        /// <summary>
        /// Pushes this triangle on mergeList when its diamond (parent and the parent's partner)
        /// may merge back, else on leftOverList. Writes no shared state, so it runs in parallel.
        /// </summary>
        public void CreateMergeList(ConcurrentStack<TerrainTriangle> mergeList, ConcurrentStack<TerrainTriangle> leftOverList, Matrix wvp, BoundingFrustum frustum)
        {
            if (IsLeaf && _parent != null && _parent.CanMerge(wvp, frustum))
                mergeList.Push(this);
            else
                leftOverList.Push(this);
        }

        /// <summary>
        /// Merges the diamond back and adds its two parents. Does nothing when a sibling merged it
        /// already, and adds this triangle instead when a child of the diamond was added in this
        /// pass.
        /// </summary>
        public void ProcessMergeList(List<TerrainTriangle> newTriangles, Matrix wvp, BoundingFrustum frustum)
        {
            if (!IsLeaf)
                return;

            TerrainTriangle partner = _parent._baseNeighbour;
            if (_parent.CanMerge(wvp, frustum) && !_parent.HasChildIn(newTriangles) &&
                (partner == null || !partner.HasChildIn(newTriangles)))
            {
                _parent.MergeChildren(newTriangles);
                if (partner != null)
                    partner.MergeChildren(newTriangles);
            }
            else
                AddTo(newTriangles);
        }

        /// <summary>
        /// Adds this triangle when it is still a leaf and not added yet.
        /// </summary>
        public void ProcessRemainders(List<TerrainTriangle> newTriangles)
        {
            if (IsLeaf)
                AddTo(newTriangles);
        }

        #endregion

        #region "Split and merge"

        /// <summary>
        /// A leaf of the current mesh: no children, and not merged away from its parent.
        /// </summary>
        private bool IsLeaf
        {
            get { return _leftChild == null && (_parent == null || _parent._leftChild == this || _parent._rightChild == this); }
        }

        private bool ShouldSplit(Matrix wvp, BoundingFrustum frustum)
        {
            Vector2 middle = (_left + _right) / 2;
            if (middle.X != (float)Math.Floor(middle.X) || middle.Y != (float)Math.Floor(middle.Y))
                return false;

            return frustum.Intersects(_bounds) && ScreenSize(wvp) > SplitThreshold;
        }

        /// <summary>
        /// The longest edge once projected; a corner behind the camera makes it count as over any
        /// threshold.
        /// </summary>
        private float ScreenSize(Matrix wvp)
        {
            Vector2 a, b, c;
            if (!Project(_positions[0], wvp, out a) || !Project(_positions[1], wvp, out b) || !Project(_positions[2], wvp, out c))
                return float.MaxValue;

            return Math.Max(Vector2.Distance(a, b), Math.Max(Vector2.Distance(b, c), Vector2.Distance(c, a)));
        }

        private static bool Project(Vector3 position, Matrix wvp, out Vector2 screen)
        {
            Vector4 clip = Vector4.Transform(position, wvp);
            screen = new Vector2(clip.X / clip.W, clip.Y / clip.W);
            return clip.W > 0;
        }

        /// <summary>
        /// Splits this leaf and its partner across the hypotenuse. A coarser base neighbour is
        /// split first, recursively, so that one of its children becomes the partner. Fails when a
        /// triangle it needs was added in this pass already.
        /// </summary>
        private bool Split(List<TerrainTriangle> newTriangles)
        {
            if (!IsLeaf || _addedTo == newTriangles)
                return false;

            if (_baseNeighbour != null && _baseNeighbour._baseNeighbour != this && !_baseNeighbour.Split(newTriangles))
                return false;

            TerrainTriangle partner = _baseNeighbour;
            if (partner != null && partner._addedTo == newTriangles)
                return false;

            CreateChildren();
            if (partner != null)
            {
                partner.CreateChildren();
                partner.LinkChildren(this, newTriangles);
            }
            LinkChildren(partner, newTriangles);
            return true;
        }

        private void CreateChildren()
        {
            Vector2 middle = (_left + _right) / 2;
            _leftChild = new TerrainTriangle(this, middle, _apex, _left, _heightData);
            _rightChild = new TerrainTriangle(this, middle, _right, _apex, _heightData);
        }

        /// <summary>
        /// Links the new children to each other, to the partner's children and to this
        /// triangle's outer neighbours, which then point at the children, and adds them.
        /// </summary>
        private void LinkChildren(TerrainTriangle partner, List<TerrainTriangle> newTriangles)
        {
            _leftChild.SetNeighbours(_rightChild, partner == null ? null : partner._rightChild, _leftNeighbour);
            _rightChild.SetNeighbours(partner == null ? null : partner._leftChild, _leftChild, _rightNeighbour);

            if (_leftNeighbour != null)
                _leftNeighbour.ReplaceNeighbour(this, _leftChild);
            if (_rightNeighbour != null)
                _rightNeighbour.ReplaceNeighbour(this, _rightChild);

            _addedTo = null;
            _leftChild.AddTo(newTriangles);
            _rightChild.AddTo(newTriangles);
        }

        /// <summary>
        /// A split diamond may merge when neither half should split and all four children are
        /// leaves.
        /// </summary>
        private bool CanMerge(Matrix wvp, BoundingFrustum frustum)
        {
            TerrainTriangle partner = _baseNeighbour;
            return HasLeafChildren && !ShouldSplit(wvp, frustum) &&
                (partner == null || (partner.HasLeafChildren && !partner.ShouldSplit(wvp, frustum)));
        }

        private bool HasLeafChildren
        {
            get { return _leftChild != null && _leftChild._leftChild == null && _rightChild._leftChild == null; }
        }

        private bool HasChildIn(List<TerrainTriangle> newTriangles)
        {
            return _leftChild._addedTo == newTriangles || _rightChild._addedTo == newTriangles;
        }

        /// <summary>
        /// Makes this triangle a leaf again: the neighbours across its legs are taken from its
        /// children and point back at it.
        /// </summary>
        private void MergeChildren(List<TerrainTriangle> newTriangles)
        {
            _leftNeighbour = _leftChild._baseNeighbour;
            _rightNeighbour = _rightChild._baseNeighbour;

            if (_leftNeighbour != null)
                _leftNeighbour.ReplaceNeighbour(_leftChild, this);
            if (_rightNeighbour != null)
                _rightNeighbour.ReplaceNeighbour(_rightChild, this);

            _leftChild = null;
            _rightChild = null;
            AddTo(newTriangles);
        }

        private void ReplaceNeighbour(TerrainTriangle oldNeighbour, TerrainTriangle newNeighbour)
        {
            if (_leftNeighbour == oldNeighbour)
                _leftNeighbour = newNeighbour;
            else if (_rightNeighbour == oldNeighbour)
                _rightNeighbour = newNeighbour;
            else if (_baseNeighbour == oldNeighbour)
                _baseNeighbour = newNeighbour;
        }

        /// <summary>
        /// Adds this triangle to the pass's list once.
        /// </summary>
        private void AddTo(List<TerrainTriangle> newTriangles)
        {
            if (_addedTo == newTriangles)
                return;

            newTriangles.Add(this);
            _addedTo = newTriangles;
        }

        #endregion

        #region "Grid"

        /// <summary>
        /// Vertex index x + z * 513, as Terrain lays the grid out.
        /// </summary>
        private int GridIndex(Vector2 point)
        {
            return (int)point.X + (int)point.Y * _heightData.GetLength(0);
        }

        private Vector3 GridPosition(Vector2 point)
        {
            return new Vector3(point.X * Units.HeightMapUnit, _heightData[(int)point.X, (int)point.Y], point.Y * Units.HeightMapUnit);
        }

        #endregion
    }
}
