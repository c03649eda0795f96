/*
 * Drives floor tiles addressed by Id. Start copies the serialized list into the FloorTiles
 * dictionary. TileStartFalling makes a tile shake and blink, and a separate TileFall call plays
 * its drop. While enabled, the manager listens for DralaLioClientEvent and resets every listed
 * tile when StartGame arrives.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

public class FloorManagerClient : SingletonMB<FloorManagerClient>, MMEventListener<DralaLioClientEvent>
{
    [SerializeField] private List<FloorTileClient> floorTiles = new List<FloorTileClient>();

    public Dictionary<byte, FloorTileClient> FloorTiles = new Dictionary<byte, FloorTileClient>();

    private void Start()
    {
        for (var i = 0; i < floorTiles.Count; i++)
        {
            FloorTileClient tileObject = floorTiles[i];
            FloorTiles[tileObject.Id] = tileObject;
        }
    }

    /// <summary>
    /// This only starts the warning shake and blink. The tile does not drop until TileFall is
    /// called with the same Id.
    /// </summary>
    public void TileStartFalling(byte Id)
    {
        if (!FloorTiles.TryGetValue(Id, out FloorTileClient floorTile))
        {
            Debug.LogWarning("Tile, tile not found");
            return;
        }

        floorTile.StartShaking();
    }

    public void TileFall(byte Id)
    {
        if (!FloorTiles.TryGetValue(Id, out FloorTileClient floorTile))
        {
            Debug.LogWarning("Tile, tile not found");
            return;
        }

        floorTile.Fall();
    }

    /// <summary>
    /// Reset walks the list, so tiles shadowed by a duplicate Id in the dictionary are still reset.
    /// </summary>
    public void Reset()
    {
        for (var i = 0; i < floorTiles.Count; i++)
        {
            floorTiles[i].Reset();
        }
    }

    public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
    {
        if (dralaLioEvent.EventType == DralaLioEventTypes.StartGame)
        {
            Reset();
        }
    }

    /// <summary>
    /// Listening is tied to the enabled state, so a disabled manager misses StartGame and leaves
    /// tiles fallen.
    /// </summary>
    protected virtual void OnEnable()
    {
        this.MMEventStartListening<DralaLioClientEvent>();
    }
    
    protected virtual void OnDisable()
    {
        this.MMEventStopListening<DralaLioClientEvent>();
    }

    [ContextMenu("AutoSetup")]
    public void AutoSetup()
    {
        floorTiles.Clear();
        // Unlike the spawner setup, Ids start at 1 and count only the tiles. For example, children
        // A, (none), B get Ids 1 and 2.
        byte id = 0;
        for (byte i = 0; i < transform.childCount; i++)
        {
            FloorTileClient floorTile = transform.GetChild(i).GetComponent<FloorTileClient>();
            if (floorTile != null)
            {
                id++;
                floorTile.Id = id;

                floorTiles.Add(floorTile);
            }
        }
    }
}
