/*
 * Lets the player paint terrain grass at runtime. Holding the left mouse button clears detail
 * layers 0 and 1 around the point under the cursor, and holding the right button restores them
 * from a backup. OnEnable takes the backup once and reads both layers again as working maps;
 * EditGrass edits the working maps and writes them back whole. On quit or destroy, the backup is
 * written back to the terrain once, which undoes all painting.
 */
using UnityEngine;

public class GrassEditor : MonoBehaviour 
{
    [SerializeField] private Terrain terrain;

    public float Radius;

    public LayerMask layerMask;

    /// <summary>
    /// Copies of the layers taken before any edit. The Add action copies cells from here, so they
    /// must exist before EditGrass runs.
    /// </summary>
    protected int[,] BackupMap0;

    protected int[,] BackupMap1;

    private int[,] map0;

    private int[,] map1;

    private bool isAlreadyBackuped;

    void OnEnable()
    {
        // The backup is taken only if it is missing, so re-enabling keeps the first snapshot
        // instead of capturing edits.
        if (BackupMap0 == null || BackupMap1 == null)
        {
            CreateBackup();
        }

        map0 = terrain.terrainData.GetDetailLayer(0, 0, terrain.terrainData.detailWidth, terrain.terrainData.detailHeight, 0);
        map1 = terrain.terrainData.GetDetailLayer(0, 0, terrain.terrainData.detailWidth, terrain.terrainData.detailHeight, 1);
    }

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            // Rays reach 100000000 units and hit only the layers in layerMask.
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit p_hit, 100000000, layerMask))
            {
                Debug.Log(p_hit.point);

                EditGrass(Action.Remove, p_hit.point, Radius);
            }
        }
        if (Input.GetMouseButton(1))
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit p_hit, 100000000, layerMask))
            {
                Debug.Log(p_hit.point);

                EditGrass(Action.Add, p_hit.point, Radius);
            }
        }
    }

    public enum Action
    {
        Add,
        Remove
    }

    public void EditGrass(Action action, Vector3 position, float radius)
    {
        int terrainDetailResolution = terrain.terrainData.detailResolution;

        // One conversion factor serves both axes, so the terrain must be square; otherwise nothing
        // is changed.
        if (terrain.terrainData.size.x != terrain.terrainData.size.z)
        {
            Debug.Log("X and Y Size of terrain have to be the same (RemoveGrass.CS Line 43)");
            return;
        }
        // World-to-detail scale: a detail resolution of 1024 on a 512-unit terrain gives 2 cells
        // per unit, so a hit 10 units in from the terrain corner on x maps to cell 20. Radius is
        // applied after this scaling, so it counts detail cells, not world units.
        float conversionFactor = (float)terrainDetailResolution / terrain.terrainData.size.x;

        Vector3 vegPos = position - terrain.transform.position;
        vegPos *= conversionFactor;

        Debug.Log(vegPos);

        float[] moveBound = new float[4];
        moveBound[0] = vegPos.z + radius;
        moveBound[1] = vegPos.z - radius;  
        moveBound[2] = vegPos.x + radius;
        moveBound[3] = vegPos.x - radius;

        for (int j = 0; j < terrain.terrainData.detailHeight; j++)
        {
            for (int i = 0; i < terrain.terrainData.detailWidth; i++)
            {
                // The comparisons are strict, so cells exactly on the edge of the square are left
                // alone; the brush area is a square, not a circle.
                if (moveBound[0] > i && moveBound[1] < i && moveBound[2] > j && moveBound[3] < j)
                {
                    switch (action)
                    {
                        case Action.Add:
                            {
                                map0[i, j] = BackupMap0[i, j];
                                map1[i, j] = BackupMap1[i, j];
                                break;
                            }
                        case Action.Remove:
                            {
                                map0[i, j] = 0;
                                map1[i, j] = 0;
                                break;
                            }
                    }
                }
            }
        }
        // Both full layers are written back on every call, even for a small brush.
        terrain.terrainData.SetDetailLayer(0, 0, 0, map0);
        terrain.terrainData.SetDetailLayer(0, 0, 1, map1);
    }

    void CreateBackup()
    {
        Debug.Log("CreateBackup Done");
        BackupMap0 = terrain.terrainData.GetDetailLayer(0, 0, terrain.terrainData.detailWidth, terrain.terrainData.detailHeight, 0);
        BackupMap1 = terrain.terrainData.GetDetailLayer(0, 0, terrain.terrainData.detailWidth, terrain.terrainData.detailHeight, 1);
    }
    void LoadBackup()
    {
        // OnApplicationQuit and OnDestroy can both fire; this flag makes the restore happen only
        // once.
        if (isAlreadyBackuped)
        {
            return;
        }
        if (BackupMap0 != null && BackupMap1 != null && terrain != null)
        {
            Debug.Log("LoadBackup Done");
            terrain.terrainData.SetDetailLayer(0, 0, 0, BackupMap0);
			terrain.terrainData.SetDetailLayer(0, 0, 1, BackupMap1);

            isAlreadyBackuped = true;
        }
    }

    void OnApplicationQuit()
    {
        LoadBackup();
    }

    void OnDestroy()
    {
        LoadBackup();
    }
}
