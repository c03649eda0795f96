/*
 * Maps string ids to eye and mouth textures held in two serializable dictionaries edited on the
 * asset. GetEyes and GetMouth each test the id for null before looking it up, so a null id gives
 * null without the dictionary being asked.
 */
using UnityEngine;

/// <summary>
/// Eye and mouth textures by id; a missing id gives null.
/// </summary>
[CreateAssetMenu(fileName = "FaceBank", menuName = "DralaLio/Player/FaceBank")]
public class FaceBank : ScriptableObject
{
    public SerializableDictionary<string, Texture> eyesTextures = new SerializableDictionary<string, Texture>();
    public SerializableDictionary<string, Texture> mouthTextures = new SerializableDictionary<string, Texture>();

    public Texture GetEyes(string id)
    {
        return id != null && eyesTextures.TryGetValue(id, out Texture texture) ? texture : null;
    }

    public Texture GetMouth(string id)
    {
        return id != null && mouthTextures.TryGetValue(id, out Texture texture) ? texture : null;
    }
}
