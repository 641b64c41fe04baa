/*
 * Runs an endless upward-scrolling course built from pooled tile prefabs, and tracks the score
 * that unlocks further tiles. Tiles are prespawned and parked under the non-active holder, then
 * taken from that pool, stacked on top of the highest tile and parked again once they scroll below
 * the camera, so about the target count stays live. Tile choice weights the last eligible list
 * entries by a probability table, leaves out the tile on top and its mirror, and may flip to a
 * mirrored variant. Game-manager events play the camera animation, the game-over fade and a
 * restart that clears and rebuilds the course. Unlock progress and flags live in PlayerPrefs
 * through the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TilesManager : TilesUnlocker
{
    public int m_prespawnNumber = 2;
    public int m_tilesSpawnedTarget = 4;

    public float m_speed = 0.2f;
    public float m_cameraVelocity = 1f;

    public Transform m_activeTileHolder, m_nonActiveTileHolder;

    public Camera m_cameraGameplay;
    public E_TileId[] m_openingTilesId;
    public float[] m_lastestTilesProb;
    public List<E_TileId> m_gameplayTilesId;

    public Tile[] m_customMirroredTiles;

    /// <summary>
    /// Pool of every tile ever instantiated; a tile is free for reuse while its parent is the
    /// non-active holder.
    /// </summary>
    List<Tile> m_spawnedTiles = new List<Tile>();
    Tile m_topTile, m_bottomTile;
    /// <summary>
    /// Count of live tiles: raised on each spawn, lowered when the bottom tile leaves the screen,
    /// and compared with m_tilesSpawnedTarget.
    /// </summary>
    int m_tilesSpawnedNow;
    // One generator for every roll: time-seeded ones made in the same frame repeat the same value.
    static System.Random m_random = new System.Random();

    InputManager m_inputManager;

    /// <summary>
    /// Current scroll speed in world units per second, ramped between 0 and m_speed in LateUpdate.
    /// </summary>
    [HideInInspector] public float m_actSpeed;
    /// <summary>
    /// Time of the last bottom-tile removal; a new random tile waits 0.2 seconds after it.
    /// </summary>
    float m_timeLastDeactivate;

    /// <summary>
    /// The scroll translates this parent rather than the camera itself.
    /// </summary>
    Transform m_cameraGameplayParent;

    public SceneFader m_sceneFader;

    #region Unity&GameManager stuff

    /// <summary>
    /// Base Awake runs first, so map ids and debug unlocks are set before InitVariables reads which
    /// tiles are unlocked.
    /// </summary>
    public void Awake()
    {
        base.Awake();
        m_cameraGameplayParent = m_cameraGameplay.transform.parent;
        InitVariables();
        m_inputManager = GameObject.FindGameObjectWithTag("Managers").GetComponent<InputManager>();

        // Collects every base prefab plus, when the enum has a name with the _mirror suffix, the
        // matching prefab from m_customMirroredTiles; First throws if such a name exists without a
        // prefab there.
        var allTilesWithMirrored = new List<Tile>();

        foreach (var t in m_allTiles)
        {
            allTilesWithMirrored.Add(t.m_tile);

            // If there is a hor mirrored tile to same id add to coll:
            var mirrorIdName = Enum.GetName(typeof(E_TileId), t.m_tile.m_id) + "_mirror";

            var hasMirrored = Enum.GetNames(typeof(E_TileId)).Contains(mirrorIdName);

            if (hasMirrored)
            {
                allTilesWithMirrored.Add(m_customMirroredTiles.First(v => v.m_id == (E_TileId)Enum.Parse(typeof(E_TileId), mirrorIdName)));
            }
        }

        // Keeps prefabs whose id, or whose id's mirror, is in the gameplay list; e.g. if id A is
        // unlocked and the enum also has A_mirror, both the A and A_mirror prefabs pass and each
        // gets m_prespawnNumber parked copies.
        var newTiles = allTilesWithMirrored.Where(tile => m_gameplayTilesId.Any(id =>
        {
            var mirrorIdStr = Enum.GetName(typeof(E_TileId), id) + "_mirror";

            // Placeholder only; it is compared only when a mirror name exists.
            var mirrorId = E_TileId.Segment0;
            bool isContMirror = Enum.GetNames(typeof(E_TileId)).Contains(mirrorIdStr);

            if (isContMirror)
            {
                mirrorId = (E_TileId)Enum.Parse(typeof(E_TileId), mirrorIdStr);
            }

            return id == tile.m_id || (isContMirror && mirrorId == tile.m_id);
        })).ToList();


        // Spawn custom tiles!:
        newTiles.ForEach(t =>
        {
            for (var i = 0; i < m_prespawnNumber; ++i)
            {
                Deactivate(CreateTile(GetTilePrefab(t.m_id)), true);
            }
        });

        SpawnInitialPatch();
    }

    /// <summary>
    /// Looks in the main tile list first and falls back to the mirrored list, where First throws if
    /// the id is in neither.
    /// </summary>
    private Tile GetTilePrefab(E_TileId id)
    {
        var tileMap = m_allTiles.FirstOrDefault(v => v.m_tile.m_id == id);
        return tileMap == null ? m_customMirroredTiles.First(v => v.m_id == id) : tileMap.m_tile;
    }

    public void OnEnable()
    {
        GameManager.OnGameRestart += OnRestart;
        GameManager.OnGameOver += OnGameOver;
        GameManager.OnHasLost += OnHasLost;
    }

    public void OnDisable()
    {
        GameManager.OnGameRestart -= OnRestart;
        GameManager.OnGameOver -= OnGameOver;
        GameManager.OnHasLost -= OnHasLost;
    }


    void Start()
    {
        SingletonPerScene<CharacterDot>.Instance.Spawn();
    }

    /// <summary>
    /// Logs an error for any id pooled more than twice, or more than six times when the debug
    /// object has a segment to test; it needs an object named DEBUG in the scene.
    /// </summary>
    void DebugCode()
    {
        var limit = 2;
        if (GameObject.Find("DEBUG").GetComponent<DebugMode>().m_segmentToTest != null)
        {
            limit = 6;
        }

        m_spawnedTiles.ForEach(spawnedTile =>
        {
            if (m_spawnedTiles.Count(v => v.m_id == spawnedTile.m_id) > limit)
            {
                Debug.LogError(spawnedTile.m_id + " is spawned " + m_spawnedTiles.Count(v => v.m_id == spawnedTile.m_id) + " times");
            }
        });
    }

    void LateUpdate()
    {
        if (SingletonPerScene<CharacterDot>.Instance.Moving)
        {
            if (m_tilesSpawnedNow < m_tilesSpawnedTarget)
            {
                // Refills one tile per frame, but only once 0.2 seconds have passed since the last
                // removal.
                if (m_timeLastDeactivate + 0.2f < Time.time)
                {
                    SpawnRandomTile();
                    m_tilesSpawnedNow++;
                }
            }

            // World y of the screen's bottom edge at a depth of 10 units in front of the camera.
            float camBottom = m_cameraGameplay.ViewportToWorldPoint(new Vector3(0, 0, 10)).y;

            if (m_bottomTile)
            {
                // A tile is dropped once the top of its bounds, in world space, is below the
                // screen.
                if ((m_bottomTile.transform.TransformPoint(m_bottomTile.m_bounds.max)).y < camBottom)
                {
                    m_tilesSpawnedNow--;
                    Deactivate(m_bottomTile, false);
                    m_timeLastDeactivate = Time.time;
                }
            }

            // Tell the stats how far the camera has traveled
            SingletonPerScene<StatsManager>.Instance.CameraMoved(camBottom);

            // Move the game world!
            m_actSpeed += m_speed * Time.deltaTime * m_cameraVelocity;
            // Speed grows by m_speed times m_cameraVelocity per second and is capped at m_speed;
            // with 0.2 and 1 it reaches full speed after one second.
            m_actSpeed = Mathf.Min(m_speed, m_actSpeed);
            m_cameraGameplayParent.Translate(Vector3.up * m_actSpeed * Time.deltaTime);
        }
        else if (SingletonPerScene<GameManager>.Instance.GameState != E_GameState.GameOver)
        {
            // When the character stops, speed falls twice as fast as it rose, reaching 0 from 0.2
            // in half a second with the defaults.
            m_actSpeed -= m_speed * Time.deltaTime * 2f * m_cameraVelocity;
            m_actSpeed = Mathf.Max(0f, m_actSpeed);
            m_cameraGameplayParent.Translate(Vector3.up * m_actSpeed * Time.deltaTime);


            float camY = m_cameraGameplay.WorldToViewportPoint(SingletonPerScene<CharacterDot>.Instance.transform.position).y;

            // If the character sits below the input manager's lower border, the step just taken is
            // reversed, so the camera holds still.
            if (camY < m_inputManager.m_lowerMoveVPBorder.y)
            {
                m_cameraGameplayParent.Translate(-Vector3.up * m_actSpeed * Time.deltaTime);
            }
        }
    }

    void OnHasLost()
    {
        // Plays the default clip on the gameplay camera's Animation component.
        m_cameraGameplay.GetComponent<Animation>().Play();
    }

    void OnGameOver()
    {
        m_sceneFader.PlayGameOverSequence(m_activeTileHolder);
    }

    void OnRestart()
    {
        // Stops the loss animation before the course is rebuilt.
        m_cameraGameplay.GetComponent<Animation>().Stop();
        StartCoroutine(RestartCor());
    }

    IEnumerator RestartCor()
    {
        //Destroy tiles:
        m_cameraGameplay.cullingMask = 0;

        // With the culling mask at 0, the camera draws nothing while the course is torn down and
        // rebuilt.
        m_sceneFader.RestartShadersAndAlpha(m_activeTileHolder);

        // Deactivate tiles, then wait a few physics steps
        while (m_bottomTile)
        {
            // Each call detaches the bottom tile from the active holder and recomputes
            // m_bottomTile from what remains, so the loop ends once the holder is empty.
            Deactivate(m_bottomTile, false);
        }

        // Lets the deactivation coroutines started above advance several physics steps before new
        // tiles are placed.
        for (var i = 0; i < 4; ++i)
        {
            yield return new WaitForFixedUpdate();
        }


        // Snapshot of the ids before InitVariables recomputes them, so the prespawn below covers
        // only ids unlocked since the last game.
        var cachedTilesId = m_gameplayTilesId.ToList();
        InitVariables();

        var allTilesWithMirrored = new List<Tile>();

        foreach (var t in m_allTiles)
        {
            allTilesWithMirrored.Add(t.m_tile);

            // If there is a hor mirrored tile to same id add to coll:
            var mirrorIdName = Enum.GetName(typeof(E_TileId), t.m_tile.m_id) + "_mirror";

            var hasMirrored = Enum.GetNames(typeof(E_TileId)).Contains(mirrorIdName);

            if (hasMirrored)
            {
                allTilesWithMirrored.Add(m_customMirroredTiles.First(v => v.m_id == (E_TileId)Enum.Parse(typeof(E_TileId), mirrorIdName)));
            }
        }


        var newTiles = allTilesWithMirrored.Where(tile => m_gameplayTilesId.Any(id =>
        {
            var mirrorIdStr = Enum.GetName(typeof(E_TileId), id) + "_mirror";

            var mirrorId = E_TileId.Segment0;
            bool isContMirror = Enum.GetNames(typeof(E_TileId)).Contains(mirrorIdStr);

            if (isContMirror)
            {
                mirrorId = (E_TileId)Enum.Parse(typeof(E_TileId), mirrorIdStr);
            }

            // An id passes only if neither it nor its mirror was in the snapshot.
            return (id == tile.m_id || (isContMirror && mirrorId == tile.m_id)) && !cachedTilesId.Any(v => v == id) && !(isContMirror && cachedTilesId.Any(v => v == mirrorId));
        })).ToArray();


        // Spawn custom tiles!:
        newTiles.ToList().ForEach(t =>
        {
            for (var i = 0; i < m_prespawnNumber; ++i)
            {
                Deactivate(CreateTile(GetTilePrefab(t.m_id)), true);
            }

            Debug.Log("Tile prespawn " + t.m_id + "  time=" + Time.time);
        });


        SpawnInitialPatch();
        yield return new WaitForFixedUpdate();


        yield return 0;
        m_cameraGameplay.cullingMask = LayerMask.NameToLayer("Everything");

        SingletonPerScene<CharacterDot>.Instance.Spawn();
        m_sceneFader.PlayRestartSequence(m_activeTileHolder);

        // Notify that the game has began
        m_bottomTile.BroadcastMessage("OnRestart");
    }

    #endregion

    /// <summary>
    /// Builds the starting stack: opening tiles in order from the screen bottom, then random tiles
    /// until the target count.
    /// </summary>
    void SpawnInitialPatch()
    {
        m_bottomTile = null;
        foreach (var ti in m_openingTilesId)
        {
            SpawnTile(ti);

            // The first opening tile is the lowest one and becomes the bottom tile.
            if (!m_bottomTile)
            {
                m_bottomTile = m_topTile;
            }

            m_tilesSpawnedNow++;
        }

        while (m_tilesSpawnedNow < m_tilesSpawnedTarget)
        {
            SpawnRandomTile();

            // The tile spawned while exactly one is counted gets a SegmentStartup component; with
            // one opening tile that is the first random tile.
            if (m_tilesSpawnedNow == 1)
            {
                m_topTile.gameObject.AddComponent<SegmentStartup>();
            }

            m_tilesSpawnedNow++;
        }

        // Opening tile animation
        m_bottomTile.gameObject.GetComponentInChildren<Animation>().Play();
    }

    /// <summary>
    /// Resets the spawn count and both ends of the stack and reloads the unlocked ids;
    /// SpawnInitialPatch fills up to the target from this zero count.
    /// </summary>
    void InitVariables()
    {
        m_tilesSpawnedNow = 0;
        m_topTile = m_bottomTile = null;

        m_gameplayTilesId = GetTilesIdForGame();
    }

    /// <summary>
    /// The component coroutine runs up to its first yield at once, so the tile is active and
    /// visible before it is reparented to the active holder.
    /// </summary>
    void Activate(Tile tile)
    {
        StartCoroutine(SetComponentsState(tile, true));
        tile.transform.parent = m_activeTileHolder;
    }

    /// <summary>
    /// New tiles are disabled and parked at once; live tiles are detached and parked later by
    /// DeactivateTile. Either way the bottom tile is then recomputed as the active holder's child
    /// with the lowest body y, or null when none is left.
    /// </summary>
    void Deactivate(Tile tile, bool isNew)
    {
        if (isNew)
        {
            StartCoroutine(SetComponentsState(tile, false));
            tile.transform.parent = m_nonActiveTileHolder;
        }
        else
        {
            tile.transform.parent = null;
            StartCoroutine(DeactivateTile(tile));
        }

        float y = float.PositiveInfinity;
        Transform lowest = null;
        foreach (Transform t in m_activeTileHolder)
        {
            if (y > t.GetComponent<Rigidbody2D>().position.y)
            {
                y = t.GetComponent<Rigidbody2D>().position.y;
                lowest = t;
            }
        }

        if (lowest)
        {
            m_bottomTile = lowest.GetComponent<Tile>();
        }
        else
        {
            m_bottomTile = null;
        }
    }

    /// <summary>
    /// Hides the tile, moves each body to x=20 one physics step at a time, waits two more steps,
    /// then parks and disables it; until then it sits in neither holder, so it is neither reused
    /// nor taken as the bottom tile.
    /// </summary>
    IEnumerator DeactivateTile(Tile tile)
    {
        // Rendering is turned off
        foreach (var r in tile.transform.GetComponentsInChildren<Renderer>() ?? new Renderer[0])
        {
            r.enabled = false;
        }

        yield return new WaitForFixedUpdate();

        // The physics bodies are moved far outside the camera.
        foreach (var r in tile.GetComponentsInChildren<Rigidbody2D>())
        {
            // The same off-screen spot where CreateTile instantiates.
            r.position = Vector2.right * 20f;

            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        // Since all rendering was turned of, and we're far away.
        // Changes in the transform parent, doesn't do any noticeble flit for the player
        tile.transform.parent = m_nonActiveTileHolder;

        StartCoroutine(SetComponentsState(tile, false));
    }

    /// <summary>
    /// Bodies are set to never sleep and woken, or to start asleep and put to sleep, before the
    /// object is toggled; renderers are re-enabled on activation because DeactivateTile turned them
    /// off.
    /// </summary>
    IEnumerator SetComponentsState(Tile tile, bool _enabled)
    {
        Rigidbody2D[] rigidbodies = tile.transform.GetComponentsInChildren<Rigidbody2D>();

        foreach (var rb in rigidbodies)
        {
            if (_enabled)
            {
                rb.sleepMode = RigidbodySleepMode2D.NeverSleep;
                rb.WakeUp();
            }
            else
            {
                rb.sleepMode = RigidbodySleepMode2D.StartAsleep;
                rb.Sleep();
            }
        }

        tile.gameObject.SetActive(_enabled);

        if (_enabled)
        {
            // Turn on rendering after activation.
            foreach (var r in tile.transform.GetComponentsInChildren<Renderer>() ?? new Renderer[0])
            {
                r.enabled = true;
            }
        }

        yield return 0;
    }

    void SpawnRandomTile()
    {
        // Roll in [0, 1) that picks the tile.
        float r = Convert.ToSingle(m_random.NextDouble());
        E_TileId id;

        var defList = new List<TileMap>();
        var restList = new List<TileMap>();

        float probSum = 0f;
        int counter = 0;
        // Walks the list from its end, so the table's weights go to the last eligible entries:
        // with weights {0.5, 0.3}, the last two unlocked tiles get 0.5 and 0.3 and any earlier
        // ones go to the rest list.
        for (int i = m_allTiles.Length - 1; i >= 0; i--)
        {
            // This is a statement to check if we do not spawn the same regular and a mirror tile one after eachother
            var lastSpawnedId = (E_TileId)Enum.Parse(typeof(E_TileId), Enum.GetName(typeof(E_TileId), m_topTile.m_id).Replace("_mirror", String.Empty));
            var thisSpawnedId = (E_TileId)Enum.Parse(typeof(E_TileId), Enum.GetName(typeof(E_TileId), m_allTiles[i].m_tile.m_id).Replace("_mirror", String.Empty));

            if (m_topTile == null || lastSpawnedId != thisSpawnedId)
            {
                if (m_gameplayTilesId.Any(v => v == m_allTiles[i].m_tile.m_id))
                {
                    if (counter < m_lastestTilesProb.Length)
                    {
                        defList.Add(m_allTiles[i]);
                        probSum += m_lastestTilesProb[counter++];
                    }
                    else
                    {
                        restList.Add(m_allTiles[i]);
                    }
                }
            }
        }

        // With no rest left, the roll is scaled onto the weights so it always lands on one of them.
        if (restList.Count == 0) r *= probSum;

        // With exactly two tile entries the second one is picked whatever the roll.
        if (m_allTiles.Length == 2)
        {
            id = m_allTiles[1].m_tile.m_id;
        }
        else if (r < probSum)
        {
            // Running sums pick the entry; e.g. weights {0.5, 0.3} and r = 0.6 reach 0.8 at the
            // second entry, which is chosen, while r = 0.9 is past 0.8 and falls to the rest list.
            id = defList.First().m_tile.m_id;
            float curSum = 0f;
            for (int i = 0; i < defList.Count; ++i)
            {
                curSum += m_lastestTilesProb[i];
                if (r < curSum)
                {
                    id = defList.ElementAt(i).m_tile.m_id;
                    break;
                }
            }
        }
        else
        {
            // Picks from the rest with equal chance, using Unity's generator.
            var rndIndex = UnityEngine.Random.Range(0, restList.Count);
            id = restList.ElementAt(rndIndex).m_tile.m_id;
        }


        // Debug mode ignores the draw and steps through enum values from 1, wrapping back to 1 and
        // skipping names whose base tile is not in the list; a _mirror name spawns its base tile
        // mirrored.
        if (DEBUG_sequenceObstacles)
        {
            string nameWoMirror;
            bool spawnMirrored;
            do
            {
                id = (E_TileId)DEBUG_sequenceCounter;
                spawnMirrored = Enum.GetName(typeof(E_TileId), id).Contains("_mirror");
                nameWoMirror = Enum.GetName(typeof(E_TileId), id).Replace("_mirror", String.Empty);

                DEBUG_sequenceCounter++;
                if (DEBUG_sequenceCounter >= Enum.GetNames(typeof(E_TileId)).Length)
                    DEBUG_sequenceCounter = 1;
            }
            while (m_allTiles.Any(v => v.m_tile.m_id == (E_TileId)Enum.Parse(typeof(E_TileId), nameWoMirror)) == false);

            SpawnTile((E_TileId)Enum.Parse(typeof(E_TileId), nameWoMirror), spawnMirrored);
        }
        else
        {
            // Half the spawns are mirrored, but spawns made while one or no tile is counted are
            // never mirrored.
            SpawnTile(id, Convert.ToSingle(m_random.NextDouble()) >= 0.5f && m_tilesSpawnedNow > 1);
        }
    }

    /// <summary>
    /// Takes a pooled or new tile, shows it, stacks it above the current top and makes it the new
    /// top.
    /// </summary>
    void SpawnTile(E_TileId tileId, bool mirrored = false)
    {
        Tile tile = GetUnusedTile(tileId, mirrored);

        Activate(tile);
        SetPositionOnTop(tile);

        m_topTile = tile;
        SingletonPerScene<StatsManager>.Instance.PutMarker((tile.m_bounds.min + Vector3.up * tile.GetComponent<Rigidbody2D>().position.y).y, (tile.m_bounds.max + Vector3.one * tile.GetComponent<Rigidbody2D>().position.y).y);

        var name = Enum.GetName(typeof(E_TileId), tileId);
        // Keeps a persistent spawn count under the id passed in, not under a mirrored id chosen
        // later in GetUnusedTile.
        PlayerPrefs.SetInt("Spawned" + name, PlayerPrefs.GetInt("Spawned" + name, 0) + 1);
    }

    /// <summary>
    /// Unlocked ids in list order, leaving out Segment0.
    /// </summary>
    List<E_TileId> GetTilesIdForGame()
    {
        return m_allTiles.Where(tileMap => tileMap.IsUnlocked && tileMap.m_tile.m_id != E_TileId.Segment0).Select(tileMap => tileMap.m_tile.m_id).ToList();
    }

    /// <summary>
    /// If mirroring is asked for but no mirrored prefab matches, the plain id is used. A parked
    /// tile with the id is reused; otherwise a new one is made, and First throws if the plain id
    /// has no entry.
    /// </summary>
    Tile GetUnusedTile(E_TileId id, bool mirrored)
    {
        Tile mirroredTile = null;
        if (mirrored)
            mirroredTile = m_customMirroredTiles.FirstOrDefault(v => ((System.Enum.GetName(typeof(E_TileId), id) + "_mirror").Equals(System.Enum.GetName(typeof(E_TileId), v.m_id))));

        // Get a mirrored tile if you have to
        if (mirroredTile != null)
            id = mirroredTile.m_id;

        // Add a new tile if there are none available
        var tile = m_spawnedTiles.FirstOrDefault(v => v.transform.parent == m_nonActiveTileHolder && v.m_id == id) ?? CreateTile(mirroredTile ?? m_allTiles.First(v => v.m_tile.m_id == id).m_tile);

        return tile;
    }

    Tile CreateTile(Tile tilePrefab)
    {
        // New tiles start at x=20, the same off-screen spot used when parking.
        Tile newTile = Instantiate(tilePrefab, Vector2.right * 20f, Quaternion.identity);
        m_spawnedTiles.Add(newTile);

        return newTile;
    }

    /// <summary>
    /// Sets the new tile's bottom edge on the top edge of the current top: a top body at y=10 with
    /// bounds max 5 gives 15, and a new tile with center 0 and min -4 is offset by 4 to y=19. The z
    /// of 1 is dropped because the body's position is 2D.
    /// </summary>
    void SetPositionOnTop(Tile tile)
    {
        if (m_topTile)
        {
            Vector2 topTileObs = m_topTile.m_bounds.max;
            topTileObs += m_topTile.GetComponent<Rigidbody2D>().position;

            Vector2 newTopTileObs = tile.m_bounds.center - tile.m_bounds.min;
            tile.GetComponent<Rigidbody2D>().position = new Vector3(0f, (topTileObs + newTopTileObs).y, 1f);
        }
        else
        {
            // With no top tile, the first tile's bottom sits on the screen's bottom edge.
            float camBottom = m_cameraGameplay.ViewportToWorldPoint(new Vector3(0, 0, 10)).y;
            tile.GetComponent<Rigidbody2D>().position = new Vector3(0f, camBottom + (tile.m_bounds.center.y - tile.m_bounds.min.y), 1f);
        }
    }
}

[Serializable]
public class TileMap
{
    public Tile m_tile;
    public int m_scoreToUnlock;

    /// <summary>
    /// Unlocked when its PlayerPrefs key exists or its threshold is 0 or less; assigning false
    /// writes nothing.
    /// </summary>
    [HideInInspector] public bool IsUnlocked { get { return PlayerPrefs.HasKey("__is_unlocked" + m_tile.m_id) || m_scoreToUnlock <= 0; } set { if (value) PlayerPrefs.SetInt("__is_unlocked" + m_tile.m_id, 1); } }
    /// <summary>
    /// Index in m_allTiles, set in TilesUnlocker.Awake.
    /// </summary>
    [HideInInspector] public int m_mapId;
}

public class TilesUnlocker : MonoBehaviour
{
    public TileMap[] m_allTiles = new TileMap[0];

    [HideInInspector] public bool DEBUG_fastUnlock, DEBUG_allUnlocked, DEBUG_sequenceObstacles;
    /// <summary>
    /// Static, so the debug sequence position is shared by all instances and carries over between
    /// them.
    /// </summary>
    protected static int DEBUG_sequenceCounter = 1;
    /// <summary>
    /// Set when a tile is unlocked and cleared on each restart.
    /// </summary>
    public bool p_tileUnlockedInTurn { get; set; }

    public TileMap TileToUnlock
    {
        get
        {
            // First locked entry in list order, or null when all are unlocked.
            return m_allTiles.FirstOrDefault(v => v.IsUnlocked == false);
        }
    }

    public int ProgressScore
    {
        get { return PlayerPrefs.GetInt("ProgressScore", 0); }
        private set { PlayerPrefs.SetInt("ProgressScore", value); }
    }

    public void Awake()
    {
        p_tileUnlockedInTurn = false;
        GameManager.OnGameRestart += () => p_tileUnlockedInTurn = false;

        for (int i = 0; i < m_allTiles.Length; ++i)
        {
            m_allTiles[i].m_mapId = i;

            // -10 makes IsUnlocked true without writing PlayerPrefs.
            if (DEBUG_allUnlocked)
            {
                m_allTiles[i].m_scoreToUnlock = -10;
            }
        }
    }

    public void UpdateProgressScore()
    {
        // Adds the current round's score to the stored total.
        ProgressScore += SingletonPerScene<StatsManager>.Instance.Score;
    }

    public void UpdateProgressToUnlock()
    {
        // Sets progress exactly to the next tile's threshold.
        ProgressScore = TileToUnlock.m_scoreToUnlock;
    }

    public void UpdateProgressByPercent(float percent)
    {
        // E.g. a threshold of 200 and percent 0.25 adds 50; in fast-unlock mode the base is 50, so
        // 0.25 adds 12, since Convert.ToInt32 rounds 12.5 to even.
        ProgressScore += Convert.ToInt32((DEBUG_fastUnlock ? 50f : TileToUnlock.m_scoreToUnlock) * percent);
    }

    public bool UnlockNextTileAndResetProgress()
    {
        TileMap tile = TileToUnlock;

        // Fast-unlock mode needs only 30. On success progress resets to 0, so a score of 210
        // against a threshold of 200 carries nothing over.
        if (ProgressScore >= tile.m_scoreToUnlock || (DEBUG_fastUnlock && ProgressScore >= 30))
        {
            p_tileUnlockedInTurn = tile.IsUnlocked = true;
            ProgressScore = 0;
            return true;
        }

        return false;
    }
}
