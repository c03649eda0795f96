/*
 * Shows a preview inside a holder placed at the origin of parentTransform. The preview is either a
 * ball model picked by type and tinted, or a player model textured from that player's setup data.
 * The spawner's OnLoadBall and OnLoadPlayer events drive the choice. Only one preview is visible
 * at a time: each handler hides the other kind, and EndSpawn hides both. Start subscribes,
 * reparents and begins with everything hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using DralaLio.BallComponent;
using TMPro;

public class BallInTube : MonoBehaviour
{
    [SerializeField]
    private Transform parentTransform;
    [SerializeField]
    private BallSpawnerClient ballSpawner;
    [SerializeField]
    private BallTypeModelDictionary ballModelPerType = new BallTypeModelDictionary();
    [SerializeField]
    private GameObject ballsModelHolder;

    [SerializeField]
    private PlayerModelHolder playerModel;

    private void Start()
    {
        // These subscriptions are made in Start and are not removed anywhere in this class.
        ballSpawner.OnLoadBall += ChangeBallModel;
        ballSpawner.OnLoadPlayer += ChangePlayerModel;
        transform.parent = parentTransform;
        transform.localPosition = Vector3.zero;
        ballsModelHolder.SetActive(false);
        playerModel.gameObject.SetActive(false);
    }

    public void EndSpawn()
    {
        ballsModelHolder.SetActive(false);
        playerModel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the entry whose key equals type is shown and recoloured. With no matching entry, every
    /// ball model stays hidden while ballsModelHolder is still activated. An omitted color is
    /// default(Color), which is (0,0,0,0).
    /// </summary>
    public void ChangeBallModel(PreSpawnBallType type, Color color = default(Color))
    {
        playerModel.gameObject.SetActive(false);
        foreach (KeyValuePair<PreSpawnBallType, ModelHolder> model in ballModelPerType)
        {
            if (model.Key == type)
            {
                model.Value.gameObject.SetActive(true);
                model.Value.SetNewColor(color);
            }
            else
            {
                model.Value.gameObject.SetActive(false);
            }
        }
        ballsModelHolder.SetActive(true);
    }

    public void ChangePlayerModel(PlayerItemClient player)
    {
        // The texture is applied before the model is activated.
        playerModel.SetNewTexture(player.Player.SetupData.texture);
        playerModel.gameObject.SetActive(true);
        ballsModelHolder.SetActive(false);
    }

}

/// <summary>
/// A non-generic subclass gives the generic dictionary a concrete type that Unity can serialize for
/// the inspector field above.
/// </summary>
[System.Serializable]
public class BallTypeModelDictionary : SerializableDictionary<PreSpawnBallType, DralaLio.BallComponent.ModelHolder> {}
