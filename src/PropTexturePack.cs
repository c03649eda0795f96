using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PropTexturePack", menuName = "DralaLio/Spectators/PropTexturePack")]
public class PropTexturePack : ScriptableObject
{
   // the prop name
   [SerializeField] string propName = "prop";
   
   // the textures to choose from
   [SerializeField] List<Texture> possibleTextures = new List<Texture>();
   
   // Gets a random texture from the list // usually for the prop
   public Texture GetRandomTexture()
   {
      // An empty list yields null, which callers treat as keep the current texture.
      if (possibleTextures.Count > 0)
      {
         // The integer Range excludes the upper bound, so with 3 textures the index is 0, 1 or 2.
         int randomIndex = UnityEngine.Random.Range(0, possibleTextures.Count);
         return possibleTextures[randomIndex];
      }

      return null;
   }
  
   

}
