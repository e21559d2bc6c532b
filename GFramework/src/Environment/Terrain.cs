/*
 * Builds a terrain grid from the red channel of a height texture, uploads one static vertex per
 * grid point, and renders the grid through a changing set of triangles. The set starts as two
 * triangles covering the square. Each Update reworks it through split and merge passes against the
 * current camera's view, then refills the shared index list and pushes it to the index buffer.
 * Draw renders the vertex buffer through that index buffer, shifted so the grid is centred on the
 * origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GFramework.Environment.LOD;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using GFramework.Vertices;
using GFramework.Base;
using GFramework.UI;

namespace GFramework.Environment
{
    public class Terrain
    {
       
        private Texture2D _heightTexture;
        private VertexBuffer _vertexBuffer;
        private List<TerrainTriangle> _triangleList;
        private List<int> _indexList;
        /// <summary>
        /// Wraps _indexList by reference, so UpdateIndexBuffer must refill that same list instance
        /// rather than replace it.
        /// </summary>
        private ListConnectedIndexBuffer<int> _cBuffer;
        private bool camSet = false;
        private bool shouldRecalculate = true;
        /// <summary>
        /// These four stacks are cleared and refilled on every UpdateTriangles call; the concurrent
        /// type lets the Parallel.ForEach passes push into them from several threads.
        /// </summary>
        ConcurrentStack<TerrainTriangle> splitList = new ConcurrentStack<TerrainTriangle>();
        ConcurrentStack<TerrainTriangle> mergeList = new ConcurrentStack<TerrainTriangle>();
        ConcurrentStack<TerrainTriangle> remainderList = new ConcurrentStack<TerrainTriangle>();
        ConcurrentStack<TerrainTriangle> leftOverList = new ConcurrentStack<TerrainTriangle>();
        public Terrain(Texture2D tex)
        {
            _heightTexture = tex;
            var heightData = GetHeight();
            FillBuffers(heightData);
            // Initial capacity is the integer 513 / 20 = 25.
            _triangleList = new List<TerrainTriangle>(TerrainSize / 20);
            // Two triangles with corners (512,0), (0,0), (512,512) and (0,512), (512,512), (0,0)
            // share the diagonal from (0,0) to (512,512) and together cover the whole grid.
            var triangle1 = new TerrainTriangle(null,
                new Vector2(TerrainSize - 1, 0), new Vector2(0, 0), new Vector2(TerrainSize - 1, TerrainSize - 1),
                heightData);
            var triangle2 = new TerrainTriangle(null, new Vector2(0, TerrainSize - 1),
                new Vector2(TerrainSize - 1, TerrainSize - 1), new Vector2(0, 0), heightData);

            // Each root triangle gets the other as its third neighbour; the other two slots stay
            // null.
            triangle1.SetNeighbours(null, null, triangle2);
            triangle2.SetNeighbours(null, null, triangle1);
            _triangleList.Add(triangle1);
            _triangleList.Add(triangle2);
            _indexList = new List<int>();
            foreach (TerrainTriangle triangle in _triangleList)
                triangle.AddIndices(_indexList);
            // Index buffer is created from the two root triangles' indices before any Update has
            // run.
            _cBuffer = new ListConnectedIndexBuffer<int>(_indexList,
                GameManager.Instance.Game.GraphicsDevice);
            
        }

        public int TrianglesCount
        {
            get { return _triangleList.Count; }
        }
        
    

        void Current_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            shouldRecalculate = true;
        }

        
        
        /// <summary>
        /// Grid side length in vertices; the grid has 513 * 513 = 263169 vertices.
        /// </summary>
        int TerrainSize
        {
            get
            {
                return 513;
            }
        }

        //attempts at making smooth height change
        float SmoothHeight(float rise)
        {
            // Quadratic in rise: a rise of 4 gives 0.25 * 16 = 4, and a rise of 2 gives 1.
            return 0.25f * rise * rise;
        }

        float[,] GetHeight()
        {
            // Reads every texel, but only the first 513 columns and rows are used, so the texture
            // must be at least 513 pixels in each direction or the index runs past the array.
            Color[] colors = new Color[_heightTexture.Width * _heightTexture.Height];
            float[,] height = new float[TerrainSize, TerrainSize];
            _heightTexture.GetData<Color>(colors);
            for (int x = 0; x < TerrainSize; x++)
                for (int y = 0; y < TerrainSize; y++)
                {
                    // Height is the red byte, 0 to 255, taken as a plain float.
                    height[x, y] = colors[x + y * _heightTexture.Width].R;
                   

                }
            return height;
        }

        void FillBuffers(float[,] height)
        {
            VertexPositionColor[] vertArray = new VertexPositionColor[TerrainSize * TerrainSize];

            for (int x = 0; x < TerrainSize; x++)
                for (int z = 0; z < TerrainSize; z++)
                {
                    // X and Z are scaled by HeightMapUnit while height stays unscaled.
                    Vector3 pos = new Vector3(x * Units.HeightMapUnit, height[x, z], z * Units.HeightMapUnit);
                    // Vertex index is x + z * 513, so grid point (2, 1) lands at index 515; index
                    // lists must use the same layout.
                    vertArray[x + z * TerrainSize] = new VertexPositionColor(pos, Color.White);
                }

            _vertexBuffer = new VertexBuffer(GameManager.Instance.Game.GraphicsDevice, typeof(VertexPositionColor),
                vertArray.Length, BufferUsage.WriteOnly);
            _vertexBuffer.SetData<VertexPositionColor>(vertArray);

        }

        public Matrix MiddleTranslation
        {
            get
            {
                // Moves the grid back by half its extent on X and Z so its centre sits at the
                // origin.
                return Matrix.CreateTranslation(-TerrainSize * Units.HeightMapUnit / 2.0f, 0.0f, -TerrainSize * Units.HeightMapUnit / 2.0f);
            }
        }

        void UpdateTriangles(ICamera camera)
        {

            // Subscribes only once, to whichever camera is current on the first call.
            if (!camSet)
            {
                GameManager.Instance.CameraManager.Current.PositionChanged += new EventHandler<PositionChangedEventArgs>(Current_PositionChanged);
                camSet = true;
            }
            splitList.Clear();
            mergeList.Clear();
            remainderList.Clear();
            leftOverList.Clear();
            var newTriangles = new List<TerrainTriangle>();
            // The frustum is built from world, view and projection together, so it is expressed in
            // the terrain's own grid coordinates.
            var wvp = MiddleTranslation * camera.View * camera.Projection;
           
            var frustum = new BoundingFrustum(wvp);
            // First pass sorts every triangle into split or remainder stacks in parallel; the
            // following Process steps run one at a time because they add to newTriangles, a plain
            // List.
            Parallel.ForEach (_triangleList, (triangle) => { triangle.FillSplitList(splitList, remainderList , wvp, frustum); });
            foreach(TerrainTriangle tri in splitList)
                tri.ProcessSplitList(newTriangles);
            // Merging runs after all splits so it works on remainders left by the split pass, and
            // leftovers are added last.
            Parallel.ForEach(remainderList, (triangle) => { triangle.CreateMergeList(mergeList, leftOverList, wvp, frustum); });
            foreach (TerrainTriangle tri in mergeList)
                tri.ProcessMergeList(newTriangles, wvp, frustum);
            foreach (TerrainTriangle tri in leftOverList)
                tri.ProcessRemainders(newTriangles); 
            // An empty result keeps the previous triangle set rather than clearing the terrain.
            if (newTriangles.Count > 0)
            {
                _triangleList = newTriangles;
                _triangleList.TrimExcess();
                UserInterface.UI.TrianglesCount = TrianglesCount;
            }

        }

        void UpdateIndexBuffer()
        {
            // Clearing and refilling in place keeps _cBuffer's reference to this same list valid.
            _indexList.Clear();
            if (_triangleList.Count > 0)
            {
                
                foreach(TerrainTriangle t in _triangleList)
                    t.AddIndices(_indexList);
                // Runs only when there are triangles, so an empty set leaves the previous GPU
                // indices in place.
                _cBuffer.UpdateBuffer();
            }
        }

        public void Draw(GameTime gameTime, ICamera camera)
        {

            if (_triangleList.Count > 0)
            {
                GraphicsDevice device = GameManager.Instance.Game.GraphicsDevice;
                // A new BasicEffect is created on every Draw with the camera's view and projection
                // and the centring translation as world.
                BasicEffect effect = new BasicEffect(device);
                effect.View = camera.View;
                effect.World = MiddleTranslation;
                effect.Projection = camera.Projection;
                device.Indices = _cBuffer.Buffer;
                device.SetVertexBuffer(_vertexBuffer);


                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // Draws one triangle-list primitive per entry of _triangleList over the whole
                    // 513 * 513 vertex range.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, TerrainSize * TerrainSize, 0, _triangleList.Count);
                }
                // Index buffer is unbound after drawing.
                device.Indices = null;
            }
        }

        public void Update(GameTime gameTime)
        {
            UpdateTriangles(GameManager.Instance.CameraManager.Current);
            // UpdateTriangles runs before the index rebuild so the buffer reflects this frame's
            // triangles.
            shouldRecalculate = false;
            UpdateIndexBuffer();
        }




    }
}
