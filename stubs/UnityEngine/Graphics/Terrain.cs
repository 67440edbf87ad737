// Stand-in for UnityEngine.Terrain and TerrainData: the terrain's size and its detail (grass) layers, kept
// in memory as maps of densities, one cell per detail sample; and Cloth, which keeps the acceleration set
// on it. Nothing is drawn or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    public class TerrainData : Object
    {
        int resolution = 64;
        Vector3 terrainSize = new Vector3(64f, 20f, 64f);
        List<int[,]> detailLayers = new List<int[,]>();

        public Vector3 size { get => terrainSize; set => terrainSize = value; }

        public int detailResolution => resolution;

        public int detailWidth => resolution;

        public int detailHeight => resolution;

        int[,] Layer(int layer)
        {
            if (layer < 0) throw new ArgumentException("Invalid detail layer index " + layer);
            while (detailLayers.Count <= layer) detailLayers.Add(new int[resolution, resolution]);
            return detailLayers[layer];
        }

        /// <summary>A copy of a block of one detail layer, indexed [y, x] from (xBase, yBase).</summary>
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            var map = Layer(layer);
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > resolution || yBase + height > resolution)
                throw new ArgumentException("Trying to access out-of-bounds terrain detail data.");
            var block = new int[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    block[y, x] = map[yBase + y, xBase + x];
            return block;
        }

        /// <summary>Writes a block, indexed [y, x], into one detail layer at (xBase, yBase); cells outside the map are left out.</summary>
        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            var map = Layer(layer);
            for (int y = 0; y < details.GetLength(0); y++)
                for (int x = 0; x < details.GetLength(1); x++)
                {
                    int mx = xBase + x, my = yBase + y;
                    if (mx >= 0 && my >= 0 && mx < resolution && my < resolution) map[my, mx] = details[y, x];
                }
        }
    }

    public class Cloth : Component
    {
        public Vector3 externalAcceleration { get; set; }
    }
}
