/*
 * Applies a random texture from an assigned pack as the main texture of this object's renderer,
 * finding the renderer lazily when none is set. A null pack or null texture leaves the renderer
 * unchanged.
 */
using UnityEngine;

public class PropTexture : MonoBehaviour
{

  [SerializeField] PropTexturePack texturePack;

  [SerializeField] Renderer _renderer;

  Renderer Renderer(){
    if (_renderer == null){
      _renderer = GetComponent<Renderer>();
    }
    return _renderer;
  }

  public void SetRandomTexture(){
    if (texturePack == null){
      return;
    }
    Texture texture = texturePack.GetRandomTexture();
    if(texture != null){
      // change renderer material texture
      Renderer().material.SetTexture("_MainTex", texture);
    }
  }

}
